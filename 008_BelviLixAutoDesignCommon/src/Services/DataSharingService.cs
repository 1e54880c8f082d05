/*
 * Stores one string property as an entry of a JSON object held in named memory-mapped storage, by
 * reading the whole object, changing it and writing it back.
 */
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Utils;
namespace BelviLix.AutoDesign.Common.Services {
    public class DataSharingService : IDataSharingService {
        private MemoryMappedFileStorage _mmfs = new Common.Utils.MemoryMappedFileStorage();
        public void ShareProperty(Common.Models.DataShareId id, string key, string propertyValue) {
            _mmfs.InitStorage(id.Id, true);
            string json = _mmfs.ReadDataAsJSON(id.Id);

            var dictionary = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(json);
            // Indexer assignment adds the key, or overwrites its old value if the key is already
            // present.
            dictionary[key] = propertyValue;

            json = System.Text.Json.JsonSerializer.Serialize(dictionary);
            _mmfs.WriteDataFromJSON(id.Id, json);
        }
    }
}
