// The family stream of QPDManager: the temporary database, with the family record, its variants and its model, as one stream.
using System;
using System.IO;

namespace BelviLix.Plugins.QPD
{
    public partial class QPDManager
    {
        /// <summary>
        /// Serialises the temporary database that holds the family record <paramref name="id"/> of
        /// <paramref name="className"/>; throws when that record is not in it.
        /// </summary>
        private MemoryStream CreateFamilyStreamFromDatabase(string fileName, string className, string id)
        {
            var stream = new MemoryStream();
            if (!qbaseTempFile.existRec(MagiQpdClassId(className), id) || !qbaseTempFile.writeStreamBuffer(ref stream))
            {
                throw new Exception("Database handling error (" + Path.GetFileName(fileName) + ").");
            }

            return stream;
        }
    }
}
