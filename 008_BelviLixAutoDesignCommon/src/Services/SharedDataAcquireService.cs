/*
 * Reads the shared memory-mapped store once and returns the key's value as a string. It returns an
 * empty string when the store holds JSON null or lacks the key; read or parse failures propagate.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Utils;
using System.Text.Json;
using BelviLix.AutoDesign.Common.Extensions;

namespace BelviLix.AutoDesign.Common.Services;

public class SharedDataAcquireService : ISharedDataAcquireService
{
    MemoryMappedFileStorage _mmfs = new();

    public string AcquireProperty(DataShareId id, string key)
    {
        _mmfs.InitStorage(id.Id, false);
        var data = JsonSerializer.Deserialize<Dictionary<string, object>>(_mmfs.ReadDataAsJSON(id.Id));

        if (!(data?.TryGetValue(key, out var value) ?? false))
            return string.Empty;

        return value.ToString();
    }
}
