// Stand-in for the maker's Account library (registration check and usage record), not that
// library: the registration check always refuses, and nothing makes it pass.
using System;

namespace Account
{
    public static class LoginOper
    {
        /// <summary>The registration check: always false.</summary>
        public static bool CheckRegistry() => false;
    }

    public static class mySql
    {
        /// <summary>The usage record: written to standard output and nowhere else.</summary>
        public static void CheckValue(string function, string project, int value1, int value2, int value3)
        {
            Console.WriteLine("usage record: " + function + ", " + project + ", " + value1 + ", " + value2 + ", " + value3);
        }
    }
}
