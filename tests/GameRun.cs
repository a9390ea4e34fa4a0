// Runs the start in a process of its own, as a player would: a commands list on standard input and a
// temporary prefs file, so that each run begins with the game's static state fresh.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public sealed class GameRun
    {
        public string Output { get; private set; }
        public string Prefs { get; private set; }

        public static GameRun Play(string commands, string prefs = null, string args = "", int timeoutSeconds = 240)
        {
            var run = new GameRun { Prefs = prefs ?? Path.GetTempFileName() };
            if (prefs == null) File.Delete(run.Prefs);
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\" --prefs \"" + run.Prefs + "\" --seed 1 " + args)
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            using (var p = Process.Start(start))
            {
                var stderr = p.StandardError.ReadToEndAsync();
                var stdout = p.StandardOutput.ReadToEndAsync();
                p.StandardInput.Write(commands.Replace("; ", "\n").Replace(";", "\n") + "\n");
                p.StandardInput.Close();
                if (!p.WaitForExit(timeoutSeconds * 1000)) { p.Kill(true); throw new TimeoutException(stdout.Result); }
                run.Output = stdout.Result + stderr.Result;
            }
            return run;
        }

        /// <summary>Fails on an exception or an error line that the test did not expect.</summary>
        public GameRun Clean(params string[] expectedErrors)
        {
            AssertClean(Output, expectedErrors);
            return this;
        }

        /// <summary>Fails on an exception or an error line of the log that the test did not expect.</summary>
        public static void AssertClean(string output, params string[] expectedErrors)
        {
            var bad = output.Split('\n').Where(l => (l.StartsWith("[Error]") || l.Contains("Exception:") || l.StartsWith("Unhandled"))
                && !expectedErrors.Any(l.Contains)).ToList();
            Assert.True(bad.Count == 0, string.Join("\n", bad) + "\n---\n" + Tail(output));
        }

        public string Tail() { return Tail(Output); }

        public static string Tail(string output, int lines = 60) { return string.Join("\n", output.Split('\n').Reverse().Take(lines).Reverse()); }

        public int IndexOf(string text) { return Output.IndexOf(text, StringComparison.Ordinal); }
    }
}
