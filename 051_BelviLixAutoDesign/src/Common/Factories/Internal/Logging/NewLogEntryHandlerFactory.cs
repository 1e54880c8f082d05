/*
 * Maps a LogType to the handler that receives new log entries. None resolves a DoNothingService
 * from the DI container, and the two text-file types get a LogFileWriterFactory writer, plain or
 * encrypted. JSON and telemetry types are declared but throw. The parameterless overload reads the
 * settable static DefaultLogType.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Internal;

namespace BelviLix.AutoDesign.Common.Factories.Internal.Logging
{
    internal static class NewLogEntryHandlerFactory
    {
        #region Properties

        /// <summary>
        /// Shared static default; its initial value is the enum's zero value until assigned.
        /// </summary>
        public static LogType DefaultLogType { get; set; }

        static Interfaces.Services.IDIContainer Container => DIContainer.Instance;

        #endregion


        #region Public API

        public static INewLogEntryHandlerProvider Create()
        {
            return Create(DefaultLogType);
        }

        public static INewLogEntryHandlerProvider Create(LogType type)
        {
            switch (type)
            {
            case LogType.None:
                return Container.Resolve<DoNothingService>();
            case LogType.TxtFile:
                // Uses LogFileWriterFactory.LogFile as the path, so that property must be set
                // before this point.
                return LogFileWriterFactory.Create(encrypt: false);
            case LogType.EncryptedTxtFile:
                // The encrypted writer needs the secret-backed public key that
                // LogFileWriterFactory reads on this call.
                return LogFileWriterFactory.Create(encrypt: true);
            case LogType.JsonFile:
            case LogType.EncryptedJsonFile:
            case LogType.Telemetry:
                // All three unimplemented types share this exception, which names the type
                // requested.
                throw new NotImplementedException($"{nameof(NewLogEntryHandlerFactory)}.Create() is missing implementation for '{type:G}'.");
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        #endregion
    }
}
