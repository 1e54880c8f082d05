/*
 * Event arguments holding a product count, database name and document-validity flag, plus a
 * settable CancelImport flag.
 */
using System;

namespace MCDatabaseExcelTransferManager
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int productCount, string databaseName, bool isValidDocument)
        {
            this.ProductCount = productCount;
            this.DatabaseName = databaseName;
            this.IsValidDocument = isValidDocument;

            // Every new instance starts with CancelImport false, which a bool property would
            // default to anyway.
            this.CancelImport = false;
        }

        public int ProductCount { get; set; }
        public string DatabaseName { get; set; }
        public bool CancelImport { get; set; }
        public bool IsValidDocument { get; set; }
    }
}
