/*
 * Checks that Tools.TransformName puts an underscore for each character Windows forbids in file
 * names, and that GetSafeString does the same for punctuation and symbols in marks, keeping the
 * hyphen.
 */
using Multi_converter;
using Xunit;

namespace Multi_converter.Tests
{
    public class ExportNameTests
    {
        [Fact]
        public void TransformNameReplacesWhatWindowsForbidsInFileNames()
        {
            Assert.Equal("C__a_b_.ifc", Tools.TransformName("C:\\a/b?.ifc"));
            Assert.Equal("B12_HEA200_______", Tools.TransformName("B12_HEA200*<>|\"/:"));
        }

        [Fact]
        public void GetSafeStringReplacesPunctuationInMarks()
        {
            Assert.Equal("B_12" + new string('_', 18) + "-x", "B.12,;:%&/*!?)}({²#¨$@-x".GetSafeString());
        }
    }
}
