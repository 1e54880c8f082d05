// What an import gives back: the changes read from the sheet, the database the sheet came from and how the import ended.
using System.Collections.Generic;

namespace MCDatabaseExcelTransferManager.TransferModels
{
    public class ImportResult
    {
        public ImportResult()
        {
            ProductAttributeChangeModels = new List<BaseElementChangesModel>();
        }

        public List<BaseElementChangesModel> ProductAttributeChangeModels { get; set; }

        public string DatabaseName { get; set; }

        /// <summary>1 imported, 2 the file stayed locked; 0 when the file was missing or the import was cancelled.</summary>
        public int ReturnCode { get; set; }

        public bool IsTechnicalData { get; set; }
    }
}
