/*
 * Updates the plumbing connection port sizes before the base handling runs, both after a read and
 * before a save.
 */
using RenroTo.Models.Products;
namespace RenroTo.Models.Variants
{
    public class ExternalWellVariant : Variant
    {
        public override void VariantUpdateAfterRead()
        {
            this.UpdateConnectionPortSizesForPlumbing();
            base.VariantUpdateAfterRead();
        }
        public override void VariantUpdateBeforeSave()
        {
            this.UpdateConnectionPortSizesForPlumbing();
            base.VariantUpdateBeforeSave();
        }
    }
}
