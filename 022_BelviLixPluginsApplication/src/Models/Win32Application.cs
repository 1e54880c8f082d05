/*
 * Starts an external executable with the given arguments and blocks the calling thread until it
 * exits, then returns its exit code.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows.Interop;

namespace BelviLix.Plugins.Application.Models
{
    public class Win32Application
    {
        string executable;

        public Win32Application(string executableFileWithPath)
        {
            executable = executableFileWithPath;
        }

        /// <summary>
        /// Returns -1 without starting anything when no executable path was given; otherwise the
        /// exit is polled every 500 ms, so a caller on the UI thread stays unresponsive until the
        /// process ends.
        /// </summary>
        public int Run(string arguments)
        {
            // Create the ProcessStartInfo using the filename and argument passed in
            // and set it to windows style normal mode
            if (string.IsNullOrEmpty(executable))
            {
                return -1;
            }
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.Arguments = arguments;
            startInfo.FileName = executable;
            startInfo.WindowStyle = ProcessWindowStyle.Normal;
            int exitCode;
            using (Process proc = Process.Start(startInfo))
            {
                while (!proc.HasExited)
                {
                    Thread.Sleep(500);
                }
                exitCode = proc.ExitCode;
            }
            return exitCode;
            
        }
    }
}
