// Stand-in for the product's installer: it appends the arguments it was started with to
// Setup.log in the folder that its /DIR= argument names, and exits.
using System;
using System.IO;

namespace Setup
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dir = Array.Find(args, a => a.StartsWith("/DIR=", StringComparison.OrdinalIgnoreCase));
            if (dir != null)
            {
                File.AppendAllText(Path.Combine(dir.Substring(5).Trim('"'), "Setup.log"), string.Join(" ", args) + Environment.NewLine);
            }
        }
    }
}
