// Stand-in for the host CAD program's API (Tekla.Structures.Plugins): what a plug-in class
// derives from.
using System;
using System.Collections.Generic;

namespace Tekla.Structures.Plugins
{
    public class InputDefinition
    {
    }

    public abstract class PluginBase
    {
        public abstract List<InputDefinition> DefineInput();

        public abstract bool Run(List<InputDefinition> Input);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class StructuresFieldAttribute : Attribute
    {
        public StructuresFieldAttribute(string attributeName)
        {
            AttributeName = attributeName;
        }

        public string AttributeName { get; }
    }
}
