// The changes of one product and of its variants.
using System.Collections.Generic;
using RenroTo.Models;

namespace MCDatabaseExcelTransferManager.TransferModels
{
    /// <summary>
    /// Keeps the product's own changes in the base members, where BaseElement holds the Product,
    /// and adds the changes of each variant.
    /// </summary>
    public class ProductChangesModel : BaseElementChangesModel
    {
        public ProductChangesModel(Product product, Dictionary<string, int> changedAttributes, int baseElementExcelRow)
            : base(product, changedAttributes, baseElementExcelRow)
        {
            // Starts empty so that variant changes can be appended without a null check.
            VariantChangesModels = new List<BaseElementChangesModel>();
        }

        public List<BaseElementChangesModel> VariantChangesModels { get; set; }
    }
}
