// Example: ComRalnolorCommon's Util on the command-line arguments.
// Usage: mono UtilExample.exe PRICE TEXT FILE ASSEMBLY
using System;
using System.IO;
using Com.Ralnolor.Common;

namespace Com.Ralnolor.Examples
{
    public class UtilExample
    {
        public static void Main(string[] args)
        {
            // Expects all four arguments, in the order given in the usage line.
            Console.WriteLine("formatPrice({0}) = {1}", args[0], Util.formatPrice(args[0]));
            // Draws 8 characters from the given alphabet, here the upper-case hex digits.
            Console.WriteLine("RandomString(8) = {0}", Util.RandomString(8, "0123456789ABCDEF".ToCharArray()));
            // A budget of 1 per piece; the tests show "abcde" gives ab|cd|e.
            Console.WriteLine("split({0}, 1) = [{1}]", args[1], string.Join("|", Util.split(args[1], 1)));
            Console.WriteLine("md5({0}) = {1}", args[2], Util.md5(File.ReadAllBytes(args[2])));
            Console.WriteLine("GetAssemblyVersion({0}) = {1}", args[3], Util.GetAssemblyVersion(args[3]));
        }
    }
}
