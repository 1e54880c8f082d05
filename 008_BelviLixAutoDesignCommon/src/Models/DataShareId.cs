/*
 * Builds a string id from a context and an identifier, rejecting an empty identifier or the None
 * context, so an id built through the constructor always carries both parts.
 */
using BelviLix.AutoDesign.Common.Enums;
using System;

namespace BelviLix.AutoDesign.Common.Models
{
    public struct DataShareId
    {
        public DataShareId(string identifier, DataShareContext context)
        {
            if (String.IsNullOrEmpty(identifier)) throw new ArgumentException("Identifier is null/empty", nameof(identifier));
            if (context == DataShareContext.None) throw new ArgumentException("Context needs to be other than \"None\"", nameof(context));

            // The "G" format writes the context's enum name, so identifier "abc" becomes
            // "<name>_abc".
            Id = $"{context:G}_{identifier}";
        }

        public string Id { get; }

        /// <summary>
        /// Process-scoped id. For example, pid 1234 gives
        /// "&lt;context&gt;_BelviLix.AutoDesign:1234".
        /// </summary>
        public static DataShareId CreateFromProcessId(int pid, DataShareContext context) => new($"BelviLix.AutoDesign:{pid}", context);
    }
}
