// Stand-in for MagiCreate.exe: prints the arguments it was started with, as there is no database editor to open.
using System;

namespace MagiCreate
{
    static class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("MagiCreate started with arguments: " + string.Join(" ", args));
            return 0;
        }
    }
}
