/*
 * Reads an Excel worksheet of exported product data and builds change models for every database
 * element whose cells differ from its stored values. ImportProducts resolves a locked file through
 * a caller callback and opens the first worksheet. It reads hidden export settings, derives the
 * column layout from header row 1, then walks data rows from row 4, reading each product or group
 * through QbaseController and comparing each marked attribute column with the stored value. When
 * accessory series are enabled, variant columns further right are compared in a nested loop, with
 * GetBaseElementInstances choosing which elements receive and hold the values. The private helpers
 * share the workSheet field, which ImportProducts sets and which must be set before any of them is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using RenroTo;
using RenroTo.Models;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Variants;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using MCDatabaseExcelTransferManager.TransferModels;
using MCDatabaseExcelTransferManager.Utils;
using MoreLinq;
using OfficeOpenXml;

namespace MCDatabaseExcelTransferManager
{
  public partial class ImportManager
  {
    /// <summary>
    /// Row 4 is where the data loop in ImportProducts starts; row 1 holds headers, a non-empty row
    /// 2 cell marks a column for import, and row 3 holds country codes for localized columns.
    /// </summary>
    private const int FirstDataRow = 4;
    /// <summary>
    /// Structured attributes that are not left empty: when a variant row leaves all their fields
    /// blank, GetDefaultValue builds a replacement keeping the identifying fields of the stored
    /// value.
    /// </summary>
    private List<string> mandatoryAttributes = new List<string>()
    {
      "AirDeviceDimData",
      "HnDeviceDimData",
      "CnDeviceDimData"
    };
    /// <summary>
    /// Worksheet being imported; set by ImportProducts and read by every sheet helper, so those
    /// helpers only work after ImportProducts has assigned it.
    /// </summary>
    private ExcelWorksheet workSheet;

    /// <summary>
    /// Raised once before the row loop with the row count; a handler may set CancelImport to abort
    /// before any row is read.
    /// </summary>
    public event ImportManager.ProgressUpdateHandler ProgressEventHandler;

    /// <summary>
    /// Returns ReturnCode 1 with one change model per element that has at least one difference.
    /// ReturnCode 2 means the file stayed locked. A default result is returned for a missing file,
    /// cancellation by the progress handler, or cancellation through the token, and in that case
    /// changes gathered so far are dropped.
    /// </summary>
    public ImportResult ImportProducts(
      FileInfo fileInfo,
      IProgress<int> progressReport,
      Func<bool> fileInUseCb,
      List<string> ignoredAttributes = null,
      CancellationToken cancellationToken = default (CancellationToken))
    {
      // A missing file yields an empty result rather than an exception.
      if (!fileInfo.Exists)
        return new ImportResult();
      if (TransferCommonUtils.IsFileLocked(fileInfo))
      {
        // Without a callback, or when the callback returns false, the import stops with ReturnCode
        // 2; otherwise the open workbook is closed by name and the lock is tested again.
        if (fileInUseCb == null || !fileInUseCb())
          return new ImportResult()
          {
            ReturnCode = 2
          };
        TransferCommonUtils.CloseExcelWorkbook(fileInfo.Name);
        // Brings the window of the process with this hard-coded name to the front after closing
        // the workbook; nothing happens when no such process runs.
        Process process = Process.GetProcesses().FirstOrDefault<Process>(x => x.ProcessName == "MagiCreate");
        if (process != null)
          TransferCommonUtils.BringToFront(process.MainWindowHandle);
        if (TransferCommonUtils.IsFileLocked(fileInfo))
          return new ImportResult()
          {
            ReturnCode = 2
          };
      }
      // Receives the group or product change model of each element that produced at least one
      // difference.
      List<BaseElementChangesModel> productModels = new List<BaseElementChangesModel>();
      // Stays true unless the ExportInfo sheet says otherwise after the row loop.
      bool isTechnicalData = true;
      string name;
      using (ExcelPackage excelPackage = new ExcelPackage(fileInfo))
      {
        // Only the first worksheet is imported; its name is returned as DatabaseName and passed to
        // the progress event.
        this.workSheet = excelPackage.Workbook.Worksheets.First<ExcelWorksheet>();
        name = this.workSheet.Name;
        bool isSortingImportEnabled = false;
        bool enableAccessorySeries = false;
        bool useGroupTemplate = false;
        try
        {
          // The ExportInfo settings only count when that sheet is very hidden; if the sheet is
          // missing or a conversion throws, the catch leaves sorting import disabled.
          if (excelPackage.Workbook.Worksheets["ExportInfo"].Hidden == eWorkSheetHidden.VeryHidden)
          {
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets["ExportInfo"];
            isSortingImportEnabled = true;
            // Cell A2 turns on the variant column block; cell A3 makes the group template, rather
            // than the product, receive the product columns.
            enableAccessorySeries = Convert.ToBoolean(worksheet.Cells[2, 1].Value);
            useGroupTemplate = Convert.ToBoolean(worksheet.Cells[3, 1].Value);
          }
        }
        catch (Exception)
        {
          isSortingImportEnabled = false;
        }
        // Product attribute columns are 1 to sheetColumnCount - 1; the value is the first column
        // whose row-1 cell is empty and unmerged, or hidden. Example: headers in columns 1 to 10
        // give 11.
        int sheetColumnCount = this.GetSheetColumnCount(0);
        int end = this.workSheet.Dimension.End.Row;
        int startIndex = sheetColumnCount;
        // With accessory series, a second header run after sheetColumnCount holds variant columns,
        // and the ID column moves past it to startIndex.
        if (enableAccessorySeries)
          startIndex = this.GetSheetColumnCount(sheetColumnCount + 1);
        // The element ID is read from idColumn and its class ID from the column right after it.
        int idColumn = !enableAccessorySeries ? sheetColumnCount : startIndex;
        // The total passed to the handler is end - 2, matching the row - 2 values reported later;
        // e.g. end 104 gives 102, and row 4 reports 2.
        ProgressEventArgs e = new ProgressEventArgs(end - 2, name, isSortingImportEnabled);
        this.OnImportStatusUpdated(e);
        if (e.CancelImport)
          return new ImportResult();
        // Class ID of the previous row, so templates are fetched again only when the class changes
        // between rows.
        uint classId = 0;
        Product productTemplate = new Product();
        Group group = new Group();
        ProductFactory productFactory = new ProductFactory();
        GroupFactory groupFactory = new GroupFactory();
        int nextRow = 4;
        // An element may span several rows; after the first pass excelRow is replaced by nextRow,
        // the next row with a non-empty ID, so the for statement's increment has no lasting
        // effect. The last row, end, holds encoded attribute IDs and is never read as data.
        for (int excelRow = 4; excelRow < end; ++excelRow)
        {
          if (excelRow != 4)
            excelRow = nextRow;
          if (excelRow >= end)
            break;
          // Example: ID cells filled in rows 4 and 7 give nextRow 7 for row 4, so the element owns
          // rows 4 to 6; the list readers below stop at nextRow - 2 and read rows 4 and 5.
          nextRow = this.GetNextBaseElementIndex(excelRow + 1, startIndex);
          if (cancellationToken.IsCancellationRequested)
            return new ImportResult();
          Dictionary<string, int> productAttributesWithChanges = new Dictionary<string, int>();
          progressReport.Report(excelRow - 2);
          // An empty class cell converts to 0.
          uint rowClassId = Convert.ToUInt32(this.workSheet.Cells[excelRow, idColumn + 1].Value);
          if (!object.Equals(rowClassId, classId))
          {
            classId = rowClassId;
            // Group rows refresh the group template; any other class refreshes the product
            // template that supplies attribute types.
            if (classId == ecid.Group)
              group = groupFactory.GetGroupTemplate();
            else
              productTemplate = productFactory.GetProductTemplate(classId, null);
          }
          // The same ID is put on a fresh group template and a fresh product model so that either
          // can be read from the database.
          string cell = this.workSheet.Cells[excelRow, idColumn].Text;
          Group groupTemplate = groupFactory.GetGroupTemplate();
          groupTemplate.ID = cell;
          Product product = ProductFactory.CreateModel(classId);
          product.ID = cell;
          BaseElement baseElement = !useGroupTemplate ? product : groupTemplate;
          // The row's class is stamped on both candidates, so the element read below carries it
          // even when the templates were not refreshed.
          classId = rowClassId;
          baseElement.ClassID = classId;
          groupTemplate.ClassID = classId;
          // ReadProduct fills product and reports whether it exists; ReadGroup is only tried for
          // group-template exports.
          bool activeProduct = QbaseController.Current.ReadProduct(classId, baseElement.ID, product, false);
          bool activeGroup = false;
          if (useGroupTemplate)
            activeGroup = QbaseController.Current.ReadGroup(classId, groupTemplate.ID, groupTemplate);
          // A row is compared only for an existing product with a set SizingMode or for an
          // existing group; any other row adds nothing to the result.
          if (activeProduct && product.Attributes["SizingMode"].IsValueSet || activeGroup)
          {
            // Sizing mode 2 skips list attributes and the copy of collections to the first
            // variant, and makes the variant block work per variant ID instead of on one element.
            int sizingMode = product.GetSizingMode();
            bool isSizingMode2 = sizingMode == 2;
            bool hasChanges = false;
            // A column takes part only when its row-2 cell is non-empty and its encoded ID in row
            // end maps to a name that is not ignored; an ID cell of "0" gives an empty name and is
            // skipped.
            for (int index = 1; index < sheetColumnCount; ++index)
            {
              if (this.workSheet.Cells[2, index].Text != string.Empty)
              {
                string mcName = string.Empty;
                if (this.workSheet.Cells[end, index].Text != "0")
                  mcName = eaid.GetMCName(Convert.ToInt16(TransferCommonUtils.DecodeAttributeId(this.workSheet.Cells[end, index].Text)));
                if ((ignoredAttributes == null || !ignoredAttributes.Contains(mcName)) && !string.IsNullOrEmpty(mcName))
                {
                  // The type comes from the group template when groups are used and it knows the
                  // name, otherwise from the product template; unknown names are treated as
                  // strings.
                  Type type = typeof (string);
                  if (useGroupTemplate && group.Attributes.ContainsKey(mcName))
                    type = group.Attributes[mcName].Type;
                  else if (productTemplate.Attributes.ContainsKey(mcName))
                    type = productTemplate.Attributes[mcName].Type;
                  // List and array attributes span the element's rows; only rectangles in sizing
                  // mode 5 and diameters in sizing mode 4 are imported here, and other list types
                  // are left unchanged.
                  if (type == typeof (object[]) || TransferCommonUtils.IsICollectionType(type))
                  {
                    if (!isSizingMode2)
                    {
                      if (sizingMode == 5 && mcName == "Rectangles")
                      {
                        // Width is read from this column and height from the next; commas become
                        // dots so both decimal styles parse, and a failed parse yields 0.
                        List<CRectangles> cRectanglesList = new List<CRectangles>();
                        for (int row = excelRow; row < nextRow - 1; ++row)
                        {
                          short width;
                          short.TryParse(this.workSheet.Cells[row, index].Text.Replace(",", "."), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out width);
                          short height;
                          short.TryParse(this.workSheet.Cells[row, index + 1].Text.Replace(",", "."), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out height);
                          CRectangles cRectangles = new CRectangles()
                          {
                            Width = width,
                            Height = height
                          };
                          // Pairs with a zero side are dropped, so blank rows add nothing.
                          if (cRectangles.Height != 0 && cRectangles.Width != 0)
                            cRectanglesList.Add(cRectangles);
                        }
                        CRectangles[] currentArray = baseElement.Attributes[mcName].GetValue<CRectangles[]>();
                        List<CRectangles> currentRectangles = currentArray == null ? null : currentArray.ToList<CRectangles>();
                        List<CRectangles> newRectangles = cRectanglesList;
                        // An empty list is treated as null, so no stored rectangles and no
                        // rectangles in the sheet compare as equal.
                        if (newRectangles.Count == 0)
                          newRectangles = null;
                        // A change is found when exactly one side is null, when counts differ, or
                        // when any pair differs after both sides are sorted by height then width.
                        // Example: stored w10 h20 and w30 h40 against the same two pairs in
                        // reverse order is unchanged.
                        bool rectanglesChanged = (currentRectangles == null || newRectangles == null) && currentRectangles != newRectangles;
                        if (currentRectangles != null && newRectangles != null && !rectanglesChanged)
                        {
                          rectanglesChanged = currentRectangles.Count != newRectangles.Count;
                          if (!rectanglesChanged)
                          {
                            List<CRectangles> sortedCurrent = currentRectangles.OrderBy<CRectangles, short>(x => x.Height).ThenBy<CRectangles, short>(x => x.Width).ToList<CRectangles>();
                            List<CRectangles> sortedNew = newRectangles.OrderBy<CRectangles, short>(x => x.Height).ThenBy<CRectangles, short>(x => x.Width).ToList<CRectangles>();
                            for (int rectangleIndex = 0; rectangleIndex < currentRectangles.Count; ++rectangleIndex)
                            {
                              if (!CommonUtils.IsRecordsContainSameValues(sortedCurrent[rectangleIndex], sortedNew[rectangleIndex], null))
                              {
                                rectanglesChanged = true;
                                break;
                              }
                            }
                          }
                        }
                        if (rectanglesChanged)
                        {
                          // The new set goes to both rectangle attributes, and any stored
                          // rectangle range is cleared.
                          baseElement.Attributes["Rectangles"].SetValue<object[]>(cRectanglesList.ToArray());
                          baseElement.Attributes["McrRectangles"].SetValue<object[]>(cRectanglesList.ToArray());
                          if (baseElement.Attributes.ContainsKey("McrRectangleRange"))
                            baseElement.Attributes["McrRectangleRange"].Clear();
                          hasChanges = true;
                          productAttributesWithChanges.Add(mcName, excelRow);
                        }
                        // Skips the height column that was read together with this one.
                        ++index;
                      }
                      else if (sizingMode == 4 && mcName == "Diameters")
                      {
                        // Non-zero diameters from rows excelRow to nextRow - 2 form the new list;
                        // IsListChanges decides whether it differs from the stored one.
                        List<short> diameters = new List<short>();
                        for (int row = excelRow; row < nextRow - 1; ++row)
                        {
                          short result;
                          short.TryParse(this.workSheet.Cells[row, index].Text, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out result);
                          if (result != 0)
                            diameters.Add(result);
                        }
                        List<short> currentValue = baseElement.Attributes[mcName].GetValue<List<short>>();
                        List<short> newValue = diameters;
                        if (CommonUtils.IsListChanges<short>(currentValue, newValue))
                        {
                          baseElement.Attributes["Diameters"].SetValue<List<short>>(newValue);
                          hasChanges = true;
                          productAttributesWithChanges.Add(mcName, excelRow);
                        }
                      }
                    }
                  }
                  else
                  {
                    // Scalar columns are read from the element's first row only.
                    object text = workSheet.Cells[excelRow, index].Text;
                    // The column after MarketArea is skipped.
                    if (mcName == "MarketArea")
                      ++index;
                    // Plain attributes are handled here; Class, descriptions, web links and
                    // country-specific product codes go to their own handlers below, while
                    // ProductCodeALL stays on this path.
                    if (mcName != "Class" && !mcName.Contains("Description") && (!mcName.Contains("qpdWeblink") && (!mcName.Contains("ProductCode") || mcName.Equals("ProductCodeALL"))))
                    {
                      short mcKey = eaid.GetMCKey(mcName);
                      // An attribute the element lacks is added empty so it can be compared and
                      // set.
                      if (!baseElement.Attributes.ContainsKey(mcName))
                        baseElement.AddAttribute(mcKey, type, mcName, string.Empty);
                      if (text == null)
                        continue;
                      string currentText = baseElement.Attributes[mcName].GetValue<string>();
                      string newText = text.ToString();
                      if (mcName == "MarketArea")
                      {
                        // Stored market area codes are replaced by country names, then both sides
                        // are split on commas, sorted and rejoined, so a different order is no
                        // change. Example: stored "B,A" and sheet "A,B" both become "A,B".
                        currentText = baseElement.MarketAreaWebLinks.Aggregate<MarketAreaWebLink, string>(currentText, (current, marketAreaWebLink) => current.Replace(marketAreaWebLink.MarketAreaCodeString, marketAreaWebLink.Country));
                        currentText = string.Join(",", currentText.Split(new string[1]
                        {
                          ","
                        }, StringSplitOptions.RemoveEmptyEntries).ToList<string>().OrderBy<string, string>(x => x));
                        newText = string.Join(",", newText.Split(new string[1]
                        {
                          ","
                        }, StringSplitOptions.RemoveEmptyEntries).ToList<string>().OrderBy<string, string>(x => x));
                        if (!(currentText != newText))
                          continue;
                        // Only the in-use flags of the element's existing market area links are
                        // updated from the sheet text.
                        this.SetMarketAreaValue(baseElement, text.ToString());
                        hasChanges = true;
                        productAttributesWithChanges.Add(mcName, excelRow);
                        continue;
                      }
                      // Plain attributes are compared by their string form, so a value that prints
                      // the same counts as unchanged.
                      if (!(currentText != newText))
                        continue;
                      // Trailing spaces are trimmed from the overall product code before it is
                      // stored; the comparison above used the untrimmed text.
                      if (mcName == "ProductCodeALL")
                      {
                        string productCode = text.ToString();
                        text = productCode.TrimEnd(' ');
                      }
                      baseElement.SetAttributeValueAccordingToAttributeType(mcKey, text);
                      hasChanges = true;
                      productAttributesWithChanges.Add(mcName, excelRow);
                      continue;
                    }
                    if (mcName.Contains("Description"))
                    {
                      // For description columns the encoded value in row end is read as a language
                      // code.
                      short languageCode = Convert.ToInt16(TransferCommonUtils.DecodeAttributeId(this.workSheet.Cells[end, index].Text));
                      if (this.SetDescriptionValue(baseElement, text, languageCode))
                      {
                        // Several language columns share one attribute name, so only the first
                        // change is recorded with its row.
                        if (!productAttributesWithChanges.ContainsKey(mcName))
                          productAttributesWithChanges.Add(mcName, excelRow);
                        hasChanges = true;
                      }
                    }
                    else if (mcName.Contains("qpdWeblink"))
                    {
                      // Row 3 holds the country of a web link or localized product code column.
                      string country = this.workSheet.Cells[3, index].Text;
                      if (this.SetWeblinkValue(baseElement, text, country))
                      {
                        if (!productAttributesWithChanges.ContainsKey(mcName))
                          productAttributesWithChanges.Add(mcName, excelRow);
                        hasChanges = true;
                      }
                    }
                    else if (mcName.Contains("ProductCode"))
                    {
                      string country = this.workSheet.Cells[3, index].Text;
                      if (this.SetLocalizedProductCodeValue(baseElement, text, country))
                      {
                        if (!productAttributesWithChanges.ContainsKey(mcName))
                          productAttributesWithChanges.Add(mcName, excelRow);
                        hasChanges = true;
                      }
                    }
                  }
                }
              }
            }
            // Outside sizing mode 2 the first variant is given the same description and market
            // link collections as the element.
            if (!isSizingMode2 && product.Variants?.Count > 0)
            {
              product.Variants[0].LocalizedDescriptions = baseElement.LocalizedDescriptions;
              product.Variants[0].MarketAreaWebLinks = baseElement.MarketAreaWebLinks;
            }
            // Both models are built on the same dictionary; which one is kept is decided after the
            // variant block by activeGroup and activeProduct.
            BaseElementChangesModel groupChangesModel = new BaseElementChangesModel(groupTemplate, productAttributesWithChanges, excelRow);
            ProductChangesModel productChangesModel = new ProductChangesModel(product, productAttributesWithChanges, excelRow);
            if (enableAccessorySeries)
            {
              VariantFactory variantFactory = new VariantFactory();
              // In sizing mode 2 the variant rows start below the product row.
              if (isSizingMode2)
                ++excelRow;
              int loopCount = 0;
              bool keepLooping = true;
              // Outside sizing mode 2 GetBaseElementInstances clears keepLooping, so one pass
              // runs; in sizing mode 2 one pass runs per variant ID until an ID is not found on
              // the product.
              while (keepLooping)
              {
                if (loopCount != 0)
                  excelRow = nextRow;
                Dictionary<string, int> adjustmentNewValues = new Dictionary<string, int>();
                bool hasVariantChanges = false;
                // The variant ID is read from the same ID column at startIndex.
                string text = this.workSheet.Cells[excelRow, startIndex].Text;
                // Blank ID cells count toward a cap of 100000 passes that ends the loop.
                if (string.IsNullOrEmpty(text))
                {
                  ++loopCount;
                  if (loopCount > 100000)
                    break;
                }
                else
                {
                  BaseElement importedBaseElement;
                  BaseElement existingBaseElement;
                  // False when a sizing mode 2 variant ID is not among the product's variants,
                  // which ends the variant block for this product.
                  if (!this.GetBaseElementInstances(classId, product, isSizingMode2, text, variantFactory, out importedBaseElement, out existingBaseElement, ref keepLooping))
                    break;
                  if (existingBaseElement != null)
                  {
                    // Recomputed from the variant's row, so it bounds this variant's rows and is
                    // where the outer loop continues.
                    nextRow = this.GetNextBaseElementIndex(excelRow + 1, startIndex);
                    // In sizing mode 2 each variant gets its own change model; otherwise changes
                    // land in the product's model.
                    BaseElementChangesModel changesModel = isSizingMode2 ? new BaseElementChangesModel(importedBaseElement, adjustmentNewValues, excelRow) : productChangesModel;
                    int maxRows = 0;
                    short attributeId = -1;
                    // Variant attribute columns run from sheetColumnCount + 1 to startIndex - 1;
                    // index advances by one, or for structures by the number of columns they
                    // consume.
                    int index = sheetColumnCount + 1;
                    while (index < startIndex)
                    {
                      int rowCount = 0;
                      if (this.workSheet.Cells[2, index].Text != string.Empty)
                      {
                        string attributeIdText = this.workSheet.Cells[end, index].Text;
                        // A blank ID cell keeps the previous column's attributeId, so continuation
                        // columns resolve to the same name.
                        if (!string.IsNullOrEmpty(attributeIdText))
                          attributeId = Convert.ToInt16(TransferCommonUtils.DecodeAttributeId(attributeIdText));
                        string mcName = eaid.GetMCName(attributeId);
                        if (!mcName.Contains("Description"))
                        {
                          if (ignoredAttributes != null && ignoredAttributes.Contains(mcName))
                          {
                            ++index;
                            continue;
                          }
                          if (mcName == null)
                          {
                            ++index;
                            continue;
                          }
                          Type type = importedBaseElement.Attributes[mcName].Type;
                          if (!importedBaseElement.Attributes.ContainsKey(mcName))
                            importedBaseElement.AddAttribute(attributeId, type, mcName, string.Empty);
                          // Float lists are read down the element's rows; angle is cleared on the
                          // existing element and skipped unless operAreaTypeId is 2, radius when
                          // it is 0.
                          if (type == typeof (List<float>) && TransferCommonUtils.IsICollectionType(type))
                          {
                            if (mcName == "operAreaAngle" && importedBaseElement.Attributes.ContainsKey("operAreaTypeId") && importedBaseElement.Attributes["operAreaTypeId"].Value != null && (short) importedBaseElement.Attributes["operAreaTypeId"].Value != 2)
                            {
                              if (existingBaseElement.Attributes.ContainsKey("operAreaAngle"))
                                existingBaseElement.Attributes["operAreaAngle"].Clear();
                              ++index;
                              continue;
                            }
                            if (mcName == "operAreaRadius" && importedBaseElement.Attributes.ContainsKey("operAreaTypeId") && (importedBaseElement.Attributes["operAreaTypeId"].Value != null && (short) importedBaseElement.Attributes["operAreaTypeId"].Value == 0))
                            {
                              if (existingBaseElement.Attributes.ContainsKey("operAreaRadius"))
                                existingBaseElement.Attributes["operAreaRadius"].Clear();
                              ++index;
                              continue;
                            }
                            // Stays null when no non-zero value is found, so an empty column
                            // against a stored null is unchanged.
                            List<float> numList = null;
                            for (int row = excelRow; row < nextRow - 1; ++row)
                            {
                              float result;
                              float.TryParse(this.workSheet.Cells[row, index].Text, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out result);
                              if ((double) result != 0.0)
                              {
                                if (numList == null)
                                  numList = new List<float>();
                                numList.Add(result);
                              }
                            }
                            // Float lists are compared with and written straight to
                            // existingBaseElement.
                            List<float> currentValue = existingBaseElement.Attributes[mcName].GetValue<List<float>>();
                            if (CommonUtils.IsListChanges<float>(currentValue, numList))
                            {
                              existingBaseElement.Attributes[mcName].SetValue<List<float>>(numList);
                              hasVariantChanges = true;
                              if (!changesModel.ChangedAttributes.ContainsKey(mcName))
                                changesModel.ChangedAttributes.Add(mcName, excelRow);
                            }
                            ++index;
                          }
                          else if (type.Name != "String" && type.Name != "Single" && type.Name != "Int16")
                          {
                            Type structureType = Assembly.GetAssembly(typeof (QpdElectConnDimData)).GetType(string.Concat("RenroTo.Models.OverridedMagiQpd.", importedBaseElement.Attributes[mcName].StructureType));
                            if (type.IsArray)
                            {
                              // Array attributes take one structure per row from excelRow to
                              // nextRow - 1, skipping rows whose cell just before the ID column
                              // has the fill FF808080.
                              List<object> objectList = new List<object>();
                              Dictionary<object, string> dictionary = new Dictionary<object, string>();
                              int startColumn = index;
                              int rowIndex = 0;
                              for (int row = excelRow; row < nextRow; ++row)
                              {
                                if (this.workSheet.Cells[row, startIndex - 1].Style.Fill.BackgroundColor.Rgb != "FF808080")
                                {
                                  object structureObject = Activator.CreateInstance(structureType);
                                  index = startColumn;
                                  int consumeIndex;
                                  // GetNewValuesList reads the structure's cells in this row and
                                  // reports in consumeIndex how many columns it used; index is
                                  // reset to startColumn each row so every row reads the same
                                  // columns.
                                  List<string> newValuesList = this.GetNewValuesList(mcName, existingBaseElement, index, row, structureObject, out consumeIndex, rowIndex);
                                  ++rowIndex;
                                  // For QvDpLwPoints the first value is an adjustment: it is
                                  // recorded on the change model and keyed by its structure for
                                  // CheckForChangedAdjustment, then removed before filling.
                                  if (mcName == "QvDpLwPoints" && newValuesList.Count > 0)
                                  {
                                    changesModel.AdjustmentList.Add(newValuesList[0]);
                                    dictionary.Add(structureObject, newValuesList[0]);
                                    newValuesList.RemoveAt(0);
                                  }
                                  object filledStructure = TransferCommonUtils.FillValues(structureObject, newValuesList);
                                  if (filledStructure != null)
                                  {
                                    // For CBALANCE_VALVE with HnDeviceDimData.Func 40, a point
                                    // built from 0, 0.0001 and 100 is added in front of each
                                    // imported curve point; a missing structure gives a null Func
                                    // and no extra point.
                                    if (mcName == "aDpCurves" && existingBaseElement.ClassID == cid.CBALANCE_VALVE)
                                    {
                                      int? func = existingBaseElement.Attributes["HnDeviceDimData"].GetValue<RenroTo.Models.OverridedMagiQpd.HnDeviceDimData>()?.Func;
                                      if (func == 40)
                                      {
                                        List<string> values = new List<string>();
                                        values.Add("0");
                                        values.Add("0.0001");
                                        values.Add("100");
                                        object structure = Activator.CreateInstance(structureType);
                                        structure = TransferCommonUtils.FillValues(structure, values);
                                        objectList.Add(structure);
                                      }
                                    }
                                    objectList.Add(filledStructure);
                                  }
                                  index += consumeIndex;
                                  ++rowCount;
                                }
                              }
                              // When no row was read, index skips to the next column carrying an
                              // ID in row end, or to startIndex.
                              if (rowCount == 0)
                              {
                                do
                                  ++index;
                                while (index < startIndex && string.IsNullOrEmpty(this.workSheet.Cells[end, index].Text));
                              }
                              // An empty array becomes null so it matches a stored null.
                              object[] newValue = objectList.ToArray();
                              if (newValue.Length == 0)
                                newValue = null;
                              object[] currentValue = !existingBaseElement.Attributes.ContainsKey(mcName) ? null : existingBaseElement.Attributes[mcName].GetValue<object[]>();
                              bool isSame = true;
                              // Arrays count as the same when both are null, otherwise only when
                              // lengths match and every pair matches under
                              // IsRecordsContainSameValues.
                              if (currentValue == null || newValue == null)
                              {
                                isSame = currentValue == newValue;
                              }
                              else if (currentValue.Length != newValue.Length)
                              {
                                isSame = false;
                              }
                              else
                              {
                                List<string> filterOnAttributeNames = new List<string>();
                                if (mcName == "QvDpLwPoints")
                                {
                                  GeneralVentilationVariant ventilationVariant = existingBaseElement as GeneralVentilationVariant;
                                  // Unless the variant is a constant-Qv damper, "Dp" is passed as
                                  // the filter list for the record comparison.
                                  if (ventilationVariant == null || !ventilationVariant.IsConstantQvDamper)
                                    filterOnAttributeNames.Add("Dp");
                                  if (existingBaseElement.Attributes.ContainsKey("AirDeviceDimData") && existingBaseElement.Attributes["AirDeviceDimData"].IsValueSet)
                                  {
                                    if (!isSame)
                                      isSame = this.CheckForChangedAdjustment(existingBaseElement, currentValue, newValue, dictionary);
                                    newValue.ToList<object>().RemoveAt(0);
                                  }
                                }
                                for (int valueIndex = 0; valueIndex < currentValue.Length; ++valueIndex)
                                {
                                  if (!CommonUtils.IsRecordsContainSameValues(currentValue[valueIndex], newValue[valueIndex], filterOnAttributeNames))
                                    isSame = false;
                                }
                              }
                              // The imported element receives the new array in any case; only a
                              // difference is recorded as a change.
                              importedBaseElement.Attributes[mcName].SetValue<object[]>(newValue);
                              if (!isSame)
                              {
                                if (newValue == null || newValue.Length == 0)
                                  importedBaseElement.Attributes[mcName].SetValue<object[]>(null);
                                hasVariantChanges = true;
                                changesModel.ChangedAttributes.Add(mcName, excelRow);
                              }
                              if (rowCount > maxRows)
                                maxRows = rowCount;
                            }
                            else
                            {
                              // A single structure is read from the element's first row only.
                              object structure = Activator.CreateInstance(structureType);
                              object currentValue = !existingBaseElement.Attributes.ContainsKey(mcName) ? null : existingBaseElement.Attributes[mcName].GetValue<object>();
                              int consumeIndex;
                              List<string> newValuesList = this.GetNewValuesList(mcName, existingBaseElement, index, excelRow, structure, out consumeIndex, 0);
                              object newValue = null;
                              if (newValuesList != null)
                                newValue = TransferCommonUtils.FillValues(structure, newValuesList);
                              bool isSame = CommonUtils.IsRecordsContainSameValues(currentValue, newValue, null);
                              // If a mandatory structure would change to all-empty fields, a
                              // default that keeps the stored identifying fields is used and
                              // compared again. Example: a stored HnDeviceDimData and a blank
                              // sheet give a new instance with only DN and Func copied.
                              if (!isSame && this.mandatoryAttributes.Contains(mcName) && (newValuesList.All<string>(new Func<string, bool>(string.IsNullOrEmpty)) || newValuesList.Count == 0))
                              {
                                newValue = this.GetDefaultValue(mcName, currentValue);
                                isSame = CommonUtils.IsRecordsContainSameValues(currentValue, newValue, null);
                              }
                              importedBaseElement.SetAttributeValueAccordingToAttributeType(attributeId, newValue);
                              if (!isSame)
                              {
                                hasVariantChanges = true;
                                if (!changesModel.ChangedAttributes.ContainsKey(mcName))
                                  changesModel.ChangedAttributes.Add(mcName, excelRow);
                              }
                              index += consumeIndex;
                            }
                          }
                          else
                          {
                            // String, Single and Int16 attributes are compared as text; cells with
                            // the fill FFD2D2D2 are skipped.
                            string cellText = this.workSheet.Cells[excelRow, index].Text.ToString(CultureInfo.InvariantCulture);
                            if (cellText != null && this.workSheet.Cells[excelRow, index].Style.Fill.BackgroundColor.Rgb != "FFD2D2D2")
                            {
                              string oldTextValue = string.Empty;
                              string typeName = type.Name;
                              if (typeName == "String")
                              {
                                oldTextValue = existingBaseElement.Attributes[mcName].GetValue<string>();
                              }
                              else if (typeName == "Single")
                              {
                                if (existingBaseElement.Attributes.ContainsKey(mcName) && existingBaseElement.Attributes[mcName].IsValueSet)
                                  oldTextValue = existingBaseElement.Attributes[mcName].GetValue<float>().ToString(CultureInfo.InvariantCulture);
                                else if (!string.IsNullOrEmpty(cellText) && mcName.Contains("DpExponent"))
                                  oldTextValue = "2";
                                // Both texts use the current culture's decimal separator before
                                // comparing; e.g. with ",", sheet "1.5" and stored 1.5 both become
                                // "1,5" and match.
                                if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                                {
                                  cellText = cellText.Replace(".", ",");
                                  oldTextValue = oldTextValue.Replace(".", ",");
                                }
                                else
                                {
                                  cellText = cellText.Replace(",", ".");
                                  oldTextValue = oldTextValue.Replace(",", ".");
                                }
                              }
                              else if (typeName == "Int16")
                              {
                                if (existingBaseElement.Attributes[mcName].IsValueSet)
                                  oldTextValue = existingBaseElement.Attributes[mcName].GetValue<short>().ToString(CultureInfo.InvariantCulture);
                                cellText = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," ? cellText.Replace(".", ",") : cellText.Replace(",", ".");
                                oldTextValue = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," ? oldTextValue.Replace(".", ",") : oldTextValue.Replace(",", ".");
                              }
                              if (oldTextValue != cellText)
                              {
                                // Changed text goes to importedBaseElement; it reaches
                                // existingBaseElement in the copy step after the column loop.
                                importedBaseElement.SetAttributeValueAccordingToAttributeType(attributeId, cellText);
                                hasVariantChanges = true;
                                if (!changesModel.ChangedAttributes.ContainsKey(mcName))
                                  changesModel.ChangedAttributes.Add(mcName, excelRow);
                              }
                            }
                            ++index;
                          }
                        }
                        else
                        {
                          // Variant description columns update existingBaseElement directly.
                          string cellText = this.workSheet.Cells[excelRow, index].Text.ToString(CultureInfo.InvariantCulture);
                          short languageCode = Convert.ToInt16(TransferCommonUtils.DecodeAttributeId(this.workSheet.Cells[end, index].Text));
                          if (this.SetDescriptionValue(existingBaseElement, cellText, languageCode))
                          {
                            if (!changesModel.ChangedAttributes.ContainsKey(mcName))
                              changesModel.ChangedAttributes.Add(mcName, excelRow);
                            hasVariantChanges = true;
                          }
                          ++index;
                        }
                      }
                      else
                        ++index;
                    }
                    if (hasVariantChanges)
                    {
                      hasChanges = true;
                      // Each changed attribute is copied from importedBaseElement to
                      // existingBaseElement; a false return from the setter, or a name absent on
                      // the imported element, clears it on the existing one. Description, web link
                      // and ProductCodeALL keys are skipped.
                      CommonUtils.ForEach<KeyValuePair<string, int>>(changesModel.ChangedAttributes, x =>
                      {
                          if (x.Key.Contains("Description") || x.Key.Contains("qpdWeblink") || x.Key.Contains("ProductCodeALL"))
                              return;
                          if (importedBaseElement.Attributes.ContainsKey(x.Key))
                          {
                              if (existingBaseElement.SetAttributeValueAccordingToAttributeType(x.Key, importedBaseElement.Attributes[x.Key].Value))
                                  return;
                              if (existingBaseElement.Attributes.ContainsKey(x.Key))
                                  existingBaseElement.Attributes[x.Key].Clear();
                          }
                          else
                          {
                              if (!existingBaseElement.Attributes.ContainsKey(x.Key))
                                  return;
                              existingBaseElement.Attributes[x.Key].Clear();
                          }
                      });
                      changesModel.BaseElementExcelRow = excelRow;
                      // In sizing mode 2 the variant model is attached to the product's model;
                      // otherwise adjustmentNewValues is merged into the product's change
                      // dictionary.
                      if (isSizingMode2)
                        productChangesModel.VariantChangesModels.Add(changesModel);
                      else
                        CommonUtils.ForEach<KeyValuePair<string, int>>(adjustmentNewValues, x => productAttributesWithChanges.Add(x.Key, x.Value));
                    }
                    // loopCount above 0 keeps excelRow at nextRow on the next pass.
                    excelRow = nextRow;
                    ++loopCount;
                  }
                }
              }
            }
            // A group takes precedence when both a group and a product were read.
            if (hasChanges)
            {
              if (activeGroup)
                productModels.Add(groupChangesModel);
              else if (activeProduct)
                productModels.Add(productChangesModel);
            }
          }
        }
        try
        {
          // Cell A2 of ExportInfo, also read for enableAccessorySeries, sets IsTechnicalData only
          // when its text is exactly "1"; if the sheet is missing, the value stays true.
          isTechnicalData = Convert.ToString(excelPackage.Workbook.Worksheets["ExportInfo"].Cells[2, 1].Text) == "1";
        }
        catch (Exception)
        {
        }
      }
      return new ImportResult()
      {
        ProductAttributeChangeModels = productModels,
        DatabaseName = name,
        ReturnCode = 1,
        IsTechnicalData = isTechnicalData
      };
    }

    /// <summary>
    /// Scans down from startRowIndex for the first row whose cell in the given column has text,
    /// stopping at the sheet's last row. The result is at most that last row, which the callers'
    /// loops treat as their end.
    /// </summary>
    private int GetNextBaseElementIndex(int startRowIndex, int idColumn)
    {
      int nextBaseElementIndex = startRowIndex;
      while (string.IsNullOrEmpty(this.workSheet.Cells[nextBaseElementIndex, idColumn].Text) && nextBaseElementIndex < this.workSheet.Dimension.End.Row)
        ++nextBaseElementIndex;
      return nextBaseElementIndex;
    }

    /// <summary>
    /// Returns false when an adjustment written in the sheet differs by more than 0.0001 from the
    /// one computed for the stored point at the same index. Only Fnc 20, 22, 120 and 122 are
    /// checked; other values return true. The arrays must be of equal length, and AirDeviceDimData
    /// must be set.
    /// </summary>
    private bool CheckForChangedAdjustment(
      BaseElement existingBaseElement,
      object[] currentValue,
      object[] newValue,
      Dictionary<object, string> adjustmentDictionary)
    {
      bool isUnchanged = true;
      short fnc = existingBaseElement.Attributes["AirDeviceDimData"].GetValue<RenroTo.Models.OverridedMagiQpd.AirDeviceDimData>().Fnc;
      // The flag passed to the calculation is set for Fnc 110, 111, 112, 120 and 122.
      bool bThermalRadiator = fnc == 110 || fnc == 111 || (fnc == 112 || fnc == 120) || fnc == 122;
      if (fnc == 20 || fnc == 22 || (fnc == 120 || fnc == 122))
      {
        for (int index = 0; index < currentValue.Length; ++index)
        {
          float adjustmentsForQvDpLwPoints = CalculationUtils.GetAdjustmentsForQvDpLwPoints(existingBaseElement, ((CQvDpLwPoints) currentValue[index]).Qv, ((CQvDpLwPoints) currentValue[index]).Dp, bThermalRadiator);
          float result;
          // The adjustment text may use either decimal separator; a failed parse compares as 0.
          float.TryParse(adjustmentDictionary[newValue[index]].Replace(",", "."), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out result);
          if (Math.Abs(adjustmentsForQvDpLwPoints - result) > 0.0001)
            isUnchanged = false;
        }
      }
      return isUnchanged;
    }

    /// <summary>
    /// Raises ProgressEventHandler synchronously, so a handler's CancelImport is visible as soon as
    /// this returns.
    /// </summary>
    private void OnImportStatusUpdated(ProgressEventArgs e)
    {
      this.ProgressEventHandler?.Invoke(this, e);
    }

    /// <summary>
    /// Marks each existing link as in use exactly when its Country appears in the comma-separated
    /// value, after ", " is reduced to ","; links not listed are set to not in use, and no links
    /// are added.
    /// </summary>
    private void SetMarketAreaValue(BaseElement baseElement, string value)
    {
      List<string> countries = value.Replace(", ", ",").Split(new string[1]
      {
        ","
      }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
      foreach (MarketAreaWebLink marketAreaWebLink in baseElement.MarketAreaWebLinks)
      {
        MarketAreaWebLink maw = marketAreaWebLink;
        maw.MarketAreaInUse = countries.Any<string>(x => x == maw.Country);
      }
    }

    /// <summary>
    /// Returns the first column after startIndex whose row-1 cell is empty and unmerged, or hidden,
    /// capped at 1001. Example: startIndex 11 with headers in 12 to 20 returns 21.
    /// </summary>
    private int GetSheetColumnCount(int startIndex)
    {
      int index = startIndex;
      bool hasMore = true;
      while (hasMore)
      {
        ++index;
        hasMore = (this.workSheet.Cells[1, index].Value != null || this.workSheet.Cells[1, index].Merge) && !this.workSheet.Cells[1, index].Style.Hidden;
        if (index > 1000)
          break;
      }
      return index;
    }

    /// <summary>
    /// Updates the description for the language code only when the element already has one for it;
    /// line breaks are ignored in the comparison and a null stored text counts as empty. Returns
    /// whether text was written.
    /// </summary>
    private bool SetDescriptionValue(
      BaseElement baseElement,
      object value,
      short languageCode)
    {
      bool changed = false;
      LocalizedDescription localizedDescription = baseElement.LocalizedDescriptions.FirstOrDefault<LocalizedDescription>(x => x.LanguageCodeShort == languageCode);
      if (localizedDescription != null)
      {
        string description = value.ToString();
        if (description.Replace("\n", string.Empty).Replace("\r", string.Empty) != (localizedDescription.Description ?? string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty))
        {
          localizedDescription.Description = description;
          changed = true;
        }
      }
      return changed;
    }

    /// <summary>
    /// With no link for the country, the value is compared with and written to the qpdWeblink
    /// attribute; otherwise the link's WebLink is used. Returns true only when something was
    /// written.
    /// </summary>
    private bool SetWeblinkValue(BaseElement baseElement, object value, string country)
    {
      bool changed = false;
      string webLink = value.ToString();
      MarketAreaWebLink marketAreaWebLink = baseElement.MarketAreaWebLinks.FirstOrDefault<MarketAreaWebLink>(x => x.Country == country);
      if (marketAreaWebLink == null && webLink != baseElement.Attributes["qpdWeblink"].GetValue<string>())
      {
        baseElement.Attributes["qpdWeblink"].SetValue<string>(webLink);
        changed = true;
      }
      else if (marketAreaWebLink != null && webLink != marketAreaWebLink.WebLink)
      {
        marketAreaWebLink.WebLink = webLink;
        changed = true;
      }
      return changed;
    }

    /// <summary>
    /// Writes the code only to an existing link for the country; without one nothing changes and
    /// false is returned.
    /// </summary>
    private bool SetLocalizedProductCodeValue(
      BaseElement baseElement,
      object value,
      string country)
    {
      bool changed = false;
      string code = value.ToString();
      MarketAreaWebLink marketAreaWebLink = baseElement.MarketAreaWebLinks.FirstOrDefault<MarketAreaWebLink>(x => x.Country == country);
      if (marketAreaWebLink != null && code != marketAreaWebLink.Code)
      {
        marketAreaWebLink.Code = code;
        changed = true;
      }
      return changed;
    }

    /// <summary>
    /// For the three mandatory structures, returns a new instance keeping only the identifying
    /// fields of the stored value (d1, d2 and Fnc, or DN and Func). A stored null gives a fresh
    /// instance, and other names give null.
    /// </summary>
    private object GetDefaultValue(string attributeName, object currentValue)
    {
      switch (attributeName)
      {
        case "AirDeviceDimData":
          RenroTo.Models.OverridedMagiQpd.AirDeviceDimData airDeviceDimData = currentValue as RenroTo.Models.OverridedMagiQpd.AirDeviceDimData;
          if (airDeviceDimData == null)
            return new RenroTo.Models.OverridedMagiQpd.AirDeviceDimData();
          RenroTo.Models.OverridedMagiQpd.AirDeviceDimData defaultAirDeviceDimData = new RenroTo.Models.OverridedMagiQpd.AirDeviceDimData();
          defaultAirDeviceDimData.d1 = airDeviceDimData.d1;
          defaultAirDeviceDimData.d2 = airDeviceDimData.d2;
          defaultAirDeviceDimData.Fnc = airDeviceDimData.Fnc;
          return defaultAirDeviceDimData;
        case "HnDeviceDimData":
          RenroTo.Models.OverridedMagiQpd.HnDeviceDimData hnDeviceDimData = currentValue as RenroTo.Models.OverridedMagiQpd.HnDeviceDimData;
          if (hnDeviceDimData == null)
            return new RenroTo.Models.OverridedMagiQpd.HnDeviceDimData();
          RenroTo.Models.OverridedMagiQpd.HnDeviceDimData defaultHnDeviceDimData = new RenroTo.Models.OverridedMagiQpd.HnDeviceDimData();
          defaultHnDeviceDimData.DN = hnDeviceDimData.DN;
          defaultHnDeviceDimData.Func = hnDeviceDimData.Func;
          return defaultHnDeviceDimData;
        case "CnDeviceDimData":
          RenroTo.Models.OverridedMagiQpd.CnDeviceDimData cnDeviceDimData = currentValue as RenroTo.Models.OverridedMagiQpd.CnDeviceDimData;
          if (cnDeviceDimData == null)
            return new RenroTo.Models.OverridedMagiQpd.CnDeviceDimData();
          RenroTo.Models.OverridedMagiQpd.CnDeviceDimData defaultCnDeviceDimData = new RenroTo.Models.OverridedMagiQpd.CnDeviceDimData();
          defaultCnDeviceDimData.DN = cnDeviceDimData.DN;
          defaultCnDeviceDimData.Func = cnDeviceDimData.Func;
          return defaultCnDeviceDimData;
        default:
          return null;
      }
    }

    /// <summary>
    /// In sizing mode 2, importedBaseElement is the product's variant with the given ID and
    /// existingBaseElement a clone of it; false is returned when the ID is absent. Otherwise
    /// keepLooping is cleared and importedBaseElement is a fresh variant template. In that branch
    /// existingBaseElement is the first variant for the five listed classes and the product itself
    /// for every other class.
    /// </summary>
    private bool GetBaseElementInstances(
      uint classId,
      Product product,
      bool isSizingMode2,
      string variantId,
      VariantFactory variantFactory,
      out BaseElement importedBaseElement,
      out BaseElement existingBaseElement,
      ref bool keepLooping)
    {
      existingBaseElement = null;
      if (isSizingMode2)
      {
        Variant variantTemplate = variantFactory.GetVariantTemplate(classId, product, null);
        Variant variant = product.Variants.FirstOrDefault<Variant>(x => x.ID == variantId);
        variantTemplate.ID = variantId;
        importedBaseElement = variant;
        if (variant != null)
          existingBaseElement = variant.Clone<Variant>(null, new uint?(), null, false);
        else
          return false;
      }
      else
      {
        keepLooping = false;
        importedBaseElement = variantFactory.GetVariantTemplate(classId, product, null);
        switch (classId)
        {
          case cid.CFAN:
          case cid.CCOOLINGCOILS:
          case cid.CHEATINGCOILS:
          case cid.CHUMIDIFIERS:
          case cid.CHEAT_PUMPS:
            existingBaseElement = product.Variants[0];
            break;
          default:
            existingBaseElement = product;
            break;
        }
      }
      return true;
    }

    /// <summary>
    /// Signature of ProgressEventHandler; ImportProducts reads CancelImport from the arguments
    /// after raising it.
    /// </summary>
    public delegate void ProgressUpdateHandler(object sender, ProgressEventArgs e);
  }
}
