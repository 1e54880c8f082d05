/*
 * Chooses the handler that receives new log entries for a LogType, resolving through the shared
 * DIContainer. The parameterless Create uses the static DefaultLogType, read at each call.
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
        public static LogType DefaultLogType { get; set; }

        private static IDIContainer Container => DIContainer.Instance;


        public static INewLogEntryHandlerProvider Create() => Create(DefaultLogType);

        public static INewLogEntryHandlerProvider Create(LogType type)
        {
            switch (type)
            {
                case LogType.None:
                    return Container.Resolve<DoNothingService>();

                case LogType.TxtFile:
                    // The boolean is the only thing that separates TxtFile from EncryptedTxtFile
                    // here: false for TxtFile, true for EncryptedTxtFile.
                    return LogFileWriterFactory.Create(false);

                case LogType.EncryptedTxtFile:
                    return LogFileWriterFactory.Create(true);

                // JSON, encrypted JSON and telemetry logging throw NotImplementedException, while
                // values outside the enum throw ArgumentOutOfRangeException.
                case LogType.JsonFile:
                case LogType.EncryptedJsonFile:
                case LogType.Telemetry:
                    throw new NotImplementedException($"{nameof(NewLogEntryHandlerFactory)}.{nameof(Create)}() is missing implementation for '{type:G}'.");

                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
