/*
 * Each test runs the built program as its own dotnet process against files in a new temporary
 * folder, then checks the files it rewrote. Run lays out the files, starts the program with
 * standard input closed, and returns its captured output; each test then looks for "Done!" and
 * compares file contents.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Brivalin.swf_code_fixer.Tests
{
    public class ProgramTests
    {
        // Runs the built program as a user does, in a fresh working folder whose
        // subfolder a/b holds the given files; returns that subfolder and the output.
        static (string Dir, string Output) Run(params (string Name, string Text)[] files)
        {
            // A new GUID per run gives each test its own folder, so tests running in parallel
            // never share files.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var dir = Path.Combine(root, "a", "b");
            Directory.CreateDirectory(dir);
            foreach (var (name, text) in files)
                File.WriteAllText(Path.Combine(dir, name), text);

            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "swf_code_fixer.dll"))
            {
                WorkingDirectory = root,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var process = Process.Start(start)!;
            // Closing input makes any read of standard input see end of input instead of waiting.
            process.StandardInput.Close();
            // Reading output before WaitForExit keeps a full pipe buffer from stalling both
            // processes.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (dir, output);
        }

        [Fact]
        public void RemovesEachJumpToTheLabelThatFollows()
        {
            // From "jump L1" through "pop" goes, "L1:" stays; likewise "jump L2" and "pushbyte 2"
            // go.
            var (dir, output) = Run(("code.asasm",
                "    pushtrue\n    jump L1\n    pushbyte 1\n    pop\n    L1:\n" +
                "    jump L2\n    pushbyte 2\n    L2:\n    returnvoid\n"));

            Assert.Contains("Done!", output);
            Assert.Equal(new[] { "    pushtrue", "    L1:", "    L2:", "    returnvoid" },
                File.ReadAllLines(Path.Combine(dir, "code.asasm")));
        }

        [Fact]
        public void LeavesOtherLabelsLoneJumpsAndOtherFiles()
        {
            // L10 must not count as the label L1, so the match is exact and not by prefix.
            var otherLabel = "    jump L1\n    pushbyte 1\n    L10:\n    returnvoid\n";
            var loneJump = "    jump L1\n    pushbyte 1\n    returnvoid\n";
            var notes = "    jump L1\n    pushbyte 1\n    L1:\n";
            var (dir, output) = Run(("other.asasm", otherLabel), ("lone.asasm", loneJump), ("notes.txt", notes));

            Assert.Contains("Done!", output);
            Assert.Equal(otherLabel, File.ReadAllText(Path.Combine(dir, "other.asasm")));
            Assert.Equal(loneJump, File.ReadAllText(Path.Combine(dir, "lone.asasm")));
            Assert.Equal(notes, File.ReadAllText(Path.Combine(dir, "notes.txt")));
        }
    }
}
