/*
 * Writes the selected products, or the selected groups when no product is selected, into a new
 * workbook. The workbook gets one data sheet and a hidden sheet of export details. ExportProducts
 * prepares the file and picks the product or group writer. Each writer first calls WriteHeaders,
 * which fixes the column layout and sets columnCount, and then fills one block of rows per
 * element, expanding record values through WriteObjects and variants through WriteTechnicalData.
 * Cells are placed by the two column maps WriteHeaders returns, so headers and rows must produce
 * the same sub-columns in the same order. After the rows come a hidden row of encoded attribute
 * codes, borders and cell locks, and VBA macros for a market area selector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Media.Imaging;
using RenroTo;
using RenroTo.Models;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Models.Variants;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using MCDatabaseExcelTransferManager.Utils;
using MCDatabaseValidator.Utils;
using MoreLinq;
using OfficeOpenXml;
using OfficeOpenXml.ConditionalFormatting;
using OfficeOpenXml.DataValidation;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Style;
using OfficeOpenXml.VBA;
using CalculationUtils = RenroTo.Utils.CalculationUtils;

namespace MCDatabaseExcelTransferManager
{
    /// <summary>
    /// Keeps per-export state in fields, so its methods depend on the order ExportProducts drives.
    /// workSheet and products are set before WriteHeaders runs, and WriteHeaders sets columnCount
    /// before any row writer or HideCells reads it.
    /// </summary>
    public class ExportManager
    {
        /// <summary>
        /// When this is non-empty, ExportProducts writes it into the hidden ExportInfo sheet
        /// together with two flags. When it is null or empty, that sheet stays blank.
        /// </summary>
        public string McrVersion { get; set; }

        /// <summary>
        /// Height given to every written data row and to the blank rows inserted after each variant
        /// block.
        /// </summary>
        private const int Datarowheight = 15;

        /// <summary>
        /// Last visible column, set by WriteHeaders as keyIndex - 1. Each row's element ID and
        /// class ID go in the next two columns, columnCount + 1 and columnCount + 2, which
        /// HideCells hides. Several loops stop at Dimension.End.Column - 2 so that these two
        /// columns are left out.
        /// </summary>
        private int columnCount;

        /// <summary>
        /// Data sheet named after databaseName. ExportProducts creates it and every writer and
        /// styling method uses it.
        /// </summary>
        private ExcelWorksheet workSheet;

        /// <summary>
        /// Values under these keys get a light grey fill in the product and group writers. That
        /// fill keeps the cells locked, because SetSheetBordersAndLocks unlocks only unfilled and
        /// light blue cells.
        /// </summary>
        private readonly List<string> lockedAttributes = new List<string> {"Class", "SizingMode", "QmodelId_2013"};

        private readonly Color darkBlueColor = Color.FromArgb(1, 71, 134);

        private readonly Color oceanBlueColor = Color.FromArgb(155, 190, 222);

        /// <summary>
        /// Marks cells that are not meant for input. Its ARGB form is FFD2D2D2 (210 = 0xD2), the
        /// string WriteTechnicalData compares against to find cells that are already grey.
        /// </summary>
        private readonly Color lightGrayColor = Color.FromArgb(210, 210, 210);

        private readonly Color darkGrayColor = Color.FromArgb(128, 128, 128);

        /// <summary>
        /// Fill for every second variant block. Its ARGB form FFDCE6F1 (220, 230, 241 as hex) is
        /// one of the two fills SetSheetBordersAndLocks unlocks, so blue variant cells stay
        /// editable.
        /// </summary>
        private readonly Color lightBlueColor = Color.FromArgb(220, 230, 241);

        /// <summary>
        /// Language names taken from the localized descriptions. A key equal to one of them is
        /// handled as a description column.
        /// </summary>
        private List<string> descriptionLanguages;

        /// <summary>
        /// Starts with "Global", followed by each market area country in the sorted order of
        /// marketAreaWebLinks. A key equal to one of them is handled as a weblink column.
        /// </summary>
        private List<string> weblinkCountries;

        /// <summary>
        /// Market area code strings. A key equal to one of them is handled as a local product code
        /// column.
        /// </summary>
        private List<string> marketAreaCodeStrings;

        /// <summary>
        /// Sorted by country in the constructor. This order is the order of the VBA list box
        /// entries and of the country names that GetMarketAreaValue and WriteHeaders look up.
        /// </summary>
        private readonly List<MarketAreaWebLink> marketAreaWebLinks;

        /// <summary>
        /// Elements that the header and row writers read by index. WriteHeaders takes its template
        /// class from products[0], so this list must hold at least one element before headers are
        /// written.
        /// </summary>
        private List<BaseElement> products;

        /// <summary>
        /// Maps attribute keys and fixed labels to header texts. Fixed labels such as Description,
        /// DescriptionForGroup, qpdWeblink, LocalCodes, DpCalculated, Diameter, GroupData,
        /// ProductData and TechnicalData are read with the indexer. The indexer throws
        /// KeyNotFoundException when a needed label is missing.
        /// </summary>
        private readonly Dictionary<String, String> headerDictionary;

        /// <summary>
        /// Maps class names to the text written in column 1. The writers read it with the indexer,
        /// so every exported class name must be present.
        /// </summary>
        private readonly Dictionary<String, String> classNameDictionary;

        /// <summary>
        /// Name of the data sheet, also written into the generated macros as Worksheets("...").
        /// ExportProducts cuts it to 22 characters before either use, so the macros refer to the
        /// sheet that actually exists.
        /// </summary>
        private String databaseName;

        private readonly List<LocalizedDescription> localizedDescriptions;

        /// <summary>
        /// Text placed in the second MarketArea column. When it is null or empty, the cell is only
        /// made italic.
        /// </summary>
        private readonly String macroWarning;

        /// <summary>
        /// Caption of the market area buttons. The macros compare a button's caption with this text
        /// to decide whether to open or close the list box, so every generated line must use the
        /// same value.
        /// </summary>
        private readonly String marketAreaChangeText;

        /// <summary>
        /// Sub-attribute names to drop from expanded records. The variant headers and WriteObjects
        /// remove the same names, so data stays under its headers. The code calls ForEach and
        /// Contains on this list, so it must be set before exporting.
        /// </summary>
        public List<String> IgnoredSubAttributes { get; set; }

        /// <summary>
        /// A new dictionary is built on every access, so no state carries over between reads.
        /// Scalar values are converted to strings. List&lt;string&gt;, List&lt;Int16&gt; and
        /// List&lt;Single&gt; are returned as lists so that WriteObjects writes one element per
        /// row. List&lt;byte&gt;, List&lt;Int64&gt;, List&lt;Double&gt; and string[] are joined
        /// with ';' in the current culture, so [1, 2] becomes "1;2", which the import splits and
        /// parses back. Object and Object[] values are passed through for expansion into
        /// sub-columns.
        /// </summary>
        private Dictionary<Type, Func<ProductAttribute, object>> BaseElementReadDictionary
        {
            get
            {
                return new Dictionary<Type, Func<ProductAttribute, object>>
                {
                    {typeof(String[]), (attribute) =>
                    {
                        var sb = new StringBuilder();
                        var listAttributes = attribute.GetValue<string[]>().ToList();
                        listAttributes.ForEach((x) =>
                        {
                            // Null entries are skipped. For example, {"a", null, "b"} becomes
                            // "a;b" with no empty slot between the separators.
                            if (x != null)
                            {
                                if (sb.Length > 0) sb.Append(';');
                                sb.Append(x.ToString());
                            }
                        });
                        return sb.ToString();
                    }},{typeof(List<String>), (attribute) =>
                    {
                        // Returned as a list rather than a joined string, so WriteObjects writes
                        // each element in its own row of a single column.
                        return attribute.GetValue<List<string>>();
                    }},{typeof(String), (attribute) =>
                    {
                        return attribute.GetValue<string>();
                    }},{typeof(Byte), (attribute) =>
                    {
                        return attribute.GetValue<Byte>().ToString();
                    }},{typeof(List<byte>), (attribute) =>
                    {
                        var sb = new StringBuilder();
                        var listAttributes = attribute.GetValue<List<byte>>();
                        listAttributes.ForEach((x) =>
                        {
                            if (sb.Length > 0) sb.Append(';');
                            sb.Append(x.ToString());
                        });
                        return sb.ToString();
                    }},{typeof(Int16), (attribute) =>
                    {
                        return attribute.GetValue<Int16>().ToString();
                    }},{typeof(List<Int16>), (attribute) =>
                    {
                        return attribute.GetValue<List<Int16>>();
                    }},{typeof(Int64), (attribute) =>
                    {
                        return attribute.GetValue<Int64>().ToString();
                    }},{typeof(List<Int64>), (attribute) =>
                    {
                        var sb = new StringBuilder();
                        var listAttributes = attribute.GetValue<List<Int64>>();
                        listAttributes.ForEach((x) =>
                        {
                            if (sb.Length > 0) sb.Append(';');
                            sb.Append(x.ToString());
                        });
                        return sb.ToString();
                    }},{typeof(List<Single>), (attribute) =>
                    {
                        return attribute.GetValue<List<Single>>();
                    }},{typeof(Single), (attribute) =>
                    {
                        return attribute.GetValue<Single>().ToString();
                    }},{typeof(List<Double>), (attribute) =>
                    {
                        var sb = new StringBuilder();
                        var listAttributes = attribute.GetValue<List<Double>>();
                        listAttributes.ForEach((x) =>
                        {
                            if (sb.Length > 0) sb.Append(';');
                            sb.Append(x.ToString());
                        });
                        return sb.ToString();
                    }},{typeof(Double), (attribute) =>
                    {
                        return attribute.GetValue<Double>().ToString();
                    }},
                    {typeof(Object), (attribute) =>
                    {
                        // Object and Object[] values pass through unchanged. Their type then
                        // decides in the writers whether WriteObjects writes one record across
                        // columns or one record per row.
                        return attribute.GetValue<Object>();
                    }},
                    {typeof(Object[]), (attribute) =>
                    {
                        return attribute.GetValue<Object[]>();
                    }}
                };
            }
        }

        /// <summary>
        /// Decimal validation bounds for SetDataValidations, keyed by attribute name and then by
        /// the sub-column's position within that attribute. Item1 is the lower bound. A null Item2
        /// gives a greater-than rule; otherwise the rule is a between rule from Item1 to Item2.
        /// 1E-45f rounds to the smallest positive float, so those entries accept any positive
        /// number. In QvDpLwPoints, positions 3 to 10 accept 0 to 200.
        /// </summary>
        private Dictionary<String, Dictionary<int, Tuple<float, float?>>> validationDictionary = new Dictionary
            <string, Dictionary<int, Tuple<float, float?>>>
        {
            {
                "qpdElectConnDimData", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(1E-45f, null)},
                    {1, new Tuple<float, float?>(1f, 3f)},
                    {2, new Tuple<float, float?>(1E-45f, null)},
                    {3, new Tuple<float, float?>(1E-45f, null)},
                    {4, new Tuple<float, float?>(1E-45f, null)},
                    {5, new Tuple<float, float?>(1E-45f, null)}
                }
            },
            {
                "AirDeviceDimData", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(1E-45f, null)},
                    {1, new Tuple<float, float?>(1E-45f, null)},
                    {2, new Tuple<float, float?>(1E-45f, null)},
                    {3, new Tuple<float, float?>(1E-45f, null)},
                    {4, new Tuple<float, float?>(1E-45f, null)},
                    {5, new Tuple<float, float?>(1E-45f, null)},
                    {6, new Tuple<float, float?>(1E-45f, null)}
                }
            },
            {
                "HnDeviceDimData", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(1E-45f, null)},
                    {1, new Tuple<float, float?>(1E-45f, null)},
                    {2, new Tuple<float, float?>(1E-45f, null)},
                    {3, new Tuple<float, float?>(1E-45f, null)},
                    {4, new Tuple<float, float?>(1E-45f, null)},
                    {5, new Tuple<float, float?>(1E-45f, null)}
                }
            },
            {
                "CnDeviceDimData", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(1E-45f, null)},
                    {1, new Tuple<float, float?>(1E-45f, null)},
                    {2, new Tuple<float, float?>(1E-45f, null)},
                    {3, new Tuple<float, float?>(1E-45f, null)},
                    {4, new Tuple<float, float?>(1E-45f, null)},
                    {5, new Tuple<float, float?>(1E-45f, null)}
                }
            },
            {
                "HnDpCurve", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(1E-45f, null)},
                    {1, new Tuple<float, float?>(1E-45f, null)}
                }
            },
            {
                "CnDpCurve", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(1E-45f, null)},
                    {1, new Tuple<float, float?>(1E-45f, null)}
                }
            },
            {
                "DpCurve", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(1E-45f, null)},
                    {1, new Tuple<float, float?>(1E-45f, null)}
                }
            },
            {
                "QvDpPoints", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(1E-45f, null)},
                    {1, new Tuple<float, float?>(1E-45f, null)}
                }
            },
            {
                "aDpCurve", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(-9999f, null)},
                    {1, new Tuple<float, float?>(1E-45f, null)},
                    {2, new Tuple<float, float?>(1E-45f, null)}
                }
            },
            {
                "QvDpLwPoints", new Dictionary<int, Tuple<float, float?>>
                {
                    {0, new Tuple<float, float?>(1E-45f, null)},
                    {1, new Tuple<float, float?>(1E-45f, null)},
                    {2, new Tuple<float, float?>(1E-45f, null)},
                    {3, new Tuple<float, float?>(0, 200)},
                    {4, new Tuple<float, float?>(0, 200)},
                    {5, new Tuple<float, float?>(0, 200)},
                    {6, new Tuple<float, float?>(0, 200)},
                    {7, new Tuple<float, float?>(0, 200)},
                    {8, new Tuple<float, float?>(0, 200)},
                    {9, new Tuple<float, float?>(0, 200)},
                    {10, new Tuple<float, float?>(0, 200)}
                }
            }
        };

        /// <summary>
        /// Stores the header texts and loads the market area weblinks and localized descriptions
        /// once. The lookup lists built here decide, for every key, whether it is a description,
        /// weblink or local code column. classNameDictionary defaults to null, but the row writers
        /// index it, so an exporting caller has to pass one.
        /// </summary>
        public ExportManager(Dictionary<String, String> headerDictionary, String databaseName, Dictionary<String, String> classNameDictionary = null, String macroWarning = null, String marketAreaChangeText = "Change")
        {
            this.headerDictionary = headerDictionary;
            this.classNameDictionary = classNameDictionary;
            this.databaseName = databaseName;
            this.macroWarning = macroWarning;
            this.marketAreaChangeText = marketAreaChangeText;

            marketAreaWebLinks = BaseElementFactory.GetMarketAreaWebLinks();
            // Sorting by country fixes the order used by the weblink country list, the VBA col()
            // array and the entries of the list box.
            marketAreaWebLinks = marketAreaWebLinks.OrderBy(x => x.Country).ToList();

            descriptionLanguages = new List<string>();
            localizedDescriptions = BaseElementFactory.LocalizedDescriptions;
            localizedDescriptions.ForEach(x => descriptionLanguages.Add(x.Language));

            // "Global" comes first so that the general weblink, which is read from the qpdWeblink
            // attribute, is recognized alongside the per-country weblinks.
            weblinkCountries = new List<String> {"Global"};
            marketAreaWebLinks.ForEach(x => weblinkCountries.Add(x.Country));

            marketAreaCodeStrings = new List<string>();
            marketAreaWebLinks.ForEach(x => marketAreaCodeStrings.Add(x.MarketAreaCodeString));
        }

        /// <summary>
        /// Returns 1 after saving and 0 when the target file stays locked or the caller declines to
        /// close it. Otherwise it returns the writer's code; the writers shown return 1 or 3, where
        /// 3 means the token was cancelled between elements and the package is not saved.
        /// fileInUseCb is asked only when an existing file is locked. numberOfEmptyRows blank rows
        /// follow each variant block.
        /// </summary>
        public Int32 ExportProducts(FileInfo fileInfo, List<BaseElement> selectedProducts,
            List<Dataset> selectedFamilyDatasets, List<Dataset> selectedTechnicalDatasets,
            List<String> selectedDescriptionLanguages, List<String> selectedVariantDescriptionLanguages, List<String> selectedWeblinks,  List<String> selectedLocalCodes, IProgress<Int32> progressReport,
            Int16 numberOfEmptyRows, Func<bool> fileInUseCb, CancellationToken cancellationToken = default(CancellationToken))
        {
            // An existing unlocked file is deleted so that the package starts as an empty workbook
            // rather than opening the old content.
            if (fileInfo.Exists)
                if (!fileInfo.IsFileLocked())
                    fileInfo.Delete();
                else
                {
                    // A true answer means the caller wants the open workbook closed. It is then
                    // closed by file name, a running process with the looked-up name is brought to
                    // the front, and the lock is tested again.
                    if (fileInUseCb())
                    {
                        TransferCommonUtils.CloseExcelWorkbook(fileInfo.Name);

                        var process = Process.GetProcesses().FirstOrDefault(x => x.ProcessName == "MagiCreate");
                        if (process != null)
                            TransferCommonUtils.BringToFront(process.MainWindowHandle);

                        // If the lock is still held after closing, the export stops with 0 and no
                        // file is written.
                        if (!fileInfo.IsFileLocked())
                        {
                            fileInfo.Delete();
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                    
            // The header and row writers index this list in parallel with the filtered product
            // list (products[i] next to exportProducts[i]). It is replaced below by the filtered
            // elements, so the two line up.
            products = selectedProducts;

            using (var excelPackage = new ExcelPackage(fileInfo))
            {
                // A 30-character name keeps its first 22 characters. The field itself is changed,
                // so the macros written later use the shortened name, and any later export on this
                // instance starts from it.
                if (databaseName.Length > 22)
                    databaseName = databaseName.Substring(0, 22);
                workSheet = excelPackage.Workbook.Worksheets.Add(databaseName);
                // Products take precedence: groups are exported only when the selection holds no
                // Product. Groups whose ID equals either of the two fixed values are left out.
                var exportProducts = selectedProducts.Where(item => item is Product).Cast<Product>().ToList();
                var exportGroups = selectedProducts.Where(item => (item is Group && item.ID != 99999999.ToString() && item.ID != 99999998.ToString())).Cast<Group>().ToList();
                // products now holds exactly the elements being written, in the same order as the
                // list handed to the writer. So products[i] and the writer's i-th element refer to
                // the same item.
                products = exportProducts.Count > 0 ? exportProducts.Cast<BaseElement>().ToList() : exportGroups.Cast<BaseElement>().ToList();

                int returnValue;
                // The product writer also builds the variant columns. The group writer passes no
                // variant keys and writes one row per group.
                if (exportProducts?.Count > 0)
                {
                    returnValue = WriteProductData(excelPackage, exportProducts, selectedFamilyDatasets,
                        selectedTechnicalDatasets, progressReport, numberOfEmptyRows, selectedDescriptionLanguages, selectedVariantDescriptionLanguages, selectedWeblinks, selectedLocalCodes, cancellationToken);
                }
                else
                {
                    returnValue = WriteGroupData(excelPackage, exportGroups, selectedFamilyDatasets,
                        selectedTechnicalDatasets, progressReport, numberOfEmptyRows, selectedDescriptionLanguages, selectedWeblinks, cancellationToken);
                }

                if (returnValue == 2 || returnValue == 3) //Not saved or cancelled
                {
                    return returnValue;
                }

                // The ExportInfo sheet is added after the data rows are complete, so the data
                // sheet stays the first sheet.
                var exportInfoWS = excelPackage.Workbook.Worksheets.Add("ExportInfo");
                
                if (!string.IsNullOrEmpty(McrVersion))
                {
                    // Row 1 holds the version. Row 2 says whether technical datasets were
                    // selected, and row 3 whether groups rather than products were written.
                    // Without a version, all three rows stay empty.
                    exportInfoWS.Cells[1, 1].Value = $"McrVersion: {McrVersion}";
                    exportInfoWS.Cells[2, 1].Value = selectedTechnicalDatasets != null;
                    exportInfoWS.Cells[3, 1].Value = exportProducts.Count == 0 && exportGroups.Count > 0;
                }

                // VeryHidden keeps the sheet out of Excel's Unhide dialog. It can be shown again
                // only through VBA or code.
                exportInfoWS.Hidden = eWorkSheetHidden.VeryHidden;

                excelPackage.Save();
            }

            return 1;
        }

        /// <summary>
        /// Turns one record object into an ordered map from sub-column name to value. It is used
        /// for header sub-columns, with a blank record from the template, and for data cells, so
        /// both sides get the same names in the same order. The names depend on attributeName and
        /// on ClassID: non-valve classes rename or split Qv, and valve classes gain a Kv column.
        /// Any change here moves columns in headers and rows together.
        /// </summary>
        internal static Dictionary<String, object> GetAttributeDictionary(string attributeName, object attribute, BaseElement baseElement)
        {
            var returnDictionary = new Dictionary<String, object>();
            // Adjustment is added before the record's own fields, so it becomes the first
            // sub-column of QvDpLwPoints. WriteObjects computes its value.
            if (attributeName == "QvDpLwPoints")
            {
                returnDictionary.Add("Adjustment", string.Empty);
            }
            returnDictionary.AddRange(attribute.DictionaryFromType(attribute));
            var qvSplitDictionary = new Dictionary<String, object>();

            // The eight classes excluded here are the same eight handled by the second branch
            // below, so each element goes through at most one of the two reshaping steps.
            if (baseElement.ClassID != cid.COTHERVALVE &&
                baseElement.ClassID != cid.COTHER_PIPE_COMPONENT &&
                baseElement.ClassID != cid.CSTOPVALVE &&
                baseElement.ClassID != cid.CBALANCE_VALVE &&
                baseElement.ClassID != cid.CRADIATOR_VALVE &&
                baseElement.ClassID != cid.CHANDLING_VALVE &&
                baseElement.ClassID != cid.CTHREEPORTVALVE &&
                baseElement.ClassID != cid.CMIXINGVALVE)
            {
                if (attributeName == "QvDpLwPoints")
                {
                    // For non-valve classes, the Qv field of QvDpLwPoints is shown under the name
                    // Qv_Air. WriteObjects reads Qv_Air first when it computes the adjustment.
                    const string qv = "Qv";
                    if (returnDictionary.ContainsKey(qv))
                    {
                        var qvValue = returnDictionary[qv];
                        returnDictionary.Remove(qv);
                        returnDictionary.Add(qv + "_Air", qvValue);
                    }
                }
                else if (attributeName == "DpCurve" || attributeName == "aDpCurves")
                {
                    // The map is rebuilt entry by entry into qvSplitDictionary instead of being
                    // edited in place, because the loop is enumerating returnDictionary. The two
                    // new Qv columns take Qv's position and every other entry keeps its order.
                    foreach (var keyValuePair in returnDictionary)
                    {
                        if (keyValuePair.Key == "Qv")
                        {
                            ProductAttribute airDeviceDimDataAttribute = null;
                            baseElement?.Attributes.TryGetValue("AirDeviceDimData",
                                out airDeviceDimDataAttribute);

                            // A missing or unset AirDeviceDimData, or a record without Fnc, gives
                            // null here. That case falls to the branch that leaves both Qv columns
                            // empty.
                            var airDeviceDimDataFnc = airDeviceDimDataAttribute?.GetValue<AirDeviceDimData>()?.Fnc;
                            if (airDeviceDimDataFnc.HasValue && airDeviceDimDataFnc.Value != 0)
                            {
                                // The four ADP function types put the flow in Qv_ms, and any other
                                // non-zero type puts it in Qv_ls. For example, Qv = 0.05 with
                                // TRIANG_ADP gives Qv_ls = "" and Qv_ms = 0.05.
                                // IsAttributeGreyedOut uses the same test to grey the column left
                                // empty.
                                if (airDeviceDimDataFnc.Value == (short)eaid.AirDeviceDimensionDataFunctionType.UNELCO_ADP ||
                                    airDeviceDimDataFnc.Value == (short)eaid.AirDeviceDimensionDataFunctionType.TRIANG_ADP ||
                                    airDeviceDimDataFnc.Value == (short)eaid.AirDeviceDimensionDataFunctionType.NFGL_ADP ||
                                    airDeviceDimDataFnc.Value == (short)eaid.AirDeviceDimensionDataFunctionType.FR_ADP)
                                {
                                    qvSplitDictionary.Add("Qv_ls", string.Empty);
                                    qvSplitDictionary.Add("Qv_ms", keyValuePair.Value);
                                }
                                else
                                {
                                    qvSplitDictionary.Add("Qv_ls", keyValuePair.Value);
                                    qvSplitDictionary.Add("Qv_ms", string.Empty);
                                }
                            }
                            else
                            {
                                // Every branch adds both names, so the number of columns does not
                                // depend on the function type. That keeps rows aligned with
                                // headers built from the blank template record.
                                qvSplitDictionary.Add("Qv_ls", string.Empty);
                                qvSplitDictionary.Add("Qv_ms", string.Empty);
                            }
                        }
                        else
                        {
                            qvSplitDictionary.Add(keyValuePair.Key, keyValuePair.Value);
                        }
                    }

                    returnDictionary = qvSplitDictionary;
                }
            }

            // Valve classes keep Qv as one column. For DpCurve and aDpCurves they get an extra Kv
            // column at the end, which WriteObjects fills from Qv and Dp.
            if (baseElement.ClassID == cid.COTHERVALVE ||
                baseElement.ClassID == cid.COTHER_PIPE_COMPONENT ||
                baseElement.ClassID == cid.CSTOPVALVE ||
                baseElement.ClassID == cid.CBALANCE_VALVE ||
                baseElement.ClassID == cid.CRADIATOR_VALVE ||
                baseElement.ClassID == cid.CHANDLING_VALVE ||
                baseElement.ClassID == cid.CTHREEPORTVALVE ||
                baseElement.ClassID == cid.CMIXINGVALVE)
            {
                if (attributeName.Equals("DpCurve") || attributeName.Equals("aDpCurves"))
                {
                    returnDictionary.Add("Kv", string.Empty);
                }
            }

            return returnDictionary;
        }

        /// <summary>
        /// Picks the row-1 title for a key, and the order of the checks matters. Language names and
        /// keys starting with "English" share one description title, and every weblink country
        /// including "Global" shares the weblink title. Every market code shares the local codes
        /// title. Any other key uses its own entry, or the key itself when no entry exists.
        /// </summary>
        private string GetAttributeDescription(String attributeName, bool forGroups = false)
        {
            if (descriptionLanguages.Any(x => x == attributeName) || attributeName.StartsWith("English"))
            {
                return headerDictionary[forGroups ? "DescriptionForGroup" : "Description"];
            }

            if (weblinkCountries.Any(x => x == attributeName))
            {
                return headerDictionary["qpdWeblink"];
            }

            if (marketAreaCodeStrings.Any(x => x == attributeName))
            {
                return headerDictionary["LocalCodes"];
            }

            if (attributeName == "QvDpLwPoints")
            {
                // QvDpLwPoints gets a combined title. For example, entries "Points" and "Dp
                // calculated" give "Points. Dp calculated.".
                return $"{headerDictionary[attributeName]}. {headerDictionary["DpCalculated"]}.";
            }

            if (!headerDictionary.ContainsKey(attributeName))
                return attributeName;

            return headerDictionary[attributeName];
        }

        /// <summary>
        /// Writes one block of rows per product. The block holds the product row with its attribute
        /// columns and then, after a gap column, the variant columns. Variants share the product
        /// row, or, when IsSModeTwo is true, each variant gets its own row below. Every column list
        /// comes from the first product and its first variant, so all products must share that
        /// layout. Each block ends with a dark grey separator row, and the rows under the product
        /// row are grouped. Returns 3 when cancelled before a product is written, otherwise 1.
        /// </summary>
        private int WriteProductData(ExcelPackage excelPackage, IReadOnlyList<Product> exportProducts,
            List<Dataset> selectedDatasets, List<Dataset> selectedVariantDatasets, IProgress<int> progressReport,
            short numberOfEmptyRows, List<string> selectedDescriptionLanguages = null, List<string> selectedVariantDescriptionLanguages = null, List<string> selectedWeblinks = null, List<String> selectedLocalCodes = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Decides whether a variant section is written. It is switched off when no variant
            // keys result, so no product gets variant data and no separator column is drawn.
            var variants = selectedVariantDatasets != null;
            if (selectedDescriptionLanguages == null)
                selectedDescriptionLanguages = new List<string>();
            if (selectedVariantDescriptionLanguages == null)
                selectedVariantDescriptionLanguages = new List<string>();

            // Keys are chosen once from the first product. Later products are read with the same
            // keys, and values they lack leave blank cells.
            var technicalKeys = exportProducts[0].GetSelectedAttributesKeys(selectedDatasets,selectedDescriptionLanguages, selectedWeblinks, selectedLocalCodes);
            // Variant keys come from the first product's first variant. When that product has no
            // variants, they come from its virtual attributes, and the product itself fills the
            // technical data columns.
            var variantTechnicalKeys = selectedVariantDatasets != null
                ? exportProducts[0].Variants.Count > 0
                    ? exportProducts[0].Variants[0].GetSelectedAttributesKeys(selectedVariantDatasets, selectedVariantDescriptionLanguages)
                    : exportProducts[0].GetSelectedVirtualAttributesKeys(selectedVariantDatasets)
                : null;

            if (variantTechnicalKeys == null || variantTechnicalKeys.Count == 0)
                variants = false;

            // The first variant goes to WriteHeaders only so that its HnDeviceDimData can be read.
            // That value decides the ELS handling of the aDpCurves columns.
            Variant firstVariant = null;
            if (exportProducts[0].Variants.Count > 0)
            {
                firstVariant = exportProducts[0].Variants[0];
            }
            
            var headerDictionaries = WriteHeaders(technicalKeys, variantTechnicalKeys, 1, firstVariant);
            var headerKeyFieldDictionary = headerDictionaries.Item1;
            var variantHeaderKeyFieldDictionary = headerDictionaries.Item2;

            // Collects each product's first row number. WriteExcelMacros places one market area
            // button and one named cell per entry.
            var classIDs = new List<int>();
            // Rows 1 to 3 hold the title row and the two header rows once WriteHeaders has
            // inserted its title row, so data starts at row 4.
            var rowIndex = 4;
            var technicalDataStartColumnIndex = 0;
            for (var i = 0; i < exportProducts.Count; i++)
            {
                // The sizing mode decides which of the empty Rectangles and Diameters columns are
                // greyed further down.
                var sizingMode = exportProducts[i].GetSizingMode();
                var highestRowCount = 0;
                var isSModeTwo = false;
                // IsSModeTwo is asked only when a variant section exists. It decides between one
                // row per variant and variants on the product row.
                if (variants)
                {
                   isSModeTwo = exportProducts[i].IsSModeTwo();
                }
                var initialRowIndex = rowIndex;
                // Uses products, which holds the filtered list; see the note above about products
                // and exportProducts being indexed in parallel.
                var classID = ecid.GetClassID(products[i].ClassName);
                // Reads only the selected keys. Keys the product lacks are absent from
                // technicalData, and their columns are skipped.
                var technicalData = exportProducts[i].GetAttributes(technicalKeys);
                progressReport.Report(i);
                // Recorded before anything is written, so the entry is the product's own row.
                classIDs.Add(rowIndex);

                // Columns written as single values on the product row. Below that row they may be
                // greyed, so only list and record columns stay open for more rows.
                var nonArrayColumns = new List<Int32>();

                //class
                workSheet.Cells[rowIndex, 1].Value = classNameDictionary[exportProducts[i].ClassName];
                workSheet.Cells[rowIndex, 1].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[rowIndex, 1].Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                nonArrayColumns.Add(1);

                // Column 1 holds the class. The key loop increments before writing, so the first
                // key lands in column 2, as in WriteHeaders.
                var columnIndex = 1;

                // Checked after the class cell is written, so a cancelled export stops between
                // products and ExportProducts skips saving.
                if (cancellationToken.IsCancellationRequested)
                {
                    return 3; //Task canceled
                }

                // rowIndexOffset and highestRowCount go by reference to WriteObjects and
                // WriteTechnicalData. Those methods raise them to the row after the deepest list
                // or record array written for this product.
                var rowIndexOffset = 0;
                // Set when a list, an array or a variant section is written, that is, when the
                // block can span more than one row. Single-value columns are then greyed under the
                // product row.
                var giveBlueColor = false;
                foreach (var key in technicalKeys)
                {
                    // One increment per key keeps this loop in step with WriteHeaders. Keys that
                    // take several columns move columnIndex further inside their branches.
                    columnIndex++;

                    var attributeKVP = new KeyValuePair<String, ProductAttribute>();

                    var descriptionAttribute = IsDescriptionAttribute(key);
                    var weblinkAttribute = IsWeblinkAttribute(key);
                    var localProductCodeAttribute = IsLocalProductCodeAttribute(key);

                    // A key is written if the product has it, or if it is a description, weblink
                    // or local code key; those are read from lists on the element rather than from
                    // attributes. Other missing keys leave their column blank, except MarketArea
                    // below.
                    if (technicalData.ContainsKey(key) || descriptionAttribute ||
                        weblinkAttribute || localProductCodeAttribute)
                    {
                        if (!descriptionAttribute && !weblinkAttribute && !localProductCodeAttribute)
                        {
                            attributeKVP = new KeyValuePair<string, ProductAttribute>(key, technicalData[key]);
                            attributeKVP =
                                technicalData.FirstOrDefault(x => x.Key == attributeKVP.Key);
                            // Null values and empty generic lists write nothing. Rectangles still
                            // moves one extra column, so the next key starts two columns on, and
                            // the sizing mode decides whether the empty cells are greyed.
                            if (attributeKVP.Value.Value == null ||
                                MCDatabaseExcelTransferManager.Utils.TransferCommonUtils.IsGenericList(attributeKVP.Value.Value) &&
                                ((IList) attributeKVP.Value.Value).Count == 0)
                            {
                                if (attributeKVP.Key == "Rectangles")
                                {
                                    // Sizing modes 4 and 2 grey both Rectangles cells. In other
                                    // modes the cells keep no fill and are unlocked later.
                                    if (sizingMode == 4 || sizingMode == 2)
                                    {
                                        workSheet.Cells[rowIndex, columnIndex].Style.Fill.PatternType =
                                            ExcelFillStyle.Solid;
                                        workSheet.Cells[rowIndex, columnIndex].Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                                        workSheet.Cells[rowIndex, columnIndex].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                        workSheet.Cells[rowIndex, columnIndex + 1].Style.Fill.PatternType =
                                            ExcelFillStyle.Solid;
                                        workSheet.Cells[rowIndex, columnIndex + 1].Style.Fill.BackgroundColor
                                            .SetColor(lightGrayColor);
                                        workSheet.Cells[rowIndex, columnIndex + 1].ForEach(z =>
                                        {
                                            z.Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                        });
                                        nonArrayColumns.Add(columnIndex);
                                        nonArrayColumns.Add(columnIndex + 1);
                                    }

                                    columnIndex += 1;
                                    continue;
                                }

                                if (attributeKVP.Key == "Diameters")
                                {
                                    // Diameters uses a single column, which modes 5 and 2 grey.
                                    if (sizingMode == 5 || sizingMode == 2)
                                    {
                                        workSheet.Cells[rowIndex, columnIndex].Style.Fill.PatternType =
                                            ExcelFillStyle.Solid;
                                        workSheet.Cells[rowIndex, columnIndex].Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                                        workSheet.Cells[rowIndex, columnIndex].Style.Border.BorderAround(ExcelBorderStyle.Thin);
                                        nonArrayColumns.Add(columnIndex);
                                    }
                                    continue;
                                }
                                continue;
                            }
                            
                        }

                        // Description, weblink and local code values are strings. Other keys keep
                        // the attribute's declared type, which chooses the reader and the write
                        // path.
                        var type = descriptionAttribute || weblinkAttribute || localProductCodeAttribute ? typeof(string) : attributeKVP.Value.Type;

                        object attributeValue = null;
                        if (!descriptionAttribute && !weblinkAttribute && !localProductCodeAttribute)
                        {
                            // The reader is looked up by exact type, so an attribute type not
                            // listed in BaseElementReadDictionary throws KeyNotFoundException.
                            attributeValue = BaseElementReadDictionary[attributeKVP.Value.Type](attributeKVP.Value);
                        }
                                

                        // For weblinks and local codes, this first lookup only finds the element's
                        // entry. GetWeblinkValue returns the country and
                        // GetLocalizedProductCodeValue returns the code string, or an empty string
                        // when the entry is missing. The branch below maps them to the stored
                        // values.
                        if (descriptionAttribute)
                        {
                            attributeValue = GetDescriptionValue(products[i], key);
                        }

                        if (weblinkAttribute)
                        {
                            attributeValue = GetWeblinkValue(products[i], key);
                        }

                        if (localProductCodeAttribute)
                        {
                            attributeValue = GetLocalizedProductCodeValue(products[i], key);
                        }

                        // Any type that is neither primitive nor string goes to WriteObjects. That
                        // call can move columnIndex to the attribute's last sub-column and fill
                        // rows below the product row.
                        if (!type.IsPrimitive && type != typeof(string))
                        {
                            //array or single object that is not array or primitive values
                            if (type.IsArray || MCDatabaseExcelTransferManager.Utils.TransferCommonUtils.IsGenericList(attributeValue))
                            {
                                // Arrays and lists can add rows, so single-value columns will be
                                // greyed under the product row.
                                giveBlueColor = true;
                            }

                            WriteObjects(type, key, attributeValue, products[i], ref rowIndex, ref columnIndex,
                                ref nonArrayColumns, initialRowIndex, ref rowIndexOffset, ref highestRowCount);
                        }
                        else
                        {
                            if (descriptionAttribute)
                            {
                                var localizedDescription =
                                    products[i].LocalizedDescriptions.FirstOrDefault(
                                        x => x.Language == (string)attributeValue);

                                if (localizedDescription != null)
                                    attributeValue = localizedDescription.Description;
                            }
                            else if (weblinkAttribute)
                            {
                                // The Global weblink is read from the product's qpdWeblink
                                // attribute. The indexer requires that attribute on every product
                                // whenever Global is selected.
                                if (key == "Global")
                                {
                                    attributeValue = exportProducts[i].Attributes["qpdWeblink"].GetValue<string>();
                                }
                                else
                                {
                                    // The country found earlier is replaced by its weblink. When
                                    // the product has no entry, the empty string matches no
                                    // country and stays.
                                    var marketAreaWebLink =
                                        products[i].MarketAreaWebLinks.FirstOrDefault(
                                            x => x.Country == (string)attributeValue);

                                    if (marketAreaWebLink != null)
                                        attributeValue = marketAreaWebLink.WebLink;
                                }
                            }
                            else if (localProductCodeAttribute)
                            {
                                // Local codes are mapped the same way: the code string becomes the
                                // entry's stored Code, and an empty string stays empty.
                                var marketAreaWebLink =
                                    products[i].MarketAreaWebLinks.FirstOrDefault(
                                        x => x.MarketAreaCodeString == (string) attributeValue);

                                if (marketAreaWebLink != null)
                                    attributeValue = marketAreaWebLink.Code;
                            }

                            // MarketArea is stored as comma-separated codes and written as
                            // comma-separated country names, the form the VBA list box reads and
                            // writes back.
                            if (key == "MarketArea")
                            {
                                attributeValue = GetMarketAreaValue((string) attributeValue);
                            }

                            var excelRange = workSheet.Cells[rowIndex, columnIndex];
                            excelRange.Value = attributeValue;
                            // Every data row gets the same fixed height. The cell wraps its text
                            // within that height.
                            workSheet.Row(rowIndex).Height = Datarowheight;
                            excelRange.Style.WrapText = true;
                            nonArrayColumns.Add(columnIndex);

                            // Two conditional formats flag long descriptions. Texts of 61 to 99
                            // characters get red text, and texts of more than 100 characters get a
                            // red fill.
                            if (descriptionAttribute)
                            {
                                var rangeAddress = new ExcelAddress(excelRange.ToString());
                                var warningCondition =
                                    workSheet.ConditionalFormatting.AddExpression(rangeAddress);
                                warningCondition.Formula =
                                    $"AND(LEN({excelRange.ToString()})>60,LEN({excelRange.ToString()})<100)";
                                warningCondition.Style.Font.Color.Color = Color.Red;

                                var errorCondition = workSheet.ConditionalFormatting.AddExpression(rangeAddress);
                                errorCondition.Formula = $"LEN({excelRange.ToString()})>100";
                                errorCondition.Style.Fill.BackgroundColor.Color = Color.Red;
                            }

                            // Locked keys only get a grey fill here. That fill keeps them locked,
                            // because SetSheetBordersAndLocks unlocks only unfilled and light blue
                            // cells.
                            if (lockedAttributes.Contains(key))
                            {
                                excelRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
                                excelRange.Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                            }

                            // MarketArea takes two columns: the value and, next to it, an italic
                            // cell for the macro warning. WriteHeaders merges both header cells
                            // for this key.
                            if (key == "MarketArea")
                            {
                                columnIndex += 1;
                                nonArrayColumns.Add(columnIndex);
                                var marketAreaMacroWarningExcelRange = workSheet.Cells[rowIndex, columnIndex];
                                marketAreaMacroWarningExcelRange.Style.Font.Italic = true;
                                if (!string.IsNullOrEmpty(macroWarning))
                                {
                                    marketAreaMacroWarningExcelRange.Value = macroWarning;
                                    marketAreaMacroWarningExcelRange.Style.WrapText = true;
                                }
                            }
                        }
                    }
                    else if (key == "MarketArea")
                    {
                        // A product without MarketArea still skips the second column, which keeps
                        // later keys under their headers.
                        columnIndex += 1;
                    }
                }

                // Back to the product row, where the hidden ID and class ID columns are filled.
                rowIndex = initialRowIndex;
                workSheet.Cells[rowIndex, columnCount + 1].Value = products[i].ID;
                workSheet.Cells[rowIndex, columnCount + 2].Value = classID;

                // columnIndex is on the last product column, so this is the gap column.
                // WriteTechnicalData increments before it writes, so variant data starts one
                // column later, matching the gap WriteHeaders leaves. The value left by the last
                // product is the one SetSeparator colours.
                technicalDataStartColumnIndex = columnIndex + 1;
                // In this mode the product row's variant area is greyed, and each variant gets its
                // own row, starting right under the product row.
                if (isSModeTwo)
                {
                    giveBlueColor = true;
                    var checkIndex = rowIndex + 1;
                    // Ends at Dimension.End.Column - 2, the last visible column, so the two hidden
                    // ID columns get no fill.
                    var highlightCells = workSheet.Cells[rowIndex, technicalDataStartColumnIndex + 1,
                        rowIndex, workSheet.Dimension.End.Column - 2];
                    highlightCells.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    highlightCells.Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                    var variantNumber = 1;
                    foreach (var variant in exportProducts[i].Variants)
                    {
                        // Every second variant is written on a light blue background, so variants
                        // 2, 4 and 6 are blue and 1, 3 and 5 are not.
                        var isBlue = variantNumber % 2 == 0;
                        rowIndex += 1;
                        // Each call writes the variant's ID and class ID into its row, adds
                        // numberOfEmptyRows blank rows and leaves rowIndex on the last of them.
                        // The next variant therefore starts one row further down.
                        WriteTechnicalData(out columnIndex, ref rowIndex, variant, technicalDataStartColumnIndex,
                            variantTechnicalKeys, classID, variantHeaderKeyFieldDictionary, ref rowIndexOffset, ref highestRowCount, isBlue, numberOfEmptyRows);
                        variantNumber += 1;
                    }

                    // Product columns beside the variant rows, from column 1 to the gap column,
                    // are greyed so that only the variant cells take input there.
                    workSheet.Cells[checkIndex, 1, rowIndex, technicalDataStartColumnIndex].Style.Fill.PatternType =
                        ExcelFillStyle.Solid;
                    workSheet.Cells[checkIndex, 1, rowIndex, technicalDataStartColumnIndex].Style.Fill
                        .BackgroundColor.SetColor(
                            lightGrayColor);
                }
                else
                {
                    if (variants)
                    {
                        giveBlueColor = true;
                        // Without separate variant rows, the first variant fills the technical
                        // data columns on the product row. When the product has no variants, the
                        // product itself fills them.
                        WriteTechnicalData(out columnIndex, ref rowIndex,
                            exportProducts[i].Variants.Count > 0 ? exportProducts[i].Variants[0] : products[i],
                            technicalDataStartColumnIndex, variantTechnicalKeys, classID,
                            variantHeaderKeyFieldDictionary, ref rowIndexOffset, ref highestRowCount, false, numberOfEmptyRows);
                    }
                }

                // highestRowCount holds the row after the deepest list or array, so one less is
                // its last row. For example, a three-item list starting at row 4 leaves 7, which
                // gives 6, and rowIndex moves to 6 if it is lower. With no list the value becomes
                // -1 and changes nothing.
                highestRowCount--;
                if (highestRowCount > rowIndex)
                {
                    rowIndex = highestRowCount;
                }

                // Single-value columns are greyed from the row under the product row down to the
                // block's last row, so list and array columns stay white.
                if (giveBlueColor)
                {
                    var tempRowIndex = rowIndex;
                    nonArrayColumns.ForEach(x =>
                    {
                        if (tempRowIndex >= initialRowIndex + 1)
                        {
                            workSheet.Cells[initialRowIndex + 1, x, tempRowIndex, x].Style.Fill.PatternType =
                                ExcelFillStyle.Solid;
                            workSheet.Cells[initialRowIndex + 1, x, tempRowIndex, x].Style.Fill.BackgroundColor
                                .SetColor(lightGrayColor);
                        }
                    });
                }
                
                // The row after the block becomes a dark grey separator across columns 1 to
                // Dimension.End.Column - 2, the visible columns.
                rowIndex += 1;
                for (var k = 1; k < workSheet.Dimension.End.Column - 1; k++)
                {
                    workSheet.Cells[rowIndex, k].Style.Fill.PatternType = ExcelFillStyle.Solid;
                    workSheet.Cells[rowIndex, k].Style.Fill.BackgroundColor.SetColor(darkGrayColor);
                }

                // The rows under the product row, separator included, get outline level 1 so Excel
                // groups them. Because SetHeaderStyle sets OutLineSummaryBelow to false, the
                // product row above acts as the group's summary row.
                for (var k = initialRowIndex + 1; k <= rowIndex; k++)
                {
                    workSheet.Row(k).OutlineLevel = 1;
                }

                rowIndex += 1;
                // Needs columnCount, so it only works after WriteHeaders. Calling it once per
                // product repeats the same settings.
                HideCells();
            }

            //1. Write headerKeyFields
            workSheet.Cells[rowIndex, 1].Value = eaid.GetMCKey("Class");
            // The row after the last block receives the encoded attribute codes: the Class code in
            // column 1 and each key's code in its first column. SetSheetBordersAndLocks hides this
            // row.
            SetAttributeCode(technicalKeys, rowIndex,headerKeyFieldDictionary);

            if (variants)
            {
                // Variant codes go into the same row, at the columns recorded in the variant
                // header map.
                SetAttributeCode(variantTechnicalKeys, rowIndex, variantHeaderKeyFieldDictionary);
                //3. Set column split
                SetSeparator(technicalDataStartColumnIndex);
            }

            workSheet.Cells[3, columnCount, products.Count + 3, columnCount].Style.Locked = false;
            SetSheetBordersAndLocks(rowIndex, headerKeyFieldDictionary, variantHeaderKeyFieldDictionary);
            // The generated macros put the market area button in this column and name the cell to
            // its left tLink plus the row number. The selector therefore lines up only when the
            // MarketArea value sits in column 4.
            var marketAreaSelectorColumn = 5;
            //5. Set market area selector
            WriteExcelMacros(excelPackage, marketAreaSelectorColumn, classIDs, selectedDatasets.Contains(Dataset.Family));

            return 1;
        }

        /// <summary>
        /// Writes one variant, or a product standing in for one, on rowIndex starting after
        /// technicalDataStartColumnIndex. It follows the variant header map so that each key uses
        /// exactly the columns of its header. Unset values are skipped by the key's column span,
        /// and records and lists go to WriteObjects. It then moves rowIndex past the deepest array
        /// and inserts blank rows. Colouring follows in order: the optional light blue, the
        /// collected grey cells, and single-value columns below the first row. columnIndex ends on
        /// the last column used.
        /// </summary>
        private void WriteTechnicalData(out int columnIndex, ref int rowIndex,
            BaseElement baseElement, int technicalDataStartColumnIndex, List<String> selectedAttributeKeys,
            uint classID, SortedList<int, string> variantHeaderKeyFieldDictionary,
            ref int rowIndexOffset, ref int highestRowCount, bool isBlue, short numberOfEmptyRows)
        {
            // Columns written as single values on this row. At the end they are greyed in the rows
            // below.
            var nonArrayColumns = new List<int>();

            columnIndex = technicalDataStartColumnIndex;

            workSheet.Cells[rowIndex, columnCount + 1].Value = baseElement.ID;
            workSheet.Cells[rowIndex, columnCount + 2].Value = classID;
            var initialRowIndex = rowIndex;
            var variantGreyCells = new List<ExcelAddress>();

            foreach (var key in selectedAttributeKeys)
            {
                var isDescriptionAttribute = IsDescriptionAttribute(key);

                String technicalKey;
                object technicalData;
                Type type = null;
                if (!isDescriptionAttribute)
                {
                    // Attributes are read one key at a time, and the first entry of the result is
                    // taken as the key. So GetAttributes is expected to return exactly the
                    // requested key.
                    var dictionary = baseElement.GetAttributes(new List<string> {key});
                    technicalKey = dictionary.Keys.ElementAt(0);
                    // Follows rowIndex before each key, so WriteObjects gets the variant's first
                    // row as the row to return to.
                    initialRowIndex = rowIndex;

                    type = dictionary.Values.ElementAt(0).Type;

                    KeyValuePair<String, ProductAttribute> attributeKVP;
                    // A key's span is the distance from its header column to the next key's header
                    // column. For example, header columns 20 and 23 give a span of 3. The last key
                    // spans to Dimension.End.Column - 1, so a last key in column columnCount gets
                    // a span of 1.
                    var index = variantHeaderKeyFieldDictionary.IndexOfValue(technicalKey);
                    var columnSpan = 1;
                    if (variantHeaderKeyFieldDictionary.Count > index)
                    {
                        if (index != variantHeaderKeyFieldDictionary.Count - 1)
                        { 
                            columnSpan = variantHeaderKeyFieldDictionary.Keys[index + 1] -
                                         variantHeaderKeyFieldDictionary.Keys[index];
                        }
                        else
                        {
                            columnSpan = (workSheet.Dimension.End.Column - 1) - variantHeaderKeyFieldDictionary.Keys[index];
                        }
                    }

                    // Only set values are written. For an unset value its columns are skipped and
                    // greyed where the rules say, and the next key continues after the span.
                    if (dictionary.ContainsKey(technicalKey) && dictionary[technicalKey].IsValueSet)
                    {
                        attributeKVP = new KeyValuePair<String, ProductAttribute>(technicalKey, dictionary[technicalKey]);
                    }
                    else
                    {
                        if (variantHeaderKeyFieldDictionary.Count > index)
                        {
                            // Unset single-value and record columns are marked for greying below
                            // this row. Array columns are left open so that rows can be added.
                            if (!type.IsArray)
                            {
                                nonArrayColumns.AddRange(Enumerable.Range(columnIndex + 1, columnSpan));
                            }

                            // With an empty sub-key, IsAttributeGreyedOut judges the attribute as
                            // a whole.
                            if (IsAttributeGreyedOut(technicalKey, baseElement, string.Empty))
                            {
                                workSheet.Cells[rowIndex, columnIndex + 1, rowIndex, columnIndex + columnSpan].Style
                                    .Fill.PatternType = ExcelFillStyle.Solid;
                                workSheet.Cells[rowIndex, columnIndex + 1, rowIndex, columnIndex + columnSpan].Style
                                    .Fill.BackgroundColor.SetColor(lightGrayColor);
                                nonArrayColumns.AddRange(Enumerable.Range(columnIndex + 1, columnSpan));
                            }

                            // columnIndex now stands on the attribute's last column, where
                            // WriteObjects also leaves it after writing a record.
                            columnIndex = columnIndex + columnSpan;
                        }

                        // Unset primitives and strings need nothing more. Records and arrays still
                        // get their grey cells and the QvDpLwPoints rule below.
                        if (type.IsPrimitive || type == typeof(string))
                            continue;

                        // Grey cells are collected here and painted after the optional blue fill,
                        // which would otherwise cover them. The loop takes the span columns that
                        // end at columnIndex.
                        if (IsAttributeGreyedOut(technicalKey, baseElement, string.Empty))
                        {
                            for (var i = columnIndex; i > columnIndex - columnSpan; i--)
                            {
                                variantGreyCells.Add(workSheet.Cells[rowIndex, i]);
                            }
                        }

                        if (technicalKey == "QvDpLwPoints" &&
                            baseElement.Attributes.ContainsKey("AirDeviceDimData") &&
                            baseElement.Attributes["AirDeviceDimData"].IsValueSet)
                        {
                            var airDeviceDimData =
                                baseElement.Attributes["AirDeviceDimData"]
                                    .GetValue<AirDeviceDimData>();
                            if (airDeviceDimData.Fnc == (short) eaid.AirDeviceDimensionDataFunctionType.NFGL ||
                                airDeviceDimData.Fnc == (short) eaid.AirDeviceDimensionDataFunctionType.NFGL_ADP
                                || airDeviceDimData.Fnc ==
                                (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO_TRIANGLE)
                            {
                                // For the three listed function types, the first QvDpLwPoints
                                // column, Adjustment, is greyed even when the points are unset.
                                // col is the first column of the span: for example, columnIndex 30
                                // with a span of 11 gives 20.
                                var col = ((columnIndex + 1) - columnSpan);
                                workSheet.Cells[rowIndex, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
                                workSheet.Cells[rowIndex, col].Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                                nonArrayColumns.Add(col);
                            }
                        }

                        continue;
                    }

                    // For a set value, columnIndex moves onto the attribute's first column before
                    // anything is written.
                    columnIndex += 1;
                    // Some keys are greyed even when they hold a value, such as Weight and
                    // qpdManufacturerProdId when the parent product's IsSizingMode3Or4Or5 is true.
                    if (IsAttributeWithValueGreyedOut(technicalKey, baseElement))
                    {
                        for (var i = columnIndex; i > columnIndex - columnSpan; i--)
                        {
                            variantGreyCells.Add(workSheet.Cells[rowIndex, i]);
                        }
                    }

                    technicalData = BaseElementReadDictionary[attributeKVP.Value.Type](attributeKVP.Value);
                }
                else
                {
                    // Description keys are not attributes. The text comes from the element's
                    // localized descriptions, and because type stays null it is written as a
                    // single value.
                    technicalKey = key;
                    technicalData = GetDescriptionValue(baseElement, key);
                    columnIndex += 1;
                }

                // type is null for descriptions, so they take the single-value path.
                if (type != null && !type.IsPrimitive && type != typeof(string))
                {
                    //array
                    WriteObjects(type, technicalKey, technicalData, baseElement, ref rowIndex, ref columnIndex,
                        ref nonArrayColumns, initialRowIndex, ref rowIndexOffset, ref highestRowCount);
                }
                else
                {
                    var excelRange = workSheet.Cells[rowIndex, columnIndex];
                    excelRange.Value = technicalData;
                    workSheet.Row(rowIndex).Height = Datarowheight;
                    excelRange.Style.WrapText = true;
                    nonArrayColumns.Add(columnIndex);

                    // The same length warnings as on product rows: red text from 61 to 99
                    // characters and a red fill above 100.
                    if (isDescriptionAttribute)
                    {
                        var rangeAddress = new ExcelAddress(excelRange.ToString());
                        var warningCondition =
                            workSheet.ConditionalFormatting.AddExpression(rangeAddress);
                        warningCondition.Formula =
                            $"AND(LEN({excelRange.ToString()})>60,LEN({excelRange.ToString()})<100)";
                        warningCondition.Style.Font.Color.Color = Color.Red;
                        
                        var errorCondition = workSheet.ConditionalFormatting.AddExpression(rangeAddress);
                        errorCondition.Formula = $"LEN({excelRange.ToString()})>100";
                        errorCondition.Style.Fill.BackgroundColor.Color = Color.Red;
                    }
                }
            }

            // rowIndexOffset is the row after the deepest array written so far. When it lies below
            // this variant's row, rowIndex moves to the last array row. For example,
            // initialRowIndex 10 and an offset of 13 give rowIndex 12.
            if (rowIndexOffset > 0 && rowIndexOffset > initialRowIndex)
            {
                rowIndex = rowIndex + (rowIndexOffset - initialRowIndex - 1);
            }

            // Blank rows are inserted under the last row, shifting everything below, so users have
            // room for more entries. With 2 and rowIndex 12, rows 13 and 14 are inserted and
            // rowIndex ends at 14.
            workSheet.InsertRow(rowIndex + 1, numberOfEmptyRows);

            for (var m = rowIndex + 1; m < rowIndex + 1 + numberOfEmptyRows; m++)
            {
                workSheet.Row(m).Height = Datarowheight;
            }

            rowIndex = rowIndex + numberOfEmptyRows;

            // Every second variant gets a light blue block. Cells that are already light grey are
            // remembered first and repainted afterwards, so the blue fill does not hide them.
            if (isBlue)
            {
                var greyCells = new List<ExcelRangeBase>();
                workSheet.Cells[initialRowIndex, technicalDataStartColumnIndex, rowIndex,
                    workSheet.Dimension.End.Column - 2].ForEach(x =>
                {
                    // FFD2D2D2 is lightGrayColor in ARGB form.
                    if (x.Style.Fill.BackgroundColor.Rgb == "FFD2D2D2")
                    {
                        greyCells.Add(x);
                    }
                });
                workSheet.Cells[initialRowIndex, technicalDataStartColumnIndex, rowIndex,
                    workSheet.Dimension.End.Column - 2].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet
                    .Cells[initialRowIndex, technicalDataStartColumnIndex, rowIndex,
                        workSheet.Dimension.End.Column - 2].Style.Fill.BackgroundColor
                    .SetColor(lightBlueColor);
                greyCells.ForEach(x =>
                {
                    x.Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                });


            }

            // Grey cells collected while writing are painted last, on top of the blue fill.
            variantGreyCells.ForEach(x =>
            {
                workSheet.Cells[x.Start.Row, x.Start.Column, x.End.Row, x.End.Column].Style.Fill.PatternType =
                    ExcelFillStyle.Solid;
                workSheet.Cells[x.Start.Row, x.Start.Column, x.End.Row, x.End.Column].Style.Fill.BackgroundColor
                    .SetColor(lightGrayColor);
            });

            // Single-value columns are greyed from the row under the first one down to the last
            // blank row. When there are no extra rows, the range is empty and nothing is painted.
            var tempRowIndex = rowIndex;
            nonArrayColumns.ForEach(x =>
            {
                if (initialRowIndex +1 <= tempRowIndex)
                {
                    workSheet.Cells[initialRowIndex + 1, x, tempRowIndex, x].Style.Fill.PatternType =
                        ExcelFillStyle.Solid;
                    workSheet.Cells[initialRowIndex + 1, x, tempRowIndex, x].Style.Fill.BackgroundColor
                        .SetColor(lightGrayColor);
                }
            });
        }

        /// <summary>
        /// Writes one row per group, with no variant section and no expansion of records, so each
        /// reader result goes into a single cell. Columns come from the first group's keys, and
        /// WriteHeaders runs with forGroups set. Each group row is followed by a dark grey
        /// separator row at outline level 1. The code row, locks and macros follow as for products.
        /// Returns 3 when cancelled before a group is written, otherwise 1.
        /// </summary>
        private int WriteGroupData(ExcelPackage excelPackage, IReadOnlyList<Group> exportGroups,
            List<Dataset> selectedDatasets, List<Dataset> selectedVariantDatasets, IProgress<int> progressReport,
            short numberOfEmptyRows, List<string> selectedDescriptionLanguages = null, List<string> selectedWeblinks = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (selectedDescriptionLanguages == null)
                selectedDescriptionLanguages = new List<string>();
            
            // Keys are chosen once from the first group and used for every group.
            var technicalKeys = exportGroups[0].GetSelectedAttributesKeys(selectedDatasets, selectedDescriptionLanguages, selectedWeblinks);

            var headerDictionaries = WriteHeaders(technicalKeys, null, 1, null, true);
            var headerKeyFieldDictionary = headerDictionaries.Item1;

            var classIDs = new List<int>();
            var rowIndex = 4;
            for (var i = 0; i < exportGroups.Count; i++)
            {
                var initialRowIndex = rowIndex;
                var classID = ecid.GetClassID(exportGroups[i].ClassName);
                var technicalData = exportGroups[i].GetAttributes(technicalKeys);

                progressReport.Report(i);
                // Records each group's row, used for the macro buttons.
                classIDs.Add(rowIndex);

                var nonArrayColumns = new List<Int32>();

                //class
                workSheet.Cells[rowIndex, 1].Value = classNameDictionary[exportGroups[i].ClassName];
                workSheet.Cells[rowIndex, 1].Style.Fill.PatternType = ExcelFillStyle.Solid;
                workSheet.Cells[rowIndex, 1].Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                nonArrayColumns.Add(1);

                var columnIndex = 1;

                if (cancellationToken.IsCancellationRequested)
                {
                    return 3; //Task canceled
                }

                foreach (var key in technicalKeys)
                {
                    columnIndex++;

                    var descriptionAttribute = IsDescriptionAttribute(key);

                    // Only keys the group has, plus description languages, are written. Any other
                    // key leaves a blank cell.
                    if (technicalData.ContainsKey(key) || descriptionAttribute)
                    {
                        var attributeKVP = !descriptionAttribute
                            ? new KeyValuePair<String, ProductAttribute>(key, technicalData[key])
                            : new KeyValuePair<String, ProductAttribute>();

                        var attributeValue = !descriptionAttribute
                            ? BaseElementReadDictionary[attributeKVP.Value.Type](attributeKVP.Value)
                            : GetDescriptionValue(exportGroups[i], key);

                        // A description column named after a language takes that language's
                        // description. GetDescriptionValue has already returned it, or the closest
                        // match by containment.
                        if (descriptionAttribute)
                        {
                            var localizedDescription =
                                exportGroups[i].LocalizedDescriptions.FirstOrDefault(
                                    x => x.Language == key);

                            if (localizedDescription != null)
                                attributeValue = localizedDescription.Description;
                        }

                        var excelRange = workSheet.Cells[rowIndex, columnIndex];
                        excelRange.Value = attributeValue;
                        workSheet.Row(rowIndex).Height = Datarowheight;
                        excelRange.Style.WrapText = true;
                        nonArrayColumns.Add(columnIndex);

                        if (lockedAttributes.Contains(key))
                        {
                            excelRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            excelRange.Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                        }
                    }
                }

                // The hidden ID and class ID columns are filled on the group's row.
                rowIndex = initialRowIndex;
                workSheet.Cells[rowIndex, columnCount + 1].Value = exportGroups[i].ID;
                workSheet.Cells[rowIndex, columnCount + 2].Value = classID;

                // The separator row follows the group row directly and is the only row that gets
                // outline level 1.
                rowIndex += 1;
                //Separator line after every row
                for (var k = 1; k < workSheet.Dimension.End.Column - 1; k++)
                {
                    workSheet.Cells[rowIndex, k].Style.Fill.PatternType = ExcelFillStyle.Solid;
                    workSheet.Cells[rowIndex, k].Style.Fill.BackgroundColor.SetColor(darkGrayColor);
                }

                for (var k = initialRowIndex + 1; k <= rowIndex; k++)
                {
                    workSheet.Row(k).OutlineLevel = 1;
                }

                rowIndex += 1;
                HideCells();
            }

            //1. Write headerKeyFields
            workSheet.Cells[(rowIndex), 1].Value = eaid.GetMCKey("Class");
            // Attribute codes go into the row after the last separator, at the columns found
            // through the group header map.
            SetAttributeCode(technicalKeys, rowIndex,headerKeyFieldDictionary);

            workSheet.Cells[3, columnCount, exportGroups.Count + 3, columnCount].Style.Locked = false;
            // An empty map stands for the missing variant columns, so only the group headers get
            // their medium left borders.
            SetSheetBordersAndLocks(rowIndex, headerKeyFieldDictionary, new SortedList<int, string>());

            //4. Set market area selector
            var marketAreaSelectorColumn = 5;
            WriteExcelMacros(excelPackage, marketAreaSelectorColumn, classIDs, selectedDatasets.Contains(Dataset.Family));

            return 1;
        }
        
        /// <summary>
        /// Hides the two columns after columnCount, which hold each row's element ID and class ID.
        /// Column.Hidden hides the columns, and Style.Hidden also sets the cells' hidden protection
        /// flag. Any exception is written to the console and ignored, so a failure here does not
        /// stop the export.
        /// </summary>
        private void HideCells()
        {
            try
            {
                var descriptionColumn = columnCount + 1;
                workSheet.Column(descriptionColumn).Style.Hidden = true;
                workSheet.Column(descriptionColumn).Hidden = true;

                var idColumn = columnCount + 2;
                workSheet.Column(idColumn).Style.Hidden = true;
                workSheet.Column(idColumn).Hidden = true;
            }
            catch (Exception x)
            {
                Console.Write(x.Message);
            }
        }

        /// <summary>
        /// Decides whether an attribute, or the sub-column named by subKey, is shown greyed for
        /// this element; an empty subKey asks about the attribute as a whole. The rules look at the
        /// class, the connection point IDs, the AirDeviceDimData function type, the Shape list, the
        /// fan device type or the sizing mode, depending on the key. Keys without a case return
        /// false.
        /// </summary>
        private bool IsAttributeGreyedOut(string technicalKey, BaseElement baseElement, string subKey)
        {
            var greyed = false;
            switch (technicalKey)
            {
                case "AirDeviceDimData":
                    // Climate beams are greyed when none of their connection point IDs starts with
                    // the digit 2.
                    if (baseElement.ClassID == cid.CCLIMATEBEAMS)
                        greyed = !baseElement.GetConnectionPortSizeList().Any(x =>
                            x.connectionpointID.ToString().StartsWith("2"));
                    break;
                case "DpCurve":
                case "aDpCurves":
                    if (baseElement.ClassID == cid.CCLIMATEBEAMS)
                        greyed = !baseElement.GetConnectionPortSizeList().Any(x =>
                            x.connectionpointID.ToString().StartsWith("2"));

                    // The function type is checked only when the climate beam rule has not greyed
                    // the attribute already. A missing or unset AirDeviceDimData skips this step.
                    if (!greyed && baseElement.Attributes.ContainsKey("AirDeviceDimData") &&
                        baseElement.Attributes["AirDeviceDimData"].IsValueSet)
                    {
                        var fnc = baseElement.Attributes["AirDeviceDimData"]
                            .GetValue<AirDeviceDimData>().Fnc;
                        // disableUnused is true for the four ADP types. Qv_ls is greyed for those
                        // types and Qv_ms for all others, the reverse of where
                        // GetAttributeDictionary places the flow, so only the filled column stays
                        // open.
                        var disableUnused = false;
                        switch (fnc)
                        {
                            case (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO_ADP:
                            case (short) eaid.AirDeviceDimensionDataFunctionType.TRIANG_ADP:
                            case (short) eaid.AirDeviceDimensionDataFunctionType.NFGL_ADP:
                            case (short) eaid.AirDeviceDimensionDataFunctionType.FR_ADP:
                                disableUnused = true;
                                break;
                        }

                        if (subKey.Equals("Qv_ls"))
                        {
                            greyed = disableUnused;
                        }
                        else if (subKey.Equals("Qv_ms"))
                        {
                            greyed = !disableUnused;
                        }
                        else
                        {
                            // For other sub-columns and for the attribute as a whole, aDpCurves is
                            // greyed for the NFGL and UNELCO types, and DpCurve for the FR and
                            // TRIANG types.
                            if (technicalKey == "aDpCurves")
                            {
                                greyed = fnc == (short) eaid.AirDeviceDimensionDataFunctionType.NFGL
                                         || fnc == (short) eaid.AirDeviceDimensionDataFunctionType.NFGL_ADP
                                         || fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO_TRIANGLE
                                         || fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO
                                         || fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO_ADP;
                            }
                            else
                            {
                                greyed = fnc == (short) eaid.AirDeviceDimensionDataFunctionType.FR ||
                                         fnc == (short) eaid.AirDeviceDimensionDataFunctionType.FR_ADP ||
                                         fnc == (short) eaid.AirDeviceDimensionDataFunctionType.TRIANG ||
                                         fnc == (short) eaid.AirDeviceDimensionDataFunctionType.TRIANG_ADP;
                            }
                        }
                    }
                    // If the curves are still open, a Shape list whose first entry is 505 or 506
                    // greys them. An empty list greys nothing.
                    if (!greyed && baseElement.Attributes.ContainsKey("Shape") &&
                        baseElement.Attributes["Shape"].IsValueSet)
                    {
                        var shapes = baseElement.Attributes["Shape"].GetValue<List<Int16>>();
                        if (shapes.Count > 0)
                            greyed = shapes[0] == 505 || shapes[0] == 506;
                    }

                    break;
                case "dLw":
                    if (baseElement.ClassID == cid.CCLIMATEBEAMS)
                        greyed = !baseElement.GetConnectionPortSizeList().Any(x =>
                            x.connectionpointID.ToString().StartsWith("2"));

                    if (!greyed && baseElement.Attributes.ContainsKey("AirDeviceDimData") &&
                        baseElement.Attributes["AirDeviceDimData"].IsValueSet)
                    {
                        var fnc = baseElement.Attributes["AirDeviceDimData"]
                            .GetValue<AirDeviceDimData>().Fnc;

                        greyed = fnc == (short) eaid.AirDeviceDimensionDataFunctionType.FR ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.FR_ADP ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.TRIANG ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.TRIANG_ADP;
                    }

                    break;
                case "adLw":
                    if (baseElement.ClassID == cid.CCLIMATEBEAMS)
                        greyed = !baseElement.GetConnectionPortSizeList().Any(x =>
                            x.connectionpointID.ToString().StartsWith("2"));

                    if (!greyed && baseElement.Attributes.ContainsKey("AirDeviceDimData") &&
                        baseElement.Attributes["AirDeviceDimData"].IsValueSet)
                    {
                        var fnc = baseElement.Attributes["AirDeviceDimData"]
                            .GetValue<AirDeviceDimData>().Fnc;
                        greyed = fnc == (short) eaid.AirDeviceDimensionDataFunctionType.NFGL ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.NFGL_ADP ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO_TRIANGLE ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO_ADP;
                    }

                    break;
                case "QvDpLwPoints":
                    if (baseElement.ClassID == cid.CCLIMATEBEAMS)
                        greyed = !baseElement.GetConnectionPortSizeList().Any(x =>
                            x.connectionpointID.ToString().StartsWith("2"));

                    // Only the Adjustment sub-column of QvDpLwPoints depends on the function type.
                    // The other sub-columns follow the climate beam rule alone.
                    if (subKey == "Adjustment" && !greyed && baseElement.Attributes.ContainsKey("AirDeviceDimData") &&
                        baseElement.Attributes["AirDeviceDimData"].IsValueSet)
                    {
                        var fnc = baseElement.Attributes["AirDeviceDimData"]
                            .GetValue<AirDeviceDimData>().Fnc;
                        greyed = fnc == (short) eaid.AirDeviceDimensionDataFunctionType.NFGL ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.NFGL_ADP ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO_TRIANGLE ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO_ADP;
                    }

                    break;
                case "QvDpLwPointsExtract":
                case "QvDpPointsExtract":
                    // A fan variant whose device type is still Undefined gets it set from its
                    // parent product here, which changes the variant itself. Each of these columns
                    // is greyed unless IsExtract, IsSupply, IsOutdoor or IsExhaust holds,
                    // respectively.
                    if (baseElement is FanVariant)
                    {
                        var baseElementCasted = baseElement as FanVariant;
                        if (baseElementCasted.DeviceType == FanProduct.DeviceType.Undefined)
                        {
                            baseElementCasted.DeviceType = FanProduct.DefineDeviceType((Product)baseElementCasted.Parent);
                        }

                        greyed = !baseElementCasted.IsExtract();
                    }
                    break;
                case "QvDpLwPointsSupply":
                case "QvDpPointsSupply":
                    if (baseElement is FanVariant)
                    {
                        var baseElementCasted = baseElement as FanVariant;
                        if (baseElementCasted.DeviceType == FanProduct.DeviceType.Undefined)
                        {
                            baseElementCasted.DeviceType = FanProduct.DefineDeviceType((Product)baseElementCasted.Parent);
                        }

                        greyed = !baseElementCasted.IsSupply();
                    }

                    break;
                case "QvDpLwPointsOutdoor":
                    if (baseElement is FanVariant)
                    {
                        var baseElementCasted = baseElement as FanVariant;
                        if (baseElementCasted.DeviceType == FanProduct.DeviceType.Undefined)
                        {
                            baseElementCasted.DeviceType = FanProduct.DefineDeviceType((Product)baseElementCasted.Parent);
                        }

                        greyed = !baseElementCasted.IsOutdoor();
                    }

                    break;
                case "QvDpLwPointsExhaust":
                    if (baseElement is FanVariant)
                    {
                        var baseElementCasted = baseElement as FanVariant;
                        if (baseElementCasted.DeviceType == FanProduct.DeviceType.Undefined)
                        {
                            baseElementCasted.DeviceType = FanProduct.DefineDeviceType((Product)baseElementCasted.Parent);
                        }

                        greyed = !baseElementCasted.IsExhaust();
                    }

                    break;
                case "HnDeviceDimData":
                case "HnDpCurve":
                case "qpdHnDpExponent":
                    // Hn attributes are greyed when none of the connection point IDs 331, 301, 321
                    // and 381 is present. They are not greyed when the parent product's
                    // IsIntegratedValveProduct is true.
                    var connectionPortSizes = baseElement.GetConnectionPortSizeList();
                    greyed = !connectionPortSizes.Exists(x => x.connectionpointID == 331)
                             && !connectionPortSizes.Exists(x => x.connectionpointID == 301)
                             && !connectionPortSizes.Exists(x => x.connectionpointID == 321) &&
                             !connectionPortSizes.Exists(x => x.connectionpointID == 381);
                    var product = baseElement.Parent as Product;
                    if (product != null && product.IsIntegratedValveProduct())
                    {
                        greyed = false;
                    }

                    break;
                case "CnDpCurve":
                case "CnDeviceDimData":
                case "qpdCnDpExponent":
                    // Cn attributes stay open only when connection point 341 is present.
                    greyed = !baseElement.GetConnectionPortSizeList().Exists(x => x.connectionpointID == 341);
                    break;
                // Rectangles and Diameters are judged only for Product elements. Other element
                // kinds are not greyed by these cases.
                case "Rectangles":
                    var productCasted = baseElement as Product;
                    if (productCasted != null)
                        greyed = productCasted.IsSizingMode4();
                    break;
                case "Diameters":
                    productCasted = baseElement as Product;
                    if (productCasted != null)
                        greyed = productCasted.IsSizingMode5();
                    break;
                // Weight and qpdManufacturerProdId follow the parent product: they are greyed when
                // IsSizingMode3Or4Or5 holds and stay open when there is no parent product.
                case "Weight":
                case "qpdManufacturerProdId":
                    var parentProduct = baseElement.Parent as Product;
                    if (parentProduct != null)
                    {
                        greyed = parentProduct.IsSizingMode3Or4Or5();
                    }

                    break;
            }

            return greyed;
        }

        /// <summary>
        /// Rules for attributes that are greyed even when a value is set. WriteTechnicalData
        /// applies them before writing. Keys other than the three below return false.
        /// </summary>
        private bool IsAttributeWithValueGreyedOut(string technicalKey, BaseElement baseElement)
        {
            var greyed = false;
            switch (technicalKey)
            {
                case "qpdAirDpExponent":
                    // For the five listed classes with a set qpdAirDpExponent, the exponent is
                    // greyed for the UNELCO and TRIANG function types. This case reads
                    // AirDeviceDimData through the indexer, so such elements are expected to carry
                    // it.
                    if ((baseElement.ClassID == cid.CSLOT_DIFFUSERS ||
                        baseElement.ClassID == cid.CDIFFUSERS ||
                        baseElement.ClassID == cid.COUTLETS ||
                        baseElement.ClassID == cid.CGRILLES ||
                        baseElement.ClassID == cid.CCLIMATEBEAMS) &&
                        baseElement.Attributes.ContainsKey("qpdAirDpExponent") &&
                        baseElement.Attributes["qpdAirDpExponent"].IsValueSet)
                    {
                        var fnc = baseElement.Attributes["AirDeviceDimData"]
                            .GetValue<AirDeviceDimData>().Fnc;
                        greyed = fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.UNELCO_ADP ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.TRIANG ||
                                 fnc == (short) eaid.AirDeviceDimensionDataFunctionType.TRIANG_ADP;
                    }
                    break;
                case "Weight":
                case "qpdManufacturerProdId":
                    {
                        if (baseElement.Parent is Product parentProduct)
                        {
                            greyed = parentProduct.IsSizingMode3Or4Or5();
                        }

                        break;
                    }
            }

            return greyed;
        }

        /// <summary>
        /// A key is a description column if it equals a known language or contains "English (". So
        /// a key such as "English (UK)" counts even when that exact language is not loaded.
        /// </summary>
        private bool IsDescriptionAttribute(String attributeName)
        {
            var isDescription = descriptionLanguages.Any(attributeName.Equals);
            if (!isDescription)
            {
                isDescription = attributeName.Contains("English (");
            }

            return isDescription;
        }

        /// <summary>
        /// "Global" and every market area country count as weblink columns.
        /// </summary>
        private bool IsWeblinkAttribute(String attributeName)
        {
            return (attributeName == "Global" || marketAreaWebLinks.Any(x => x.Country == attributeName));
        }

        private bool IsLocalProductCodeAttribute(String attributeName)
        {
            return (marketAreaWebLinks.Any(x => x.MarketAreaCodeString == attributeName));
        }

        /// <summary>
        /// Finds the element's description for a column: an exact language match first, then the
        /// first language whose name is contained in the column name. For example, "English (UK)"
        /// falls back to a language "English" when no exact entry exists. Returns an empty string
        /// when nothing matches.
        /// </summary>
        private String GetDescriptionValue(BaseElement baseElement, String descriptionName)
        {
            var localizedDescription =
                baseElement.LocalizedDescriptions.FirstOrDefault(
                    x => descriptionName == x.Language) ??
                baseElement.LocalizedDescriptions.FirstOrDefault(
                    x => descriptionName.Contains(x.Language));

            if (localizedDescription == null)
                return string.Empty;
            return localizedDescription.Description;
        }

        /// <summary>
        /// Returns the matching country name, not the link. The caller uses it to find the entry
        /// and then reads WebLink; an element without that country gives an empty string.
        /// </summary>
        private String GetWeblinkValue(BaseElement baseElement, String weblinkName)
        {
            var marketAreaWeblink =
                baseElement.MarketAreaWebLinks.FirstOrDefault(
                    x => x.Country == weblinkName);

            if (marketAreaWeblink == null)
                return string.Empty;
            return marketAreaWeblink.Country;
        }

        /// <summary>
        /// Returns the code string itself when the element has an entry for it, otherwise an empty
        /// string. WriteProductData then reads that entry's Code.
        /// </summary>
        private String GetLocalizedProductCodeValue(BaseElement baseElement, String marketAreaCode)
        {
            var localizedProductCode =
                baseElement.MarketAreaWebLinks.FirstOrDefault(
                    x => x.MarketAreaCodeString == marketAreaCode);

            if (localizedProductCode == null)
                return string.Empty;
            return localizedProductCode.MarketAreaCodeString;
        }

        /// <summary>
        /// Writes a non-scalar value from (rowIndex, columnIndex) in one of three shapes. A generic
        /// list becomes one element per row in a single column. An array of records becomes one
        /// record per row across the record's sub-columns. A single record fills its sub-columns on
        /// one row. On return rowIndex is back on its starting row and columnIndex is on the last
        /// column used, so the caller's next increment reaches the next key. The list and array
        /// shapes raise rowIndexOffset and highestRowCount to the row after their last row.
        /// </summary>
        private void WriteObjects(Type t, String technicalKey, object attributeValue, BaseElement baseElement,
            ref Int32 rowIndex, ref Int32 columnIndex,
            ref List<Int32> nonArrayColumns, Int32 initialRowIndex, ref Int32 rowIndexOffset,
            ref Int32 highestRowCount)
        {
            if (MCDatabaseExcelTransferManager.Utils.TransferCommonUtils.IsGenericList(attributeValue))
            {
                // Items are written as they are, one per row. For example, three items from row 4
                // fill rows 4 to 6 and record 7.
                foreach (var item in (IList)attributeValue)
                {
                    workSheet.Cells[rowIndex, columnIndex].Value = item;
                    workSheet.Row(rowIndex).Height = Datarowheight;
                    workSheet.Cells[rowIndex, columnIndex].Style.WrapText = true;
                    rowIndex += 1;
                }

                if (rowIndex > rowIndexOffset)
                {
                    rowIndexOffset = rowIndex;
                }

                if (rowIndex > highestRowCount)
                    highestRowCount = rowIndex;
                rowIndex = initialRowIndex;
            }
            else if (t.IsArray)
            {
                // Every record after the first starts again at this column.
                var columnIndexOffset = columnIndex;
                var arrayEnumerator = ((IEnumerable)attributeValue).GetEnumerator();
                // The enumerator is advanced once before the loop so that Current is the first
                // element. An empty array writes nothing, but a record array still passes over the
                // columns its header gave a blank record, so the next key stays under its header.
                if (!arrayEnumerator.MoveNext())
                {
                    if (t == typeof(object[]))
                    {
                        var recordType = Assembly.GetAssembly(typeof(QpdElectConnDimData)).GetType($"RenroTo.Models.OverridedMagiQpd.C{technicalKey}", true, true);
                        columnIndex += GetAttributeDictionary(technicalKey, Activator.CreateInstance(recordType), baseElement).Keys.Count(x => !IgnoredSubAttributes.Contains(x)) - 1;
                    }
                    return;
                }

                // HnDeviceDimData is read once. With the ELS function type on a balance valve,
                // aDpCurves skips its first record and drops the a sub-column, the same columns
                // WriteHeaders builds for that case.
                HnDeviceDimData HnDeviceDimData = null;
                if (baseElement.Attributes.ContainsKey("HnDeviceDimData"))
                {
                    HnDeviceDimData = baseElement.Attributes["HnDeviceDimData"].GetValue<HnDeviceDimData>();
                    var hnDeviceDimFnc = (int?) HnDeviceDimData?.Func;
                    if (hnDeviceDimFnc == (int)eaid.HnDeviceDimensionDataFunctionType.ELS
                        && technicalKey == "aDpCurves"
                        && baseElement.ClassID == cid.CBALANCE_VALVE)
                    {
                        arrayEnumerator.MoveNext();
                    }
                }
                var rowCounter = 0;
                while (true)
                {
                    rowCounter++;
                    // Record values come through GetAttributeDictionary, so their order and the
                    // renamed Qv columns match the header sub-columns built from the blank record.
                    var technicalDataDictionary = GetAttributeDictionary(technicalKey,
                        arrayEnumerator.Current, baseElement);
                    // Ignored sub-attributes are removed here as they are in the variant headers.
                    // Otherwise each ignored name still present would push later values one column
                    // to the right.
                    IgnoredSubAttributes.ForEach(x =>
                    {
                        if (technicalDataDictionary.ContainsKey(x))
                        {
                             technicalDataDictionary.Remove(x);
                        }
                    });

                    var hnDeviceDimFnc = (int?) HnDeviceDimData?.Func;
                    if (hnDeviceDimFnc == (int)eaid.HnDeviceDimensionDataFunctionType.ELS
                        && technicalKey == "aDpCurves"
                        && baseElement.ClassID == cid.CBALANCE_VALVE)
                    {
                        if (technicalDataDictionary.ContainsKey("a"))
                        {
                            technicalDataDictionary.Remove("a");
                        }
                    }

                    foreach (var keyValuePair in technicalDataDictionary)
                    {
                        var excelRange = workSheet.Cells[rowIndex, columnIndex];
                        // Each sub-column is judged by its own name, which lets Qv_ls and Qv_ms be
                        // greyed separately.
                        if (!IsAttributeGreyedOut(technicalKey, baseElement, keyValuePair.Key))
                        {
                            object excelValue = keyValuePair.Value;
                            // The Adjustment value is computed rather than read. The flow comes
                            // from Qv_Air, else Qv, else 0. CalculationUtils computes the
                            // adjustment from that flow, Dp and whether the function type is one
                            // of the five listed.
                            if (keyValuePair.Key == "Adjustment" && baseElement.Attributes.ContainsKey("AirDeviceDimData"))
                            {
                                var fnc = baseElement.Attributes["AirDeviceDimData"].GetValue<AirDeviceDimData>().Fnc;
                                var calculateDp = fnc == (int)eaid.AirDeviceDimensionDataFunctionType.NFGL ||
                                                  fnc == (int)eaid.AirDeviceDimensionDataFunctionType.NFGL_ADP ||
                                                  fnc == (int)eaid.AirDeviceDimensionDataFunctionType.NFGL_TD ||
                                                  fnc == (int)eaid.AirDeviceDimensionDataFunctionType.FR ||
                                                  fnc == (int)eaid.AirDeviceDimensionDataFunctionType.FR_ADP;
                                var qv = technicalDataDictionary.ContainsKey("Qv_Air") ? (float)technicalDataDictionary["Qv_Air"] : technicalDataDictionary.ContainsKey("Qv") ? (float)technicalDataDictionary["Qv"] : 0f;
                                excelValue = CalculationUtils.GetAdjustmentsForQvDpLwPoints(baseElement, qv, (float)technicalDataDictionary["Dp"], calculateDp);
                            }

                            // Text format "@" with a string value keeps Excel from reinterpreting
                            // the number. The string comes from ToString in the current culture.
                            excelRange.Style.Numberformat.Format = "@";
                            excelRange.Value = excelValue.ToString();

                            // Kv, added only for valve classes, is computed from the record's Qv
                            // and Dp. If either is missing or equals -999, the cell keeps the
                            // empty text, and a NaN or infinite result also writes an empty cell.
                            if (keyValuePair.Key == "Kv")
                            {
                                technicalDataDictionary.TryGetValue("Qv", out object qvObj);
                                if (qvObj != null)
                                {
                                    float qv = (float) qvObj;
                                    technicalDataDictionary.TryGetValue("Dp", out object dpObj);
                                    if (dpObj != null)
                                    {
                                        float dp = (float) dpObj;
                                        if (dp != -999f && qv != -999f)
                                        {
                                            Calculation.CalculateKv_ByQvAndDp(out double kv, qv, dp);
                                            // Written with up to four decimals and a dot, whatever
                                            // the culture: a decimal comma is replaced, so
                                            // 1.234567 becomes "1.2346".
                                            if (kv.IsNaNOrInfinity())
                                                excelRange.Value = string.Empty;
                                            else
                                                excelRange.Value = $"{kv:0.####}".Replace(",", ".");
                                        }
                                    }
                                }
                            }

                            workSheet.Row(rowIndex).Height = Datarowheight;
                            excelRange.Style.WrapText = true;
                        }
                        else
                        {
                            // A greyed sub-column gets a grey fill and a thin border. It is also
                            // listed, so the caller greys that column further down.
                            excelRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
                            excelRange.Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                            excelRange.Style.Border.BorderAround(ExcelBorderStyle.Thin);
                            nonArrayColumns.Add(columnIndex);
                        }
                        columnIndex = columnIndex + 1;
                    }

                    // After a record, the column steps back one so that it rests on the record's
                    // last column, and the row moves down for the next record.
                    columnIndex = columnIndex - 1;
                    rowIndex = rowIndex + 1;
                    // MoveNext runs after writing, so the loop writes the element fetched before
                    // it and stops after the last one.
                    if (!arrayEnumerator.MoveNext())
                        break;
                    columnIndex = columnIndexOffset;
                }


                // QvDpLwPoints is padded with blank rows up to a minimum that depends on
                // aDpCurves. rowCounter is the number of records written.
                if (technicalKey == "QvDpLwPoints")
                {
                    SetMinimumRowsForQvDpLwPoints(baseElement, rowCounter, initialRowIndex, ref rowIndex);
                }

                // As in the list branch, the row after the last one written is stored.
                if (rowIndex > highestRowCount)
                    highestRowCount = rowIndex;

                if (rowIndex > rowIndexOffset)
                {
                    rowIndexOffset = rowIndex;
                }

                rowIndex = initialRowIndex;
            }
            else
            {
                // A single record fills one row. Ignored sub-attributes are removed as in the
                // headers.
                var technicalDataDictionary = GetAttributeDictionary(technicalKey, attributeValue, baseElement);
                IgnoredSubAttributes.ForEach(x =>
                {
                    if (technicalDataDictionary.ContainsKey(x))
                    {
                        technicalDataDictionary.Remove(x);
                    }
                });
                // qvmin and qvmax are left out of QvDpLimits, as they are in the variant headers.
                if (technicalKey.Equals("QvDpLimits"))
                {
                    if (technicalDataDictionary.ContainsKey("qvmin"))
                    {
                        technicalDataDictionary.Remove("qvmin");
                    }

                    if (technicalDataDictionary.ContainsKey("qvmax"))
                    {
                        technicalDataDictionary.Remove("qvmax");
                    }
                }
                // The column moves on after every entry except the last one, so the index ends on
                // the attribute's last column.
                var lastKey = technicalDataDictionary.Keys.Last();
                foreach (var keyValuePair in technicalDataDictionary)
                {
                    // Every column of a single record joins nonArrayColumns, greyed or not,
                    // because a single record never grows downward.
                    if (!IsAttributeGreyedOut(technicalKey, baseElement, keyValuePair.Key))
                    {
                        workSheet.Cells[rowIndex, columnIndex].Value = keyValuePair.Value.ToString();
                        if (keyValuePair.Key == "Kv")
                        {
                            technicalDataDictionary.TryGetValue("Qv", out object qvObj);
                            if (qvObj != null)
                            {
                                float qv = (float)qvObj;
                                technicalDataDictionary.TryGetValue("Dp", out object dpObj);
                                if (dpObj != null)
                                {
                                    float dp = (float)dpObj;
                                    if (dp != -999f && qv != -999f)
                                    {
                                        Calculation.CalculateKv_ByQvAndDp(out double kv, qv, dp);
                                        if (kv.IsNaNOrInfinity())
                                            workSheet.Cells[rowIndex, columnIndex].Value = string.Empty;
                                        else
                                            workSheet.Cells[rowIndex, columnIndex].Value = $"{kv:0.####}".Replace(",", ".");
                                    }
                                }
                            }
                        }
                        workSheet.Row(rowIndex).Height = Datarowheight;
                        workSheet.Cells[rowIndex, columnIndex].Style.WrapText = true;



                    }
                    else
                    {
                        workSheet.Cells[rowIndex, columnIndex].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        workSheet.Cells[rowIndex, columnIndex].Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                    }

                    nonArrayColumns.Add(columnIndex);
                    if (keyValuePair.Key != lastKey)
                        columnIndex = columnIndex + 1;
                }
            }
        }

        /// <summary>
        /// Builds the two header rows and returns two maps from first column to key: one for
        /// product or group keys and one for variant keys. The row writers and SetAttributeCode
        /// place cells through these maps. Column widths, merges and sub-column lists are set here,
        /// and columnCount is fixed at the end. A title row is then inserted on top, shifting the
        /// headers to rows 2 and 3. Changing which sub-columns appear here needs the same change in
        /// the row writers.
        /// </summary>
        private Tuple<SortedList<Int32, String>, SortedList<Int32, String>> WriteHeaders(List<String> attributeKeys,
            List<String> variantAttributeKeys, Int32 startIndex, Variant firstVariant, Boolean forGroups = false)
        {
            var variants = (variantAttributeKeys != null);
            var headerKeyFieldDictionary = new SortedList<Int32, String>();
            var variantHeaderKeyFieldDictionary = new SortedList<Int32, String>();
            Int32 keyIndex = startIndex;
            // Column 1 holds the class title, and keyIndex moves to column 2 for the first key.
            workSheet.Cells[1, 1].Value = GetAttributeDescription(forGroups ? "ClassForGroup" : "Class", false);
            workSheet.Column(1).Width = 26;
            keyIndex += 1;

            workSheet.Row(1).Style.WrapText = true;
            // Row 1 gets a fixed height of 50 so the wrapped titles fit.
            workSheet.Row(1).Height = 50;
            var productFactory = new ProductFactory();
            // A template of the first element's class supplies the attribute types, so record
            // attributes can be told apart from scalars without reading real values.
            BaseElement baseElementProduct = productFactory.GetProductTemplate(products[0].ClassID);
            var productDictionary =
                baseElementProduct.GetAttributes(attributeKeys);
            // Record classes are looked up by name in the assembly that holds QpdElectConnDimData:
            // key X maps to type CX in the namespace given. The two true arguments make the lookup
            // throw when the type is missing and ignore case.
            var assemblyProduct = Assembly.GetAssembly(typeof(QpdElectConnDimData));
            foreach (var technicalKey in attributeKeys)
            {
                var keyValueCell = workSheet.Cells[1, keyIndex];
                var metadataCell = workSheet.Cells[2, keyIndex];
                var attributeName = technicalKey;

                var isDescriptionAttribute = IsDescriptionAttribute(technicalKey);
                var isWeblinkAttribute = IsWeblinkAttribute(technicalKey);
                var isLocalProductCodeAttribute = IsLocalProductCodeAttribute(technicalKey);

                // Written before the branch. Record attributes rewrite the same title over every
                // sub-column, so SetHeaderStyle can merge adjacent equal titles later.
                keyValueCell.Value = GetAttributeDescription(technicalKey, forGroups);
                // MarketArea's title covers its value column and the warning column next to it.
                if (technicalKey == "MarketArea")
                {
                    workSheet.Cells[1, keyIndex, 1, keyIndex + 1].Merge = true;
                }

                // Only object and object[] types expand into sub-columns. A key missing from the
                // template is treated as a single column.
                if (productDictionary.ContainsKey(attributeName))
                {
                    if (productDictionary[attributeName].Type == typeof(object) ||
                        productDictionary[attributeName].Type == typeof(object[]))
                    {
                        var type = assemblyProduct.GetType($"RenroTo.Models.OverridedMagiQpd.C{attributeName}", true, true);
                        var productObject = Activator.CreateInstance(type);
                        // A blank record gives the sub-column names. The template element decides
                        // the Qv and Kv columns inside GetAttributeDictionary.
                        var subHeaders = GetAttributeDictionary(attributeName, productObject, baseElementProduct);

                        // The map stores only the attribute's first column, and a key already
                        // present is not added again.
                        if (!headerKeyFieldDictionary.ContainsValue(attributeName))
                            headerKeyFieldDictionary.Add(keyIndex, attributeName);
                        foreach (var subHeader in subHeaders.Keys)
                        {
                            workSheet.Cells[2, keyIndex].Value =
                                headerDictionary.ContainsKey(subHeader) ? headerDictionary[subHeader] : subHeader;
                            workSheet.Column(keyIndex).AutoFit();
                            workSheet.Cells[1, keyIndex].Value = GetAttributeDescription(technicalKey, forGroups);
                            // keyIndex ends one past the last sub-column, and the continue below
                            // skips the shared increment.
                            keyIndex += 1;
                        }

                        metadataCell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        continue;
                    }
                }

                //non-array fields
                if (isDescriptionAttribute | isWeblinkAttribute)
                    metadataCell.Value = attributeName;
                else if (isLocalProductCodeAttribute)
                    metadataCell.Value =
                    marketAreaWebLinks.FirstOrDefault(
                        x => x.MarketAreaCodeString.Equals(attributeName))?.Country;
                else if (attributeName == "Diameters")
                    metadataCell.Value = headerDictionary["Diameter"];


                // Single-value keys take one column, or two for MarketArea, in which case
                // SetCustomHeaderWidths advances keyIndex itself.
                headerKeyFieldDictionary.Add(keyIndex, attributeName);

                SetCustomHeaderWidths(attributeName, ref keyIndex, isDescriptionAttribute, isWeblinkAttribute, isLocalProductCodeAttribute);
                keyIndex += 1;
                metadataCell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            }

            // The first column after the product keys. With variants, this becomes the gap column.
            var lastHeaderKeyFieldIndex = keyIndex;
            //fields for technical data
            if (variants)
            {
                // One column is skipped as the gap between product data and technical data.
                // SetSeparator greys it later.
                keyIndex += 1;
                // Variant headers come from a variant template built on the product template,
                // which supplies the variant attribute types.
                baseElementProduct = new VariantFactory().GetVariantTemplate(ecid.GetClassID(products[0].ClassName),
                    (Product)baseElementProduct);
                var variantProductDictionary = baseElementProduct.GetAttributes(variantAttributeKeys);

                ProductAttribute hnDeviceDimDataAttribute = null;
                // HnDeviceDimData is read to decide on the ELS column handling, which has to match
                // WriteObjects.
                firstVariant?.TryGetAttribute((short)CommonAttributesIDs.HnDeviceDimData, out hnDeviceDimDataAttribute);
                var hnDeviceDimData = hnDeviceDimDataAttribute?.GetValue<HnDeviceDimData>();
                // The ELS handling in the headers needs both an ELS HnDeviceDimData on the first
                // variant and a balance valve class. WriteObjects checks the same two facts for
                // each element it writes.
                var firstVariantIsELSVariant =
                    firstVariant != null && firstVariant.ClassID == cid.CBALANCE_VALVE;
                foreach (var technicalKey in variantAttributeKeys)
                {
                    var keyValueCell = workSheet.Cells[1, keyIndex];
                    var metadataCell = workSheet.Cells[2, keyIndex];
                    var attributeName = technicalKey;

                    keyValueCell.Value = GetAttributeDescription(technicalKey);
                    var isDescription = false;
                    if (variantProductDictionary.ContainsKey(attributeName) &&
                        (variantProductDictionary[attributeName].Type == typeof(object) ||
                         variantProductDictionary[attributeName].Type == typeof(object[])))
                    {
                        var type = assemblyProduct.GetType($"RenroTo.Models.OverridedMagiQpd.C{attributeName}", true, true);
                        var productObject = Activator.CreateInstance(type);
                        var subHeaders = GetAttributeDictionary(attributeName, productObject, baseElementProduct);

                        // As in WriteObjects, ignored sub-attributes and the QvDpLimits bounds are
                        // removed, so the variant headers match what gets written.
                        IgnoredSubAttributes.ForEach(x =>
                        {
                            if (subHeaders.ContainsKey(x))
                            {
                                subHeaders.Remove(x);
                            }
                        });

                        if (technicalKey.Equals("QvDpLimits"))
                        {
                            if (subHeaders.ContainsKey("qvmin"))
                            {
                                subHeaders.Remove("qvmin");
                            }

                            if (subHeaders.ContainsKey("qvmax"))
                            {
                                subHeaders.Remove("qvmax");
                            }
                        }

                        var hnDeviceDimFnc = (int?)hnDeviceDimData?.Func;
                        if (hnDeviceDimFnc == (int)eaid.HnDeviceDimensionDataFunctionType.ELS
                            && technicalKey == "aDpCurves" && firstVariantIsELSVariant)
                        {
                            if (subHeaders.ContainsKey("a"))
                            {
                                subHeaders.Remove("a");
                            }
                        }

                        if (!variantHeaderKeyFieldDictionary.ContainsValue(attributeName))
                            variantHeaderKeyFieldDictionary.Add(keyIndex, attributeName);

                        // keyIndex stops on the last sub-column rather than one past it. The
                        // increment after SetCustomHeaderWidths then moves to the next free
                        // column.
                        var lastHeader = subHeaders.Keys.Last();
                        foreach (var subHeader in subHeaders.Keys)
                        {
                            workSheet.Cells[2, keyIndex].Value =
                                headerDictionary.ContainsKey(subHeader) ? headerDictionary[subHeader] : subHeader;
                            workSheet.Column(keyIndex).AutoFit();
                            keyValueCell = workSheet.Cells[1, keyIndex];
                            keyValueCell.Value = GetAttributeDescription(technicalKey);
                            // For ELS balance valves, the aDpCurves title is taken from the
                            // aDpCurves_ABV entry instead.
                            if (technicalKey == "aDpCurves")
                            {
                                if (hnDeviceDimFnc == (int) eaid.HnDeviceDimensionDataFunctionType.ELS
                                    && firstVariantIsELSVariant)
                                {
                                    keyValueCell.Value = GetAttributeDescription("aDpCurves_ABV");
                                }
                            }

                            if (subHeader != lastHeader)
                                keyIndex += 1;
                        }
                    }
                    else
                    {
                        // Single variant columns. Only description keys get their name in the
                        // second header row.
                        isDescription = IsDescriptionAttribute(technicalKey);
                        if (isDescription)
                            metadataCell.Value = attributeName;

                        variantHeaderKeyFieldDictionary.Add(keyIndex, attributeName);
                    }

                    SetCustomHeaderWidths(attributeName, ref keyIndex, false, isDescription, false);
                    keyIndex += 1;
                }
            }

            // keyIndex is one past the last header column, so columnCount is the last visible
            // column. The hidden ID and class ID columns follow it.
            columnCount = keyIndex - 1;

            // Styling runs before the title row is inserted, so it targets rows 1 and 2, which
            // become rows 2 and 3 after the insert.
            SetHeaderStyle();

            // Inserting one row at the top shifts the headers down and leaves row 1 free for the
            // section titles.
            workSheet.InsertRow(1, 1);
            workSheet.Cells[1, 1].Value = headerDictionary[forGroups ? "GroupData" : "ProductData"];
            workSheet.Cells[1, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            workSheet.Cells[1, 1].Style.Fill.PatternType = ExcelFillStyle.Solid;
            workSheet.Cells[1, 1].Style.Fill.BackgroundColor.SetColor(oceanBlueColor);
            // The title spans the product columns. The "Technical data" title spans from after the
            // gap column to the last visible column, columnCount; the two hidden columns are left
            // out.
            workSheet.Cells[1, 1, 1, lastHeaderKeyFieldIndex - 1].Merge = true;
            if (variants)
            {
                if (variantAttributeKeys.Count > 0)
                {
                    workSheet.Cells[1, lastHeaderKeyFieldIndex + 1].Value = headerDictionary["TechnicalData"];
                    workSheet.Cells[1, lastHeaderKeyFieldIndex + 1].Style.HorizontalAlignment =
                        ExcelHorizontalAlignment.Center;
                    workSheet.Cells[1, lastHeaderKeyFieldIndex + 1].Style.Fill.PatternType = ExcelFillStyle.Solid;
                    workSheet.Cells[1, lastHeaderKeyFieldIndex + 1].Style.Fill.BackgroundColor.SetColor(oceanBlueColor);
                    workSheet.Cells[1, lastHeaderKeyFieldIndex + 1, 1, columnCount].Merge = true;
                }
            }
            return new Tuple<SortedList<Int32, String>, SortedList<Int32, String>>(headerKeyFieldDictionary, variantHeaderKeyFieldDictionary);
        }

        /// <summary>
        /// Writes each key's code into the hidden code row at the key's first column, taken from
        /// the given map, and locks the cell. Description, weblink and local code keys use the
        /// short code of their language or market area. Other keys use eaid.GetMCKey. Both kinds go
        /// through TransferCommonUtils.EncodeAttributeId, and a zero or missing short code leaves
        /// "0".
        /// </summary>
        private void SetAttributeCode(IEnumerable<String> attributeNames, Int32 idRow, SortedList<Int32, String> keyFieldCountDictionary)
        {
            foreach (var attributeName in attributeNames)
            {
                var descriptionAttribute = IsDescriptionAttribute(attributeName);
                var weblinkAttribute = IsWeblinkAttribute(attributeName);
                var localProductCodeAttribute = IsLocalProductCodeAttribute(attributeName);

                string idValue = "0";
                if (descriptionAttribute)
                {
                    var localizedDescription =
                        localizedDescriptions.FirstOrDefault(x => attributeName == x.Language) ??
                        localizedDescriptions.FirstOrDefault(x => attributeName.Contains(x.Language));

                    if (localizedDescription != null && localizedDescription.LanguageCodeShort != 0)
                    {
                        idValue = TransferCommonUtils.EncodeAttributeId(localizedDescription.LanguageCodeShort);
                    }
                }
                else if (weblinkAttribute)
                {
                    // The Global weblink shares the code of the qpdWeblink attribute.
                    if (attributeName == "Global")
                    {
                        idValue = TransferCommonUtils.EncodeAttributeId(eaid.GetMCKey("qpdWeblink"));
                    }
                    else
                    {
                        var marketAreaWebLink =
                            marketAreaWebLinks.FirstOrDefault(x => x.Country == attributeName);

                        if (marketAreaWebLink != null && marketAreaWebLink.MarketAreaWeblinkShort != 0)
                        {
                            idValue = TransferCommonUtils.EncodeAttributeId(marketAreaWebLink.MarketAreaWeblinkShort);
                        }
                    }
                }
                else if (localProductCodeAttribute)
                {
                    var marketAreaWebLink =
                        marketAreaWebLinks.FirstOrDefault(
                            x => x.MarketAreaCodeString == attributeName);

                    if (marketAreaWebLink != null && marketAreaWebLink.MarketAreaCodeShort != 0)
                    {
                        idValue = TransferCommonUtils.EncodeAttributeId(marketAreaWebLink.MarketAreaCodeShort);
                    }
                }
                else
                {
                    idValue = TransferCommonUtils.EncodeAttributeId(eaid.GetMCKey(attributeName));
                }

                // The key's column is found by looking up the value in the map, so each key must
                // appear there; the first match is used.
                workSheet.Cells[idRow, keyFieldCountDictionary.FirstOrDefault(x => x.Value == attributeName).Key]
                    .Value =
                    idValue;

                workSheet.Cells[idRow, keyFieldCountDictionary.FirstOrDefault(x => x.Value == attributeName).Key].Style
                    .Locked = true;
            }
        }

        /// <summary>
        /// Styles the two header rows, which are rows 1 and 2 at this point, and adds the logo when
        /// WPF is available. It also merges adjacent equal titles and freezes the header area. It
        /// must run after columnCount is set, because the styled ranges end there.
        /// </summary>
        private void SetHeaderStyle()
        {
            workSheet.OutLineSummaryBelow = false;

            // WPF (PresentationCore) is missing under Mono: there the sheet is written without the logo.
            try { AddLogo(); } catch (FileNotFoundException) { }

            // NoInlining keeps AddLogo a separate method. The WPF types it uses are then loaded
            // only when it is compiled at the call, so a missing assembly surfaces as the
            // FileNotFoundException caught above.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            void AddLogo()
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("pack://application:,,,/Images/belvilix_logo_horizontal_white_CREATE_1200x217.png");
                bitmapImage.EndInit();

                var bitmap = TransferCommonUtils.ToBitmap(bitmapImage);

                bitmap.MakeTransparent();

                var logo = workSheet.Drawings.AddPicture("Logo", bitmap);
                // SetSize takes a percentage, so the picture is scaled to 12 percent. SetPosition
                // places it 20 pixels from the top.
                logo.SetSize(12);
                logo.SetPosition(20, 0);
            }
            // Sheet-wide defaults are set first. The header ranges below then override size and
            // alignment.
            workSheet.Cells.Style.Font.Size = 10;
            workSheet.Cells.Style.VerticalAlignment = ExcelVerticalAlignment.Top;
            workSheet.Row(1).Style.VerticalAlignment = ExcelVerticalAlignment.Bottom;
            //First header (categories)
            var headerTop = workSheet.Cells[1, 1, 1, columnCount];
            workSheet.Row(1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
               
            headerTop.Style.Fill.PatternType = ExcelFillStyle.Solid;
            headerTop.Style.Fill.BackgroundColor.SetColor(darkBlueColor);
            headerTop.Style.Font.Color.SetColor(Color.White);
            headerTop.Style.Font.Size = 8;
            headerTop.Style.WrapText = true;
            //Second header (subcategories)
            var headerBottom = workSheet.Cells[2, 1, 2, columnCount];
            headerBottom.Style.Fill.PatternType = ExcelFillStyle.Solid;
            headerBottom.Style.Fill.BackgroundColor.SetColor(oceanBlueColor);
            workSheet.Cells.Style.Font.Name = "Arial";
            headerBottom.Style.Font.Size = 8;

            foreach (var cell in headerBottom)
            {
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin);
            }

            foreach (var cell in headerTop)
                cell.Style.Border.BorderAround(ExcelBorderStyle.Thin);

            // Adjacent cells with the same title, such as the sub-columns of one record, are
            // merged into one title cell. Single cells and empty titles are left alone.
            headerTop.GroupAdjacent(x => x.Value ?? string.Empty).ForEach(x =>
            {
                if (x.Skip(1).Any() && x.ElementAt(0).Text != string.Empty)
                {
                    var mergedRowAddresses = x.ElementAt(0).Address + ":" + x.Last().Address;
                    workSheet.Cells[mergedRowAddresses].Merge = true;
                }
            });
            // Set before the title row is inserted. After the insert, the frozen area above row 4
            // holds the title row and both header rows.
            workSheet.View.FreezePanes(4, 1);
        }

        /// <summary>
        /// Finishes the sheet. It hides the code row and formats the data area as text. It unlocks
        /// cells with no fill or with the light blue variant fill, and draws borders, with a medium
        /// left border at each attribute's first column. The data area ends at Dimension.End.Column
        /// - 2, before the hidden ID and class ID columns.
        /// </summary>
        private void SetSheetBordersAndLocks(int rowIndex, SortedList<int, string> headerKeyFieldDictionary,
        SortedList<int, string> technicalDataKeyFieldDictionary)
        {
            //Last row variant keys
            var rowUnderVariantkeys = rowIndex;
            // The code row is hidden and locked.
            workSheet.Row(rowUnderVariantkeys).Style.Hidden = true;
            workSheet.Row(rowUnderVariantkeys).Style.Locked = true;
            workSheet.Row(rowUnderVariantkeys).Hidden = true;

            //Outer borders
            var dataCells = workSheet.Cells[1, 1, workSheet.Dimension.End.Row - 1, workSheet.Dimension.End.Column - 2];
            dataCells.Style.Border.Right.Style = ExcelBorderStyle.Thin;
            dataCells.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            // Text format keeps entries typed into the sheet as text.
            dataCells.Style.Numberformat.Format = "@";

            //Unlock data rows
            dataCells.Where(x =>
                    x.Style.Fill.BackgroundColor.Rgb == null || x.Style.Fill.BackgroundColor.Rgb == "FFDCE6F1")
                .ForEach(x => { x.Style.Locked = false; });

            //Bottom border
            workSheet.Cells[workSheet.Dimension.End.Row - 1, 1, workSheet.Dimension.End.Row, workSheet.Dimension.End.Column - 2].Style
                .Border.Bottom.Style = ExcelBorderStyle.Thin;

            //Right border
            workSheet.Cells[workSheet.Dimension.End.Row - 1, workSheet.Dimension.End.Column - 2].Style.Border.Right.Style =
                ExcelBorderStyle.Thin;

            //Header border
            {
                // The map gives each attribute's first column, so a multi-column record gets one
                // medium line at its left edge only.
                foreach (var headerKey in headerKeyFieldDictionary)
                {
                    workSheet.Cells[1, headerKey.Key, workSheet.Dimension.End.Row, headerKey.Key].Style.Border
                        .Left.Style = ExcelBorderStyle.Medium;
                }

                //header
                foreach (var variantkey in technicalDataKeyFieldDictionary)
                {
                    workSheet.Cells[1, variantkey.Key, workSheet.Dimension.End.Row, variantkey.Key].Style.Border.Left
                        .Style = ExcelBorderStyle.Medium;
                }
            }
        }

        /// <summary>
        /// Sets a column width per key and handles MarketArea's second column. For MarketArea,
        /// keyIndex advances by one so that the caller's next increment skips the warning column,
        /// and the two cells in the second header row are merged.
        /// </summary>
        private void SetCustomHeaderWidths(String attributeName, ref Int32 keyIndex, Boolean isDescriptionAttribute, Boolean isWeblinkAttribute, Boolean isLocalProductCodeAttribute)
        {
            switch (attributeName)
            {
                case "ProductCodeALL":
                case "Rectangles":
                case "QModelParams":
                    workSheet.Column(keyIndex).Width = 24;
                    break;
                case "MarketArea":
                    workSheet.Column(keyIndex).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    workSheet.Column(keyIndex).Width = 24;
                    workSheet.Column(keyIndex + 1).Width = 24;
                    workSheet.Cells[2, keyIndex, 2, keyIndex + 1].Merge = true;
                    keyIndex += 1;
                    break;
                case "qpdWeblink":
                    workSheet.Column(keyIndex).Width = 30;
                    break;
                case "QmodelId_2013":
                case "Manufacturer":
                    workSheet.Column(keyIndex).Width = 20;
                    break;
                case "qpdAirDpExponent":
                case "qpdHnDpExponent":
                case "qpdCnDpExponent":
                    workSheet.Column(keyIndex).Width = 16;
                    break;
                case "operAreaTypeId":
                case "operAreaRadius":
                case "operAreaAngle":
                    workSheet.Column(keyIndex).Width = 16;
                    break;
                default:
                    // Description, weblink and local code columns get a fixed width of 24. Any
                    // other key is auto-fitted to the content written so far.
                    if (isDescriptionAttribute | isWeblinkAttribute || isLocalProductCodeAttribute)
                        workSheet.Column(keyIndex).Width = 24;
                    else
                        workSheet.Column(keyIndex).AutoFit();
                    break;
            }

        }

        /// <summary>
        /// Sets the three exponent attributes to 2 when IsAttributeGreyedOut does not grey them,
        /// and leaves every other key unchanged. It writes into the given attribute map, so anyone
        /// holding that map sees the change.
        /// </summary>
        private void SetDefaultValue(BaseElement baseElement,
            Dictionary<string, ProductAttribute> variantAttributes, string technicalKey)
        {
            switch (technicalKey)
            {
                case "qpdAirDpExponent":
                case "qpdCnDpExponent":
                case "qpdHnDpExponent":
                    if (!IsAttributeGreyedOut(technicalKey, baseElement, string.Empty))
                    {
                        variantAttributes[technicalKey].SetValue(2f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Pads QvDpLwPoints to a minimum number of rows: 2, or twice the number of aDpCurves
        /// records when aDpCurves is set. The element must carry an aDpCurves entry. The
        /// highestRowCount argument receives the record count from WriteObjects. For example,
        /// initialRowIndex 10 with 2 records leaves rowIndex at 12. Three aDpCurves give a minimum
        /// of 6, so diff is 4, rows 12 to 15 are inserted and rowIndex becomes 16.
        /// </summary>
        private void SetMinimumRowsForQvDpLwPoints(BaseElement baseElement, int highestRowCount, int initialRowIndex,
            ref int rowIndex)
        {
            var minCount = 2;
            if (baseElement.Attributes["aDpCurves"].IsValueSet)
                minCount = baseElement.Attributes["aDpCurves"].GetValue<object[]>().Length * 2;
            if (highestRowCount - initialRowIndex < minCount)
            {
                var diff = minCount - highestRowCount;
                if (diff > 0)
                {
                    // hiddenRows is the difference between records and rows used. It is 0 when
                    // each record took one row, so the new rows start right under the last record.
                    var hiddenRows = highestRowCount - (rowIndex - initialRowIndex);
                    var index = rowIndex + hiddenRows;
                    workSheet.InsertRow(index, diff);
                    for (var m = index; m < index + diff; m++)
                    {
                        workSheet.Row(m).Height = Datarowheight;
                    }

                    rowIndex = rowIndex + (diff + hiddenRows);
                }
            }
        }

        /// <summary>
        /// Adds decimal validation to the columns of attributes listed in validationDictionary. It
        /// walks the columns left to right and uses the hidden code row to see where each attribute
        /// starts. It counts sub-columns from that point, so the n-th sub-column gets the bounds at
        /// index n. Only rows from row 3 to the row above the code row are covered.
        /// </summary>
        private void SetDataValidations()
        {
            var dataStartRow = 3;
            var dataEndRow = workSheet.Dimension.End.Row - 1;
            var currentAttributeName = String.Empty;
            var representedKeyAttributeCount = 0;
            for (var columnIndex = 1; columnIndex < workSheet.Dimension.End.Column - 2; columnIndex++)
            {
                if (workSheet.Cells[dataEndRow + 1, columnIndex].Value != null)
                {
                    // A non-zero code starts a new attribute and resets the sub-column count. The
                    // attribute's name comes from eaid.GetMCName.
                    var attributeId = Convert.ToInt16(workSheet.Cells[dataEndRow + 1, columnIndex].Value);
                    if (attributeId != 0)
                    {
                        currentAttributeName = eaid.GetMCName(attributeId);
                        representedKeyAttributeCount = 0;
                    }
                }

                if (workSheet.Cells[1, columnIndex].Value != null)
                {
                    if (validationDictionary.ContainsKey(currentAttributeName))
                    {
                        var validCondition = workSheet.Cells[dataStartRow, columnIndex, dataEndRow, columnIndex]
                            .DataValidation.AddDecimalDataValidation();
                        validCondition.ShowErrorMessage = true;

                        var subattribute = validationDictionary[currentAttributeName][representedKeyAttributeCount];
                        // A set upper bound gives a between rule, for example 0 to 200 for
                        // QvDpLwPoints index 3. Otherwise the rule is greater-than on the lower
                        // bound.
                        if (subattribute.Item2 != null)
                        {
                            validCondition.Operator = ExcelDataValidationOperator.between;
                            validCondition.Formula.Value = subattribute.Item1;
                            validCondition.Formula2.Value = subattribute.Item2;
                        }
                        else
                        {
                            validCondition.Operator = ExcelDataValidationOperator.greaterThan;
                            validCondition.Formula.Value = subattribute.Item1;
                        }
                    }
                }

                representedKeyAttributeCount += 1;
            }
        }

        /// <summary>
        /// Greys the gap column between product data and technical data from the top to the row
        /// above the code row. It also narrows the column to width 5 and draws thin borders. A
        /// value of 0 or less draws nothing.
        /// </summary>
        private void SetSeparator(Int32 splitIndex)
        {
            if (splitIndex > 0)
            {
                var separatorCells = workSheet.Cells[1, splitIndex, workSheet.Dimension.End.Row - 1, splitIndex];
                separatorCells.Style.Fill.PatternType = ExcelFillStyle.Solid;
                separatorCells.Style.Fill.BackgroundColor.SetColor(lightGrayColor);
                workSheet.Column(splitIndex).Width = 5;

                workSheet.Cells[1, splitIndex, workSheet.Dimension.End.Row - 1, splitIndex]
                    .ForEach(x => { x.Style.Border.BorderAround(ExcelBorderStyle.Thin); });
            }
        }

        /// <summary>
        /// Turns comma-separated market area codes into comma-separated country names, ordered by
        /// code. Empty entries are dropped: "B,,A" gives the country of A, then the country of B,
        /// joined by a comma. A code with no match adds no name and no comma after itself.
        /// </summary>
        private string GetMarketAreaValue(string marketArea)
        {
            //Sorts it by code so that the values are shown in the same order
            var splitCountries = marketArea.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries).OrderBy(x => x).ToList();
            StringBuilder marketAreaStringBuilder = new StringBuilder();
            for (var index = 0; index < splitCountries.Count; index++)
            {
                var countryName = marketAreaWebLinks.FirstOrDefault(x => x.MarketAreaCodeString == splitCountries[index])?.Country;
                marketAreaStringBuilder.Append(countryName);
                if(index < splitCountries.Count-1 && !string.IsNullOrEmpty(countryName))
                    marketAreaStringBuilder.Append(",");
            }

            return marketAreaStringBuilder.ToString();
        }

        /// <summary>
        /// Adds the VBA project. When market areas are selected, module btnModule gets the button
        /// handler btnS and its helpers. In every case the workbook's Workbook_Open code is
        /// written. That code sets up one button and one named cell per entry of productRowIndexes
        /// when no OLE object exists yet, and resets the button captions otherwise.
        /// </summary>
        private void WriteExcelMacros(ExcelPackage excelDoc, Int32 marketAreaSelectorColumn,
            IReadOnlyList<int> productRowIndexes, Boolean isMarketAreaSelected)
        {
            excelDoc.Workbook.CreateVBAProject();
            var stringBuilder = new StringBuilder();

            // The module is created even when no market area code goes into it.
            var vbaModule = excelDoc.Workbook.VbaProject.Modules.AddModule("btnModule");

            if(isMarketAreaSelected)
            {
                var maxIndex = marketAreaWebLinks.Count;

                // lastBtn is module-level, so it keeps the last clicked button between calls. A
                // click on another product can then close the previous list first.
                stringBuilder.AppendLine("Private lastBtn As Shape");
                stringBuilder.AppendLine(String.Empty);
                stringBuilder.AppendLine("Sub btnS()");
                stringBuilder.AppendLine(" Dim SelShp As Shape, ListShp As Shape, SelList As Variant, i As Integer");
                // A VBA array declared as col(n) has indices 0 to n, one more than the number of
                // countries filled in below.
                stringBuilder.AppendLine(string.Format(" Dim col({0}) As String", marketAreaWebLinks.Count));
                stringBuilder.AppendLine("Dim work As Worksheet");
                stringBuilder.AppendLine(string.Format("Set work = Worksheets(\"{0}\")", databaseName));
                stringBuilder.AppendLine(String.Empty);
                stringBuilder.AppendLine(" Dim shapesSize As Integer");
                stringBuilder.AppendLine(" shapesSize = work.Shapes.Count");
                stringBuilder.AppendLine(String.Empty);             

                for (var i = 0; i < marketAreaWebLinks.Count; i++)
                {
                    stringBuilder.AppendLine($"col({i}) = \"{marketAreaWebLinks[i].Country}\"");
                }
                stringBuilder.AppendLine(String.Empty);

                // Application.Caller gives the name of the clicked shape. The digits in that name,
                // such as 12 from Btn12, identify the product row and its named cell tLink12.
                stringBuilder.AppendLine(" Set SelShp = work.Shapes(Application.Caller)");
                stringBuilder.AppendLine(String.Empty);
                stringBuilder.AppendLine(" Dim buff() As String");
                stringBuilder.AppendLine(" buff = CharacterArray(SelShp.Name)");
                stringBuilder.AppendLine(" Dim buffSize As Integer");
                stringBuilder.AppendLine(" buffSize = CInt(UBound(buff) - LBound(buff))");
                stringBuilder.AppendLine(" Dim checkboxListBoxID As String");
                stringBuilder.AppendLine(" For i = 0 To buffSize");
                stringBuilder.AppendLine("   If IsNumeric(buff(i)) Then");
                stringBuilder.AppendLine("       checkboxListBoxID = checkboxListBoxID + buff(i)");
                stringBuilder.AppendLine("   End If");
                stringBuilder.AppendLine(" Next");
                stringBuilder.AppendLine(" Dim tempOleObj As OLEObject");
                stringBuilder.AppendLine(" Dim buffStr As String");
                // One shared list box serves all buttons, so the digits are not part of its name.
                stringBuilder.AppendLine(" buffStr = \"CheckBoxListBox\" '+ checkboxListBoxID");
                stringBuilder.AppendLine(" Dim ListBx As OLEObject");
                stringBuilder.AppendLine(" Set ListBx = work.OLEObjects(buffStr)");
                // The country list is filled once, on the first click, while the box is still
                // empty.
                stringBuilder.AppendLine(" If ListBx.Object.ListCount = 0 Then");
                stringBuilder.AppendLine("    ListBx.Object.Clear");
                stringBuilder.AppendLine(String.Empty);
                stringBuilder.AppendLine($"    For i = 0 To {maxIndex}");
                stringBuilder.AppendLine("        ListBx.Object.AddItem col(i)");
                stringBuilder.AppendLine("    Next");
                stringBuilder.AppendLine(" End If");
                stringBuilder.AppendLine(String.Empty);
                stringBuilder.AppendLine("     If Not lastBtn Is Nothing Then");
                stringBuilder.AppendLine("        Dim lastListBx As OLEObject");
                stringBuilder.AppendLine("        Dim lastBtnNameBuff() As String");
                stringBuilder.AppendLine("        lastBtnNameBuff = CharacterArray(lastBtn.Name)");
                stringBuilder.AppendLine("        Dim lastBtnNameBuffSize As Integer");
                stringBuilder.AppendLine(
                    "        lastBtnNameBuffSize = CInt(UBound(lastBtnNameBuff) - LBound(lastBtnNameBuff))");
                stringBuilder.AppendLine("        Dim lastCheckboxListBoxID As String");
                stringBuilder.AppendLine("        For i = 0 To lastBtnNameBuffSize");
                stringBuilder.AppendLine("            If IsNumeric(lastBtnNameBuff(i)) Then");
                stringBuilder.AppendLine("               lastCheckboxListBoxID = lastCheckboxListBoxID + lastBtnNameBuff(i)");
                stringBuilder.AppendLine("            End If");
                stringBuilder.AppendLine("        Next");

                stringBuilder.AppendLine("        'Dim lastBuffStr As String");
                stringBuilder.AppendLine("        lastBuffStr = \"CheckBoxListBox\"");
                stringBuilder.AppendLine("        Set lastListBx = ActiveSheet.OLEObjects(lastBuffStr)");
                stringBuilder.AppendLine("        Dim lastSelList As Variant");
                stringBuilder.AppendLine("        Dim isSame As Boolean");
                // Clicking a different button closes the previous button's list and writes its
                // selection back before the new one opens.
                stringBuilder.AppendLine("        isSame = lastCheckboxListBoxID = checkboxListBoxID");
                stringBuilder.AppendLine("        If isSame = False Then");
                stringBuilder.AppendLine(
                    "            Call CloseListBox(lastListBx, lastBtn, lastSelList, lastCheckboxListBoxID, False)");
                stringBuilder.AppendLine("        End If");
                stringBuilder.AppendLine("        Else");
                stringBuilder.AppendLine("           'Call CloseListBox(ListBx, SelShp, SelList, checkboxListBoxID, True)");
                stringBuilder.AppendLine("    End If");
                stringBuilder.AppendLine(String.Empty);
                stringBuilder.AppendLine(" Dim listBoxLocation As Range");
                // The list box is moved next to the cell one row down and one column to the right
                // of the product's tLink cell.
                stringBuilder.AppendLine(" Set listBoxLocation = Range(\"tLink\" + checkboxListBoxID)");
                stringBuilder.AppendLine(
                    " Set listBoxLocation = Range(Cells(listBoxLocation.Row + 1, listBoxLocation.Column + 1), Cells(listBoxLocation.Row + 1, listBoxLocation.Column + 1))");
                stringBuilder.AppendLine(" ");
                stringBuilder.AppendLine(" With ListBx");
                stringBuilder.AppendLine("     .Left = CDbl(listBoxLocation.Left + 3)");
                stringBuilder.AppendLine("     .Top = CDbl(listBoxLocation.Top)");
                stringBuilder.AppendLine(" End With");
                // A caption equal to marketAreaChangeText means the list is closed. The click
                // opens it, selects the entries found in the tLink cell and sets the caption to
                // Close. Any other caption closes the list and stores the selection.
                stringBuilder.AppendLine($" If SelShp.TextFrame2.TextRange.Characters.Text = \"{marketAreaChangeText}\" Then");
                stringBuilder.AppendLine("     ListBx.Visible = True");
                stringBuilder.AppendLine("          Dim marketAreas() As String");
                // The linked cell holds country names separated by commas, the format
                // GetMarketAreaValue writes.
                stringBuilder.AppendLine("          marketAreas = Split(Range(\"tLink\" + checkboxListBoxID).Value, \",\")");
                stringBuilder.AppendLine("          Dim marketAreasSize As Integer");
                stringBuilder.AppendLine("          marketAreasSize = CInt(UBound(marketAreas) - LBound(marketAreas))");
                // For an empty cell Split returns an empty array, so UBound - LBound is -1 and
                // every entry is deselected instead.
                stringBuilder.AppendLine("          If Not marketAreasSize = -1 Then");
                stringBuilder.AppendLine($"          For k = 0 To {maxIndex}");
                stringBuilder.AppendLine("              For i = 0 To marketAreasSize");
                stringBuilder.AppendLine("                  If ListBx.Object.List(k) = marketAreas(i) Then");
                stringBuilder.AppendLine("                      ListBx.Object.Selected(k) = True");
                stringBuilder.AppendLine("                       GoTo NextIteration");
                stringBuilder.AppendLine("                  Else");
                stringBuilder.AppendLine("                      ListBx.Object.Selected(k) = False");
                stringBuilder.AppendLine("                  End If");
                stringBuilder.AppendLine("              Next i");
                stringBuilder.AppendLine("NextIteration:");
                stringBuilder.AppendLine("           Next k");
                stringBuilder.AppendLine("      Else");
                stringBuilder.AppendLine($"       For p = 0 To {maxIndex}");
                stringBuilder.AppendLine("       ListBx.Object.Selected(p) = False");
                stringBuilder.AppendLine("       Next p");
                stringBuilder.AppendLine("         End If");
                stringBuilder.AppendLine("     SelShp.TextFrame2.TextRange.Characters.Text = \"Close\"");
                stringBuilder.AppendLine("      Else");
                stringBuilder.AppendLine(
                    "        Call CloseListBox(ListBx, lastBtn, lastSelList, lastCheckboxListBoxID, True)");
                stringBuilder.AppendLine("     End If");
                stringBuilder.AppendLine("    Set lastBtn = SelShp");
                stringBuilder.AppendLine(" End Sub");
                stringBuilder.AppendLine(String.Empty);
                // Resets the caption, joins the selected entries with commas and writes them to
                // the tLink cell. Right cuts the leading comma, so the selections A and B build
                // ",A,B" and store "A,B". isSame hides the list only when the same button is being
                // closed.
                stringBuilder.AppendLine(
                    " Function CloseListBox(ListBx As OLEObject, SelShp As Shape, SelList As Variant, checkboxListBoxID As String, isSame As Boolean)");
                stringBuilder.AppendLine(" If isSame = True Then");
                stringBuilder.AppendLine("     ListBx.Visible = False");
                stringBuilder.AppendLine(" End If");
                stringBuilder.AppendLine($"     SelShp.TextFrame2.TextRange.Characters.Text = \"{marketAreaChangeText}\"");
                stringBuilder.AppendLine("     Dim selectedCount As Integer");
                stringBuilder.AppendLine($"    For i = 0 To {maxIndex}");
                stringBuilder.AppendLine("         If ListBx.Object.Selected(i) = True Then");
                stringBuilder.AppendLine("           SelList = SelList & \",\" & ListBx.Object.List(i)");
                stringBuilder.AppendLine($"           If i < {maxIndex} Then");
                stringBuilder.AppendLine("               selectedCount = selectedCount + 1");
                stringBuilder.AppendLine("            End If");
                stringBuilder.AppendLine("         End If");
                stringBuilder.AppendLine("     Next i");
                stringBuilder.AppendLine("    If SelList <> \"\" And Len(SelList) > 0 Then");
                stringBuilder.AppendLine("         Range(\"tLink\" + checkboxListBoxID) = Right(SelList, Len(SelList) - 1)");
                stringBuilder.AppendLine("    Else");
                stringBuilder.AppendLine("         Range(\"tLink\" + checkboxListBoxID) = \"\"");
                stringBuilder.AppendLine("     End If");
                stringBuilder.AppendLine(" End Function");
                stringBuilder.AppendLine(String.Empty);
                // StrConv with vbUnicode places a null character after each character. Dropping
                // the last one and splitting on vbNullChar gives one array entry per character.
                stringBuilder.AppendLine("Function CharacterArray(value As String)");
                stringBuilder.AppendLine("    value = StrConv(value, vbUnicode)");
                stringBuilder.AppendLine("    CharacterArray = Split(Left(value, Len(value) - 1), vbNullChar)");
                stringBuilder.AppendLine("End Function");

                vbaModule.Code = stringBuilder.ToString();
                stringBuilder.Clear();
            }

            var excelMacro = new StringBuilder();
            // The generated loops run i from 3 to Count + 2 and read productRowIndexes(i - 3),
            // which covers indices 0 to Count - 1. For example, 3 products give i = 3, 4 and 5.
            var productRowCount = productRowIndexes.Count + 2;

            // Runs when the workbook opens. With no OLE object on the sheet, the buttons, named
            // cells and list box are created. Otherwise only the list box and button captions are
            // reset.
            excelMacro.AppendLine("Sub Workbook_Open()");

            excelMacro.AppendLine("Dim work As Worksheet");
            excelMacro.AppendLine(string.Format("Set work = Worksheets(\"{0}\")", databaseName));

            excelMacro.AppendLine("work.EnableOutlining = True");

            excelMacro.AppendLine(" Dim btn As Shape");
            excelMacro.AppendLine(string.Format(" Dim productRowIndexes({0}) As Integer", productRowIndexes.Count));
            for (var i = 0; i < productRowIndexes.Count; i++)
            {
                // Row numbers are written as quoted strings into an Integer array, and VBA
                // converts them on assignment.
                excelMacro.AppendLine(string.Format("productRowIndexes({0}) = \"{1}\"", i, productRowIndexes[i]));
            }

            excelMacro.AppendLine("If work.OLEObjects.Count = 0 Then");

            if (isMarketAreaSelected)
            {
                excelMacro.AppendLine(" Application.ScreenUpdating = False");
                //Needed to repopulate the buttons with the macros
                excelMacro.AppendLine(" work.Buttons.Delete");

                excelMacro.AppendLine(" Dim t As Range");

                // Each product gets a rectangle shape (AddShape type 1) over its cell in the
                // selector column. The shape calls btnS and is named Btn plus its row number.
                excelMacro.AppendLine(string.Format(" For i = 3 To {0} Step 1", productRowCount));
                excelMacro.AppendLine(string.Format("    Set t = work.Range(Cells(productRowIndexes(i-3), {0}), Cells(productRowIndexes(i-3), {1}))", marketAreaSelectorColumn, marketAreaSelectorColumn));
                excelMacro.AppendLine("    Set btn = work.Shapes.AddShape(1, t.Left + 3, t.Top, t.Width - 4.5, t.Height)");

                excelMacro.AppendLine("    With btn");
                excelMacro.AppendLine("    .OnAction = \"btnS\"");
                excelMacro.AppendLine("    '.Caption = \"Btn \" & productRowIndexes(i-3)");
                excelMacro.AppendLine("    .Name = \"Btn\" & productRowIndexes(i-3)");
                excelMacro.AppendLine("    .Fill.ForeColor.RGB = RGB(56, 126, 189)");
                excelMacro.AppendLine(String.Format("    .TextFrame2.TextRange.Characters.Text = \"{0}\"", marketAreaChangeText));
                excelMacro.AppendLine("    .TextFrame.HorizontalAlignment = xlHAlignCenter");
                excelMacro.AppendLine("    .TextFrame.VerticalAlignment = xlVAlignCenter");
                excelMacro.AppendLine(" End With");

                // The cell left of the button is named tLink plus the row number. btnS reads and
                // writes the market areas through this name.
                excelMacro.AppendLine(string.Format("    Set tLink = work.Range(Cells(productRowIndexes(i-3), {0}), Cells(productRowIndexes(i-3), {1}))", marketAreaSelectorColumn-1, marketAreaSelectorColumn-1));
                excelMacro.AppendLine("     tLink.Name = \"tLink\" + CStr(productRowIndexes(i-3))");
                excelMacro.AppendLine(" Next i");



                excelMacro.AppendLine(" Dim oleObj As OLEObject");
                excelMacro.AppendLine(" Dim cellBelowT As Range");
                excelMacro.AppendLine(string.Format(" Set cellBelowT = work.Range(Cells(i + 1, {0}), Cells(i + 1, {1}))", marketAreaSelectorColumn, marketAreaSelectorColumn));
                excelMacro.AppendLine("With work");
                excelMacro.AppendLine("    .OLEObjects.Add(ClassType:=\"Forms.ListBox.1\", _");
                excelMacro.AppendLine("    Left:=cellBelowT.Left + 3, Top:=cellBelowT.Top, Width:=cellBelowT.Width - 6, Height:=200).Name = \"CheckBoxListBox\"");
                excelMacro.AppendLine("    Set oleObj = .OLEObjects(\"CheckBoxListBox\")");
                excelMacro.AppendLine("    oleObj.Visible = False");
                // ListStyle 1 shows a check box per entry and MultiSelect 1 allows several
                // selections. The box starts hidden, and btnS moves and shows it.
                excelMacro.AppendLine("    oleObj.Object.ListStyle = 1");
                excelMacro.AppendLine("    oleObj.Object.MultiSelect = 1");
                excelMacro.AppendLine("End With");
            }

            excelMacro.AppendLine(" Application.ScreenUpdating = True");
            // Shows only outline level 1, so the rows grouped under each element start collapsed.
            excelMacro.AppendLine("work.Outline.ShowLevels RowLevels:= 1");

            excelMacro.AppendLine("         Else");

            // On later openings the list box is hidden, and the caption of each product's existing
            // button is set back to marketAreaChangeText.
            excelMacro.AppendLine("work.OLEObjects(\"CheckBoxListBox\").Visible = False");

            excelMacro.AppendLine("Dim shapeNameArray() As String");
            excelMacro.AppendLine("ReDim shapeNameArray(work.Shapes.Count)");
            excelMacro.AppendLine(String.Empty);
            excelMacro.AppendLine("For i = 1 To work.Shapes.Count Step 1");
            excelMacro.AppendLine("   shapeNameArray(i) = work.Shapes(i).Name");
            excelMacro.AppendLine("Next i");

            excelMacro.AppendLine(string.Format(" For i = 3 To {0} Step 1", productRowCount));

            excelMacro.AppendLine("If IsInArray(\"Btn\" & productRowIndexes(i - 3), shapeNameArray) Then");
            excelMacro.AppendLine("     Set btn = work.Shapes(\"Btn\" & productRowIndexes(i - 3))");
            excelMacro.AppendLine($"     btn.TextFrame2.TextRange.Characters.Text = \"{marketAreaChangeText}\"");
            excelMacro.AppendLine("End If");

            excelMacro.AppendLine("     Next i");
            
            excelMacro.AppendLine("End If");
            excelMacro.AppendLine("End Sub");

            // Filter keeps the entries that contain the text, so any shape name containing the
            // searched name counts as found.
            excelMacro.AppendLine("Function IsInArray(stringToBeFound As String, arr As Variant) As Boolean");
            excelMacro.AppendLine("   IsInArray = (UBound(Filter(arr, stringToBeFound)) > -1)");
            excelMacro.AppendLine("End Function");

            // Workbook_Open goes into the workbook's code module, where Excel runs it when the
            // file opens.
            excelDoc.Workbook.CodeModule.Code = excelMacro.ToString();
            excelMacro.Clear();

            // The builder was cleared on the line above, so the sheet's code module gets an empty
            // string.
            workSheet.CodeModule.Code = excelMacro.ToString();
        }
    }
}
