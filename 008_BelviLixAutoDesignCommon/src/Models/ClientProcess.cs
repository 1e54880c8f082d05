/*
 * Wraps an OS process as IProcess: Id is its process id as text, and ShutDown kills it only while
 * it is still running.
 */
using System.Diagnostics;
using BelviLix.AutoDesign.Common.Interfaces.Models;

namespace BelviLix.AutoDesign.Common.Models
{
    /// <summary>
    /// A running client program, seen through its process.
    /// </summary>
    public class ClientProcess : IProcess
    {
        private readonly Process _process;

        public ClientProcess(Process process)
        {
            _process = process ?? throw new ArgumentNullException(nameof(process));
        }

        public string Id => _process.Id.ToString();

        public bool IsAlive
        {
            get
            {
                // Refresh drops cached process data so HasExited is current.
                _process.Refresh();
                return !_process.HasExited;
            }
        }

        public void ShutDown()
        {
            if (IsAlive)
                _process.Kill();
        }
    }
}
