/*
 * Checks the Excel export and import of product data. Two outlet products are read from a
 * temporary copy of the sample database through QbaseController, written to a sheet by
 * ExportManager, opened with EPPlus and read back by ImportManager. The round trip must show no
 * changes until a cell is edited. The export must also keep groups, empty curve lists and number
 * lists from shifting or losing values. Every test writes to a new GUID-named file in the temp
 * folder, and the xUnit collection keeps these tests from running in parallel with the rest of
 * that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MCDatabaseExcelTransferManager;
using MCDatabaseExcelTransferManager.TransferModels;
using OfficeOpenXml;
using RenroTo.Models;
using RenroTo.QbaseHandlers;
using Xunit;

namespace RenroTo.Tests
{
    [Collection("Qbase")]
    public class ExcelTransferTests
    {
        /// <summary>
        /// This is the class id of the outlet products. It is used both to build each product
        /// template and to read each product.
        /// </summary>
        private const uint OutletClass = 4477761;

        private static List<BaseElement> ReadSampleProducts()
        {
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qpd");
            // The controller is opened on this copy rather than on the sample file itself.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "sample.qpd"), copy);
            var controller = new QbaseController(copy, false);
            var products = new List<BaseElement>();
            foreach (string id in new[] { "SD", "SDR" })
            {
                Product product = new ProductFactory().GetProductTemplate(OutletClass);
                Assert.True(controller.ReadProduct(OutletClass, id, product, false));
                products.Add(product);
            }
            return products;
        }

        private static ImportResult Import(FileInfo file)
        {
            // The cancel callback returns false, so the import is never asked to stop.
            return new ImportManager().ImportProducts(new FileInfo(file.FullName), new Progress<int>(), () => false);
        }

        [Fact]
        public void The_sample_products_export_to_a_sheet_that_imports_back_unchanged_and_one_edit_gives_one_change()
        {
            List<BaseElement> products = ReadSampleProducts();
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx"));
            var export = new ExportManager(new Dictionary<string, string>
            {
                { "ProductData", "Product data" }, { "TechnicalData", "Technical data" }, { "Description", "Description" },
                { "qpdWeblink", "Web link" }, { "LocalCodes", "Local codes" }, { "Diameter", "Diameter" }, { "DpCalculated", "calculated" }
            }, "Sample", new Dictionary<string, string> { { "COUTLETS", "Outlets" } });

            // Exports the basic and description datasets, with no technical datasets, in English
            // and Swedish. The call is expected to return 1.
            int written = export.ExportProducts(file, products, new List<Dataset> { Dataset.Basic, Dataset.Descriptions }, null,
                new List<string> { "English", "Swedish" }, new List<string>(), new List<string>(), new List<string>(), new Progress<int>(), 0, () => false);

            Assert.Equal(1, written);
            ImportResult unchanged = Import(file);
            // Importing a readable file returns 1, unlike the missing file in the last test, which
            // returns 0. No product differs from the export.
            Assert.Equal(1, unchanged.ReturnCode);
            Assert.Empty(unchanged.ProductAttributeChangeModels);

            using (var package = new ExcelPackage(file))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets["Sample"];
                // Finds the cell holding the SD product's description and appends text to it. The
                // import below must report exactly that one attribute, the English description, as
                // changed.
                ExcelRangeBase cell = sheet.Cells[sheet.Dimension.Address].First(c => c.Text == "Supply diffuser SD");
                cell.Value = "Supply diffuser SD, white";
                package.Save();
            }
            ImportResult edited = Import(file);
            BaseElementChangesModel change = Assert.Single(edited.ProductAttributeChangeModels);
            Assert.Equal("SD", change.BaseElement.ID);
            Assert.Equal("Description_en_GB", Assert.Single(change.ChangedAttributes).Key);
        }

        private static ExcelWorksheet Export(FileInfo file, List<BaseElement> selection, List<Dataset> technicalDatasets)
        {
            var export = new ExportManager(new Dictionary<string, string>
            {
                { "ProductData", "Product data" }, { "TechnicalData", "Technical data" }, { "Description", "Description" },
                { "qpdWeblink", "Web link" }, { "LocalCodes", "Local codes" }, { "Diameter", "Diameter" }, { "DpCalculated", "calculated" }
            }, "Sample", new Dictionary<string, string> { { "COUTLETS", "Outlets" } }) { IgnoredSubAttributes = new List<string>() };
            Assert.Equal(1, export.ExportProducts(file, selection, new List<Dataset> { Dataset.Basic, Dataset.Descriptions }, technicalDatasets,
                new List<string> { "English" }, new List<string>(), new List<string>(), new List<string>(), new Progress<int>(), 0, () => false));
            return new ExcelPackage(file).Workbook.Worksheets["Sample"];
        }

        [Fact]
        public void A_group_selected_before_the_products_leaves_each_product_on_its_own_row()
        {
            List<BaseElement> selection = ReadSampleProducts();
            Group group = new GroupFactory().GetGroupTemplate();
            // QbaseController.Current is read here after ReadSampleProducts has opened a
            // controller on the sample copy. The group is then put first in the selection, before
            // both products.
            Assert.True(QbaseController.Current.ReadGroup(4673584, "00000001", group));
            selection.Insert(0, group);

            ExcelWorksheet sheet = Export(new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx")), selection, null);

            // Rows from 4 on are scanned for the exported values: the product SDR must appear
            // there and the group's id must not.
            List<string> rows = sheet.Cells[4, 1, sheet.Dimension.End.Row, sheet.Dimension.End.Column].Select(c => c.Text).ToList();
            Assert.Contains("SDR", rows);
            Assert.DoesNotContain("00000001", rows);
        }

        [Fact]
        public void An_empty_curve_list_leaves_the_next_variant_value_under_its_own_header()
        {
            List<BaseElement> products = ReadSampleProducts();
            // The pressure dataset ends with the exponent, which the sample variants do not hold yet.
            foreach (Variant variant in products.Cast<Product>().SelectMany(p => p.Variants))
            {
                variant.AddAttribute(eaid.GetMCKey("qpdAirDpExponent"), typeof(float), "qpdAirDpExponent");
                // Every variant gets the exponent attribute set to 0.5, so its column has a value
                // in each variant row.
                variant.Attributes["qpdAirDpExponent"].SetValue(0.5f);
            }
            ((Product)products[0]).Variants[0].Attributes["aDpCurves"].SetValue(new object[0]);

            ExcelWorksheet sheet = Export(new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx")), products, new List<Dataset> { Dataset.Pressure });

            // Row 2 is searched for the exponent's attribute name to find its column. The row of
            // the SD-125 variant, whose curve list was emptied, must still show 0.5 in that
            // column.
            int exponentColumn = sheet.Cells[2, 1, 2, sheet.Dimension.End.Column].First(c => c.Text == "qpdAirDpExponent").Start.Column;
            int row = sheet.Cells[sheet.Dimension.Address].First(c => c.Text == "SD-125").Start.Row;
            Assert.Equal("0.5", sheet.Cells[row, exponentColumn].Text);
        }

        [Fact]
        public void A_list_of_several_numbers_is_exported_as_text_the_import_reads_back_to_the_same_numbers()
        {
            Product pump = new ProductFactory().GetProductTemplate(cid.CPUMP);
            ProductAttribute keys = pump.Attributes["subLanguageKeys"];
            keys.SetValue(new List<long> { 12, 3 });
            // Reads ExportManager's private per-type reader table through reflection, to get the
            // text the export writes for a List<long> attribute.
            var readers = (Dictionary<Type, Func<ProductAttribute, object>>)typeof(ExportManager)
                .GetProperty("BaseElementReadDictionary", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(new ExportManager(new Dictionary<string, string>(), "Sample"));

            string cellText = (string)readers[keys.Type](keys);
            // Parsing the exported text back must succeed and give the list 12, 3 in the same
            // order.
            Assert.True(keys.SetValueAccordingToType(cellText));

            Assert.Equal(new long[] { 12, 3 }, keys.GetValue<List<long>>());
        }

        [Fact]
        public void Importing_a_missing_sheet_gives_no_changes_and_no_return_code()
        {
            // The GUID-named file was never created, so the import finds no sheet: it returns code
            // 0 and no changes.
            ImportResult result = Import(new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx")));

            Assert.Equal(0, result.ReturnCode);
            Assert.Empty(result.ProductAttributeChangeModels);
        }
    }
}
