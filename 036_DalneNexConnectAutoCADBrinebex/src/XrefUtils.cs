// The referenced drawings (xrefs) that hold pipes of a Brinebex unit.
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public static class XrefUtils
    {
        /// <summary>The file path of the xref that the block reference shows; empty for a plain block.</summary>
        public static string ReadXrefPath(ObjectId xrefId)
        {
            using (var transaction = xrefId.Database.TransactionManager.StartTransaction())
            {
                var reference = transaction.GetObject(xrefId, OpenMode.ForRead) as BlockReference;
                var block = reference == null ? null : transaction.GetObject(reference.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                return block != null && block.IsFromExternalReference ? block.PathName : string.Empty;
            }
        }

        /// <summary>Reads the xref drawing and runs read on it as the working database; null when the file is not there.</summary>
        public static object OpenXref(string xrefFile, Func<object, object> read, object args)
        {
            if (string.IsNullOrEmpty(xrefFile) || !File.Exists(xrefFile))
            {
                return null;
            }

            var working = HostApplicationServices.WorkingDatabase;
            using (var xref = new Database(false, true))
            {
                xref.ReadDwgFile(xrefFile, FileShare.Read, true, string.Empty);
                HostApplicationServices.WorkingDatabase = xref;
                try
                {
                    return read(args);
                }
                finally
                {
                    HostApplicationServices.WorkingDatabase = working;
                }
            }
        }
    }
}
