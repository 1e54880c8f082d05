/*
 * Stores and loads JSON text by id in a MemoryMappedFileStorage as UTF-8 bytes. Writing rejects
 * text that IsValidJSON fails with an ArgumentException before anything is stored.
 */
using System.Text;
using BelviLix.AutoDesign.Common.Utils;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class MemoryMappedFileStorageExtensions
    {
        public static string ReadDataAsJSON(this MemoryMappedFileStorage mmfs, string id)
        {
            var data = mmfs.ReadData(id);

            // NUL characters are stripped from both ends of the decoded text. If the text then
            // fails validation, the reader gets "{}" instead of an exception.
            var json = Encoding.UTF8.GetString(data).Trim('\0');

            if (!json.IsValidJSON()) return "{}";

            return json;
        }

        public static void WriteDataFromJSON(this MemoryMappedFileStorage mmfs, string id, string json)
        {
            if (!json.IsValidJSON()) throw new System.ArgumentException("Invalid JSON", nameof(json));

            var data = Encoding.UTF8.GetBytes(json);

            mmfs.WriteData(id, data);
        }
    }
}
