/*
 * Runs the non-public static Main of the uninstall_cleanup assembly through reflection on a
 * prepared folder in the temp directory. If the path it is given has a folder whose name holds
 * Word, it deletes the other files at once and the folder itself a little later. Any other call
 * leaves all four files where they are.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests.UninstallCleanup
{
    public class ProgramTests
    {
        // The word the program looks for in its path, read from its source so that no test repeats it.
        static readonly string Word = Regex.Match(
            File.ReadAllText(Path.Combine(Repo.Root, "005_uninstallcleanup", "src", "Program.cs")),
            @"dir\.Contains\(""(\w+)""\)").Groups[1].Value;

        /// <summary>
        /// The whole args array is wrapped as the single argument of Main, rather than being spread
        /// over several parameters.
        /// </summary>
        static void Main(params string[] args) =>
            Assembly.Load("uninstall_cleanup").GetType("uninstall_cleanup.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { args });

        static string Prepare(string folderName)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), folderName);
            Directory.CreateDirectory(dir);
            // Four files, one of them named like the program's executable.
            foreach (string name in new[] { "app.exe", "app.dll", "readme.txt", "uninstall_cleanup.exe" })
                File.WriteAllText(Path.Combine(dir, name), name);
            return dir;
        }

        [Fact]
        public void RemovesTheFolderOfThePathItIsGiven()
        {
            Repo.StubsOnPath();
            string dir = Prepare(Word + " App");

            Main(Path.Combine(dir, "uninstall_cleanup.exe"));

            // Right after Main returns, only the executable is left; the folder itself disappears
            // later, so the test polls for up to 100 × 100 ms, that is 10 s.
            Assert.Equal(new[] { Path.Combine(dir, "uninstall_cleanup.exe") }, Directory.GetFiles(dir));
            for (int i = 0; i < 100 && Directory.Exists(dir); i++)
                Thread.Sleep(100);
            Assert.False(Directory.Exists(dir));
            Assert.True(Directory.Exists(Path.GetDirectoryName(dir)));
        }

        [Fact]
        public void LeavesEverythingWithoutAPathHoldingTheWord()
        {
            string dir = Prepare("Other App");

            // No argument, a blank argument and a path whose folder lacks the word must all leave
            // all four files in place.
            Main();
            Main("   ");
            Main(Path.Combine(dir, "uninstall_cleanup.exe"));

            Assert.Equal(4, Directory.GetFiles(dir).Length);
        }
    }
}
