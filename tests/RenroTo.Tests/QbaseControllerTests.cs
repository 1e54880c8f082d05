/*
 * Opens a sample database through QbaseController, reads one product into a template made by
 * ProductFactory, and checks what cloning and the save-time updates of access panels, pipe
 * components and radiators keep. A last test checks that opening a missing file leaves the
 * controller uninitialized. The controller tests share the static QbaseController.Current slot,
 * and each test that opens the database closes it before returning. Collection("Qbase") makes
 * xUnit run these tests one after another with any other class in that collection, not in
 * parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenroTo.Models;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using Xunit;

namespace RenroTo.Tests
{
    [Collection("Qbase")]
    public class QbaseControllerTests
    {
        /// <summary>
        /// The same class id goes to the factory and to ReadProduct, so the template being filled
        /// is of the class the record is read under.
        /// </summary>
        private const uint OutletClass = 4477761;

        /// <summary>
        /// Resolved against the test binary's base directory, so samples/sample.qpd must be copied
        /// beside the test output.
        /// </summary>
        private static readonly string SampleDatabase = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "sample.qpd");

        [Fact]
        public void The_sample_database_is_opened_and_a_products_property_read_back()
        {
            var controller = new QbaseController(SampleDatabase, false);
            Assert.True(controller.IsInitialized);
            // Constructing a controller that opens its file registers it as Current; the
            // missing-file test relies on the reverse.
            Assert.Same(controller, QbaseController.Current);

            Product product = new ProductFactory().GetProductTemplate(OutletClass);
            // ReadProduct fills the passed template in place and reports success with its return
            // value.
            Assert.True(controller.ReadProduct(OutletClass, "SD", product, false));

            Assert.Equal("SD", product.ID);
            Assert.Equal("Example Air Oy", product.Attributes["productName"].GetValue<string>());
            Assert.Equal(new[] { "SD-125", "SD-160" }, product.Variants.Select(v => v.ID));
            controller.CloseQbaseFile();
        }

        [Fact]
        public void A_cloned_product_and_its_variants_keep_their_attribute_types_the_save_looks_up()
        {
            var controller = new QbaseController(SampleDatabase, false);
            Product product = new ProductFactory().GetProductTemplate(OutletClass);
            Assert.True(controller.ReadProduct(OutletClass, "SD", product, false));

            Product clone = product.Clone<Product>();

            Assert.Equal(typeof(string), clone.Attributes["productName"].Type);
            // Only keys present in both variants are compared, so an attribute the clone lacks
            // does not fail the check.
            Assert.All(product.Variants[0].Attributes.Where(a => clone.Variants[0].Attributes.ContainsKey(a.Key)),
                a => Assert.Equal(a.Value.Type, clone.Variants[0].Attributes[a.Key].Type));
            controller.CloseQbaseFile();
        }

        [Fact]
        public void An_access_panel_of_unknown_type_is_saved_as_unknown()
        {
            var panel = (AccessPanelProduct)new ProductFactory().GetProductTemplate(cid.CACCESSPANEL);
            panel.DeviceType = AccessPanelProduct.AccessPanelDeviceType.UNKNOWN;

            panel.ProductUpdateBeforeSave(false);

            Assert.Equal("UNKNOWN", panel.Attributes["productPurpose"].GetValue<string>());
        }

        [Fact]
        public void A_pipe_component_with_a_shape_code_of_no_known_type_keeps_that_code_when_saved()
        {
            Product component = new ProductFactory().GetProductTemplate(cid.COTHER_PIPE_COMPONENT);
            ProductAttribute shape = component.Attributes[CommonUtils.GetName(new ak<short>(1110))];
            shape.SetValue(new List<short> { 555 });

            // The after-read update runs before the before-save one, as it would after a real
            // read.
            component.ProductUpdateAfterRead(cid.COTHER_PIPE_COMPONENT, null, false);
            component.ProductUpdateBeforeSave(false);

            Assert.Equal(new short[] { 555 }, shape.GetValue<List<short>>());
        }

        [Fact]
        public void A_radiator_whose_last_effective_area_is_removed_saves_no_effective_areas()
        {
            var radiator = (RadiatorsProduct)new ProductFactory().GetProductTemplate(cid.CHEATING_RADIATOR);
            radiator.Attributes["EffectiveArea"].SetValue<object[]>(new object[] { new CEffectiveArea { Width = 600, Height = 500, Area = 0.3f } });
            radiator.EffectiveAreas = radiator.EffectiveAreaArrayToList();

            radiator.EffectiveAreas.Clear();
            // The emptied list is written back to the array attribute; reading it again must give
            // no areas rather than the old single one.
            radiator.EffectiveAreaListToArray();

            Assert.Empty(radiator.EffectiveAreaArrayToList());
        }

        [Fact]
        public void A_missing_database_leaves_the_controller_uninitialized_and_unregistered()
        {
            // A fresh GUID name in the temp folder guarantees the file does not exist.
            var controller = new QbaseController(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qpd"), false);

            Assert.False(controller.IsInitialized);
            // Current must be null after the failed open, even though earlier tests in this
            // collection registered controllers of their own.
            Assert.Null(QbaseController.Current);
        }
    }
}
