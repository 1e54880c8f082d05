// The changes that the sheet holds for one element: the element as imported and the changed attributes with the sheet row of each.
using System.Collections.Generic;
using RenroTo.Models;

namespace MCDatabaseExcelTransferManager.TransferModels
{
    public class BaseElementChangesModel
    {
        public BaseElementChangesModel(BaseElement baseElement, Dictionary<string, int> changedAttributes, int baseElementExcelRow)
        {
            BaseElement = baseElement;
            ChangedAttributes = changedAttributes;
            BaseElementExcelRow = baseElementExcelRow;
            AdjustmentList = new List<string>();
        }

        public BaseElement BaseElement { get; set; }

        /// <summary>MC names of the changed attributes, with the sheet row each was read from.</summary>
        public Dictionary<string, int> ChangedAttributes { get; set; }

        public int BaseElementExcelRow { get; set; }

        /// <summary>The adjustment column of each QvDpLwPoints row read.</summary>
        public List<string> AdjustmentList { get; set; }
    }
}
