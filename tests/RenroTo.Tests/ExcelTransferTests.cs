using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        private const uint OutletClass = 4477761;

        private static List<BaseElement> ReadSampleProducts()
        {
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qpd");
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

            int written = export.ExportProducts(file, products, new List<Dataset> { Dataset.Basic, Dataset.Descriptions }, null,
                new List<string> { "English", "Swedish" }, new List<string>(), new List<string>(), new List<string>(), new Progress<int>(), 0, () => false);

            Assert.Equal(1, written);
            ImportResult unchanged = Import(file);
            Assert.Equal(1, unchanged.ReturnCode);
            Assert.Empty(unchanged.ProductAttributeChangeModels);

            using (var package = new ExcelPackage(file))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets["Sample"];
                ExcelRangeBase cell = sheet.Cells[sheet.Dimension.Address].First(c => c.Text == "Supply diffuser SD");
                cell.Value = "Supply diffuser SD, white";
                package.Save();
            }
            ImportResult edited = Import(file);
            BaseElementChangesModel change = Assert.Single(edited.ProductAttributeChangeModels);
            Assert.Equal("SD", change.BaseElement.ID);
            Assert.Equal("Description_en_GB", Assert.Single(change.ChangedAttributes).Key);
        }

        [Fact]
        public void Importing_a_missing_sheet_gives_no_changes_and_no_return_code()
        {
            ImportResult result = Import(new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx")));

            Assert.Equal(0, result.ReturnCode);
            Assert.Empty(result.ProductAttributeChangeModels);
        }
    }
}
