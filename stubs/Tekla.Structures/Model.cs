// Stand-in for the host CAD program's API (Tekla.Structures.Model): only what Multi_converter
// calls. The model is empty, the selection starts empty, and components write no file.
using System;
using System.Collections;
using System.Collections.Generic;
using Tekla.Structures.Filtering;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.TeklaStructuresInternal;

namespace Tekla.Structures.Model
{
    public class Model
    {
        /// <summary>True: the stand-in is the running host.</summary>
        public bool GetConnectionStatus()
        {
            return true;
        }

        public ModelInfo GetInfo()
        {
            // The process's current folder is returned as the model folder, where the host gives
            // the open model's path.
            return new ModelInfo { ModelPath = Environment.CurrentDirectory };
        }

        public ProjectInfo GetProjectInfo()
        {
            return new ProjectInfo { Name = string.Empty };
        }

        public PhaseCollection GetPhases()
        {
            // Always empty, where the host lists the open model's phases.
            return new PhaseCollection();
        }

        public ModelObjectSelector GetModelObjectSelector()
        {
            return new ModelObjectSelector();
        }

        public WorkPlaneHandler GetWorkPlaneHandler()
        {
            return new WorkPlaneHandler();
        }
    }

    public class ModelInfo
    {
        public string ModelPath { get; set; }
    }

    public class ProjectInfo
    {
        public string Name { get; set; }
    }

    public class WorkPlaneHandler
    {
        private static TransformationPlane currentPlane = new TransformationPlane();

        public TransformationPlane GetCurrentTransformationPlane()
        {
            return currentPlane;
        }
    }

    public class TransformationPlane
    {
    }

    /// <summary>The stand-in's host raises none of these events.</summary>
    public class Events
    {
        public delegate void NumberingDelegate();
        public delegate void TeklaStructuresExitDelegate();

        public event NumberingDelegate Numbering;
        public event TeklaStructuresExitDelegate TeklaStructuresExit;

        public void Register()
        {
        }

        public void UnRegister()
        {
        }
    }

    public class ModelObjectSelector
    {
        /// <summary>The model holds no objects, so no filter finds any.</summary>
        public ModelObjectEnumerator GetObjectsByFilter(BinaryFilterExpressionCollection filter)
        {
            return new ModelObjectEnumerator(new ArrayList());
        }
    }

    public class ModelObjectEnumerator
    {
        private readonly IEnumerator objects;

        internal ModelObjectEnumerator(ICollection objects)
        {
            this.objects = new ArrayList(objects).GetEnumerator();
        }

        public ModelObject Current
        {
            get { return (ModelObject)objects.Current; }
        }

        public bool MoveNext()
        {
            return objects.MoveNext();
        }
    }

    public class ModelObject
    {
        public Identifier Identifier { get; set; } = new Identifier();

        /// <summary>
        /// Always an origin at (0, 0, 0), where the host returns the object's own coordinate
        /// system.
        /// </summary>
        public CoordinateSystem GetCoordinateSystem()
        {
            return new CoordinateSystem();
        }

        /// <summary>The stand-in computes no report properties.</summary>
        public bool GetReportProperty(string name, ref string value)
        {
            return false;
        }
    }

    public class Profile
    {
        public string ProfileString { get; set; } = string.Empty;
    }

    public class Part : ModelObject
    {
        public string Name { get; set; } = string.Empty;
        public Profile Profile { get; set; } = new Profile();
        public Assembly Assembly { get; set; }

        /// <summary>The stand-in numbers nothing, so no part has a mark.</summary>
        public string GetPartMark()
        {
            return string.Empty;
        }

        public Assembly GetAssembly()
        {
            return Assembly;
        }
    }

    public class Assembly : ModelObject
    {
        public enum AssemblyTypeEnum
        {
            STEEL_ASSEMBLY,
            PRECAST_ASSEMBLY,
            IN_SITU_ASSEMBLY
        }

        public ModelObject MainPart { get; set; }
        public AssemblyTypeEnum AssemblyType { get; set; }

        public ModelObject GetMainPart()
        {
            return MainPart;
        }

        public AssemblyTypeEnum GetAssemblyType()
        {
            return AssemblyType;
        }
    }

    public class BoltGroup : ModelObject
    {
    }

    public class BaseWeld : ModelObject
    {
    }

    public class Reinforcement : ModelObject
    {
    }

    public class Phase
    {
        public string PhaseName { get; set; } = string.Empty;
        public int PhaseNumber { get; set; }
    }

    public class PhaseCollection : IEnumerable
    {
        private readonly ArrayList phases = new ArrayList();

        public int Count
        {
            get { return phases.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return phases.GetEnumerator();
        }
    }

    public class ComponentInput
    {
        private readonly ArrayList input = new ArrayList();

        public void AddOneInputPosition(Point position)
        {
            input.Add(position);
        }
    }

    /// <summary>
    /// Keeps its name, number and attributes. The stand-in runs no export component, so Insert
    /// writes no file and the caller's own file checks decide.
    /// </summary>
    public class Component
    {
        private readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public Component(ComponentInput input)
        {
        }

        public string Name { get; set; }
        public int Number { get; set; }

        /// <summary>
        /// Reads no file and always returns true, so a missing attribute file goes unnoticed; the
        /// host loads the named file's values into the component.
        /// </summary>
        public bool LoadAttributesFromFile(string fileName)
        {
            return true;
        }

        public void SetAttribute(string name, int value)
        {
            attributes[name] = value;
        }

        public void SetAttribute(string name, string value)
        {
            attributes[name] = value;
        }

        public bool Insert()
        {
            return true;
        }
    }
}

namespace Tekla.Structures.Model.UI
{
    /// <summary>The host's selection, kept in memory.</summary>
    public class ModelObjectSelector
    {
        public ModelObjectEnumerator GetSelectedObjects()
        {
            return new ModelObjectEnumerator(HostState.Selection);
        }

        /// <summary>
        /// showDimensions is ignored and nothing is shown as selected in any view, unlike the host.
        /// </summary>
        public bool Select(ArrayList objects, bool showDimensions)
        {
            HostState.Selection.Clear();
            HostState.Selection.AddRange(objects);
            return true;
        }
    }
}

namespace Tekla.Structures.Model.Operations
{
    public static class Operation
    {
        public static bool IsNumberingUpToDateAll()
        {
            // Always true, where the host reports whether all numbering is current.
            return true;
        }
    }
}
