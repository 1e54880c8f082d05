/*
 * Write formats the entry and lets OnBeforeWrite subscribers change args.Content. Under a lock it
 * then creates the folder if allowed and appends the line. NewLogEntryHandler exposes Write as a
 * handler, which Logger subscribes to.
 */
using System;
using System.IO;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Logging;
using BelviLix.AutoDesign.Common.Models.Events;

namespace BelviLix.AutoDesign.Common.Services
{
    /// <summary>
    /// Appends each log entry as one line to a text file; OnBeforeWrite subscribers (such as
    /// EncryptedLogFileWriter) may replace the line first.
    /// </summary>
    public class LogFileWriter : ILogFileWriter, INewLogEntryHandlerProvider
    {
        private readonly object _lock = new object();

        public LogFileWriter(string filepath)
        {
            if (string.IsNullOrEmpty(filepath)) throw new ArgumentNullException(nameof(filepath));
            FilePath = filepath;
        }

        public string FilePath { get; }

        public bool CanCreateMissingDirectories { get; set; }

        public event BeforeWriteHandler OnBeforeWrite;

        /// <summary>
        /// Each read builds a new delegate.
        /// </summary>
        public NewLogEntryHandler NewLogEntryHandler => (sender, args) => Write(args.LogEntry);

        public void Write(ILogEntry entry)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));

            var args = new BeforeWriteArgs(entry.ToLogString());
            // Subscribers run outside the lock, so calls from several threads can overlap here.
            OnBeforeWrite?.Invoke(this, args);

            // The lock belongs to this instance; two writers on the same path do not share it.
            lock (_lock)
            {
                // A relative path resolves against the current directory.
                var directory = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                if (CanCreateMissingDirectories && !string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // AppendAllText creates a missing file but not a missing folder; without
                // CanCreateMissingDirectories that throws.
                File.AppendAllText(FilePath, args.Content + Environment.NewLine);
            }
        }
    }
}
