/*
 * Moves JSON text in and out of memory-mapped storage entries as UTF-8 bytes.
 */
using System;
using BelviLix.AutoDesign.Common.Utils;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class MemoryMappedFileStorageExtensions
    {
        public static string ReadDataAsJSON(this MemoryMappedFileStorage mmfs, string id)
        {
            var dataBytes = mmfs.ReadData(id);

            // NUL characters at either end are removed before the text is checked.
            string json = System.Text.Encoding.UTF8.GetString(dataBytes).Trim('\0');

            if (!json.IsValidJSON())
            {
                // Content that fails the JSON check comes back as an empty object, while the
                // writer throws on invalid input instead.
                return "{}";
            }

            return json;
        }

        public static void WriteDataFromJSON(
            this MemoryMappedFileStorage mmfs,
            string id,
            string json)
        {
            if (!json.IsValidJSON())
            {
                throw new ArgumentException("Invalid JSON", nameof(json));
            }

            // Written as UTF-8 without a terminator; the reader strips any NUL padding.
            var dataBytes = System.Text.Encoding.UTF8.GetBytes(json);

            mmfs.WriteData(id, dataBytes);
        }
    }
}
