// The part of ImportManager that reads the cells of one record (a struct attribute) from the sheet, in the column order the export wrote them.
using System.Collections.Generic;
using System.Linq;
using MCDatabaseExcelTransferManager.Utils;
using RenroTo.Models;

namespace MCDatabaseExcelTransferManager
{
  public partial class ImportManager
  {
    /// <summary>
    /// The texts of the cells of one record, from column index on the row, in the order of the record's data
    /// members (an adjustment column of QvDpLwPoints comes first). consumeIndex is the number of columns read.
    /// </summary>
    private List<string> GetNewValuesList(string mcName, BaseElement existingBaseElement, int index, int row, object structureObject,
      out int consumeIndex, int rowIndex)
    {
      List<string> memberNames = structureObject.DictionaryFromType(structureObject).Keys.ToList();
      List<string> columns = ExportManager.GetAttributeDictionary(mcName, structureObject, existingBaseElement).Keys.ToList();

      var cells = new Dictionary<string, string>();
      for (int i = 0; i < columns.Count; i++)
      {
        cells[columns[i]] = this.workSheet.Cells[row, index + i].Text;
      }
      consumeIndex = columns.Count;

      var values = new List<string>();
      if (mcName == "QvDpLwPoints")
      {
        values.Add(cells["Adjustment"]);
      }
      foreach (string member in memberNames)
      {
        if (cells.ContainsKey(member))
          values.Add(cells[member]);
        else if (cells.ContainsKey("Qv_Air"))
          values.Add(cells["Qv_Air"]);
        else
          values.Add(string.IsNullOrEmpty(cells["Qv_ls"]) ? cells["Qv_ms"] : cells["Qv_ls"]);
      }
      return values;
    }
  }
}
