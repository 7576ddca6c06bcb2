// Stand-in for the host CAD program's API (Tekla.Structures): only what Multi_converter calls.
// The stand-in is the running host: its state lives in memory, and it holds no model data.
using System;
using System.Collections;
using System.Collections.Generic;
using Tekla.Structures.Catalogs;

namespace Tekla.Structures
{
    public static class TeklaStructures
    {
        /// <summary>Raised when the host closes; the stand-in never closes.</summary>
        public static event EventHandler Closed;
    }

    public static class TeklaStructuresSettings
    {
        /// <summary>The host's advanced options are read from the environment variable of that name.</summary>
        public static bool GetAdvancedOption(string variableName, ref string value)
        {
            string option = Environment.GetEnvironmentVariable(variableName);
            if (option == null) return false;
            value = option;
            return true;
        }
    }

    public enum TeklaStructuresDatabaseTypeEnum
    {
        PART,
        BOLT,
        WELD,
        REBAR
    }

    public class Identifier
    {
        public int ID { get; set; }
        public Guid GUID { get; set; }
    }
}

namespace Tekla.Structures.TeklaStructuresInternal
{
    /// <summary>The host's shared state: its selection and its shape catalog.</summary>
    internal static class HostState
    {
        internal static readonly ArrayList Selection = new ArrayList();
        internal static readonly List<ShapeItem> Shapes = new List<ShapeItem>();
    }
}
