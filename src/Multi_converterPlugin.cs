/*
 * A Tekla plugin class that asks for no input and whose Run does nothing but return false.
 */
using Tekla.Structures.Plugins;
using System.Collections.Generic;
using System.Windows;

namespace Multi_converter
{
    public class Multi_converterPlugin : PluginBase
    {
        public override List<InputDefinition> DefineInput()
        {
            return new List<InputDefinition>();
        }

        public override bool Run(List<InputDefinition> Input)
        {
            return false;
        }
    }

    public class PluginData
    {
        /// <summary>
        /// Maps this field to the plugin attribute named Parent.
        /// </summary>
        [StructuresField("Parent")]
        public int Parent;
    }

}
