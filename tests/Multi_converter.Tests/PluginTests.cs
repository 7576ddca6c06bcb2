/*
 * Checks that the plugin entry defines no inputs and that running it with that empty input returns
 * false.
 */
using Multi_converter;
using Xunit;

namespace Multi_converter.Tests
{
    public class PluginTests
    {
        [Fact]
        public void PluginEntryTakesNoInputAndReportsFalse()
        {
            Multi_converterPlugin plugin = new Multi_converterPlugin();
            Assert.Empty(plugin.DefineInput());
            Assert.False(plugin.Run(plugin.DefineInput()));
        }
    }
}
