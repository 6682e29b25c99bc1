using System;
using System.IO;

namespace Tests
{
    // Paths of the checkout, found from the test assembly's folder.
    static class Repo
    {
        public static readonly string Root = Find();

        static string Find()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Suite.slnx")))
                dir = dir.Parent;
            return dir?.FullName ?? throw new InvalidOperationException("checkout not found");
        }

        public static string Stubs => Path.Combine(Root, "stubs");

        // Puts stubs/ first on PATH, so that programs started by the code under test find the stand-ins.
        public static void StubsOnPath()
        {
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.StartsWith(Stubs + Path.PathSeparator))
                Environment.SetEnvironmentVariable("PATH", Stubs + Path.PathSeparator + path);
        }
    }
}
