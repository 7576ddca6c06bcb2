// Stand-in for IfcConvert.exe, IfcOpenShell's IFC converter: converting IFC geometry is not
// rebuilt here. It writes no output file, so Multi_converter lists the file as not exported.
// Put the real IfcConvert.exe into the output folder; Multi_converter then uses that one.
using System;

namespace IfcConvert
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.Error.WriteLine("IfcConvert stand-in: no conversion done (" + string.Join(" ", args) + ")");
            return 1;
        }
    }
}
