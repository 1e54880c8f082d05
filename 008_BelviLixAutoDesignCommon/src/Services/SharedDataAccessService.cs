/*
 * Checks whether a shared memory-mapped store, found by the DataShareId, can be read as a JSON
 * dictionary and holds a given key, retrying for up to ReTryTimeoutMs. The result pair is (store
 * read at least once, key found).
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Utils;
using System.Text.Json;
using BelviLix.AutoDesign.Common.Extensions;

namespace BelviLix.AutoDesign.Common.Services;

public class SharedDataAccessService : ISharedDataAccessService
{
    MemoryMappedFileStorage _mmfs = new();
    static int ReTryInterval = 100;

    public SharedDataAccessService()
    {
        // Set default values
        ReTryTimeoutMs = 2000;
    }

    public int ReTryTimeoutMs { get; set; }

    public (bool, bool) TryAccessProperty(DataShareId id, string key)
    {
        // The defaults of 2000 / 100 give 20 attempts. Only failed reads sleep, so attempts that
        // read the store but miss the key follow each other at once.
        var retry = ReTryTimeoutMs / ReTryInterval;

        bool initialized = false;
        do
        {

            try
            {
                _mmfs.InitStorage(id.Id, false);
                var data = JsonSerializer.Deserialize<Dictionary<string, object>>(_mmfs.ReadDataAsJSON(id.Id));
                initialized = true;

                if (data.ContainsKey(key))
                    return (initialized, true);
            }
            catch (Exception)
            {
                Thread.Sleep(ReTryInterval);
            }

            retry--;
        } while (retry > 0);

        return (initialized, false);
    }
}
