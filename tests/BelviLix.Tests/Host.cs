/*
 * Run starts AcadHost.exe under mono with the given plug-in paths as arguments. It writes each
 * input line, closes input so the host ends, and waits up to 60 seconds for all output. If the
 * host has not ended by then, it kills it and fails the test.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>Runs the AutoCAD stand-in host on the given plug-ins and command lines, and returns all it printed.</summary>
    static class Host
    {
        public static string Bin => AppDomain.CurrentDomain.BaseDirectory;

        public static string Run(string[] plugins, params string[] input)
        {
            var args = "\"" + Path.Combine(Bin, "AcadHost.exe") + "\"";
            foreach (var p in plugins) args += " \"" + Path.Combine(Bin, p) + "\"";
            var start = new ProcessStartInfo("mono", args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            // With MONO_IOMAP=all, Mono matches paths without regard to case and accepts
            // backslashes.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Sends trace output to standard output, so it becomes part of the returned text.
            start.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Out";
            using (var host = Process.Start(start))
            {
                foreach (var line in input) host.StandardInput.WriteLine(line);
                host.StandardInput.Close();
                var read = host.StandardOutput.ReadToEndAsync();
                // Kills the host on timeout; the assert below then reports it as a failure.
                if (!read.Wait(60000)) host.Kill();
                Assert.True(read.IsCompleted, "the host did not end");
                return read.Result;
            }
        }
    }
}
