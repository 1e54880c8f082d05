/*
 * Builds a context-qualified identifier string for shared data, rejecting empty identifiers and
 * the None context so every constructed id carries both parts.
 */
using BelviLix.AutoDesign.Common.Enums;
using System;

namespace BelviLix.AutoDesign.Common.Models
{
    internal struct DataShareId
    {
        private readonly string id;

        public DataShareId(string identifier, DataShareContext context)
        {
            if (string.IsNullOrEmpty(identifier))
                throw new ArgumentException("Identifier is null/empty", nameof(identifier));

            if (context == DataShareContext.None)
                throw new ArgumentException("Context needs to be other than \"None\"", nameof(context));

            // The context's enum name prefixes the identifier, so identifier "abc" gives
            // "{context}_abc"; default(DataShareId) never runs this constructor and has a null Id.
            id = context.ToString("G") + "_" + identifier;
        }

        public string Id => id;

        /// <summary>
        /// Builds the id for the process, so pid 42 gives "{context}_BelviLix.AutoDesign:42".
        /// </summary>
        public static DataShareId CreateFromProcessId(int pid, DataShareContext context) => new DataShareId($"BelviLix.AutoDesign:{pid}", context);
    }
}
