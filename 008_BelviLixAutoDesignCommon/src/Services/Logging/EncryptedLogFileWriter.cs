/*
 * Wraps another log file writer and encrypts each entry's content just before the inner writer
 * stores it. The constructor hooks into the inner writer's OnBeforeWrite event. There the content
 * is replaced with the asymmetric service's encrypted Base64 text, and this writer's own
 * OnBeforeWrite subscribers may then change the encrypted text further. Write and
 * NewLogEntryHandler simply forward to the inner writer.
 */
using System;
using System.Text.Json;

using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services.Logging;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Models.Events;
using BelviLix.AutoDesign.Common.Interfaces.Services;

namespace BelviLix.AutoDesign.Common.Services.Logging
{
    public class EncryptedLogFileWriter : ILogFileWriter, INewLogEntryHandlerProvider
    {
        internal EncryptedLogFileWriter(ILogFileWriter writer, IAsymmetricCryptographyService crypter)
        {
            Writer = writer;
            // This subscription is what adds encryption to every write. The crypter must have a
            // public key by the time the first write happens, or Encrypt throws.
            Writer.OnBeforeWrite += OnBeforeWriteHandler;
            Crypter = crypter;
        }

        private ILogFileWriter Writer { get; }
        private IAsymmetricCryptographyService Crypter { get; }

        private event BeforeWriteHandler _OnBeforeWrite;
        public event BeforeWriteHandler OnBeforeWrite
        {
            add { _OnBeforeWrite += value; }
            remove { _OnBeforeWrite -= value; }
        }

        public NewLogEntryHandler NewLogEntryHandler => Writer.NewLogEntryHandler;

        public void Write(ILogEntry entry)
        {
            Writer.Write(entry);
        }

        private void OnBeforeWriteHandler(object sender, BeforeWriteArgs args)
        {
            var content = Crypter.Encrypt(args.Content);
            InvokeOnBeforeWrite(ref content);
            args.Content = content;
        }

        /// <summary>
        /// Each subscriber sees the same args, so later handlers get the content as modified by
        /// earlier ones. The ref content is replaced only when at least one subscriber exists.
        /// </summary>
        private void InvokeOnBeforeWrite(ref string content)
        {
            BeforeWriteArgs args = new BeforeWriteArgs(content);
            if (_OnBeforeWrite != null)
            {
                foreach (Delegate handler in _OnBeforeWrite.GetInvocationList())
                {
                    ((BeforeWriteHandler)handler)(this, args);
                }
                content = args.Content;
            }
        }
    }
}
