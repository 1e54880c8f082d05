/*
 * Keeps named memory-mapped files, one per storage ID, each with a capacity of 2 MiB that any
 * process opening the same name shares. InitStorage must run for an ID before ReadData or
 * WriteData, which look the mapping up and throw ArgumentException otherwise. Mappings are cached
 * per instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace BelviLix.AutoDesign.Common.Utils {
    /// <summary>
    /// Internal module to application communication interface.
    /// </summary>
    internal class MemoryMappedFileStorage {
        // NOTE: Max size for mmf
        private static long MMF_MAX_SIZE = 2L * 1024L * 1024L; // 2Mb
                                                               // NOTE: MMF stores all that is sent by the module

        private readonly Dictionary<string, MemoryMappedFile> _mmfMap = new Dictionary<string, MemoryMappedFile>();

        public void InitStorage(string storageId, bool allowCreate) {
            // Repeat calls for a known ID return early, which keeps CreateOrOpenMMF from throwing
            // on a duplicate.
            if (_mmfMap.ContainsKey(storageId)) return;
            CreateOrOpenMMF(storageId, allowCreate);
        }
        public void WriteData(string id, byte[] data) {
            using MemoryMappedViewStream memStream = GetMMF(id).CreateViewStream();
            if (memStream != null && memStream.CanWrite) {
                // Writing starts at offset 0 of a new view, so a shorter write leaves the older
                // bytes after it in place.
                memStream.Write(data, 0, data.Length);
                memStream.Flush();
            }
        }

        public byte[] ReadData(string id) {
            MemoryMappedViewStream memStream = GetMMF(id).CreateViewStream();
            if (memStream != null && memStream.CanRead) {
                using MemoryStream dataStream = new MemoryStream();
                // Copies the whole view from its start, so the result is as long as the view
                // rather than the last write.
                memStream.CopyTo(dataStream);
                return dataStream.ToArray();
            } else {
                return Array.Empty<byte>();
            }
        }

        private void CreateOrOpenMMF(string mmfId, bool allowCreate) {
            if (_mmfMap.ContainsKey(mmfId)) throw new InvalidOperationException("Memory mapped file (" + mmfId + ") already exists.");

            if (allowCreate) {
                MemoryMappedFile mmf = MemoryMappedFile.CreateOrOpen(mmfId, MMF_MAX_SIZE, MemoryMappedFileAccess.ReadWrite);
                _mmfMap.Add(mmfId, mmf);
            } else {
                // Without allowCreate the name must already exist, or OpenExisting throws.
                MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(mmfId, MemoryMappedFileRights.ReadWrite);
                _mmfMap.Add(mmfId, mmf);
            }
        }

        private MemoryMappedFile GetMMF(string mmfId) {
            if (_mmfMap.TryGetValue(mmfId, out MemoryMappedFile mmf)) return mmf;
            else throw new ArgumentException("Specified memory mapped file not found", nameof(mmfId));
        }
    }
}
