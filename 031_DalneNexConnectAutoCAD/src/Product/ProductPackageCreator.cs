/*
 * Turns a product data set into an AirDevicePackage: each entry's ClassID decides whether it
 * becomes an air device with outdoor fields, an air device with exhaust fields, or the roof inlet,
 * and entries with any other ClassID are skipped. Two private builders map one product data entry
 * to an AirDevice or a RoofInlet, using the same ID and product-code rules.
 */
using System.Linq;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using DalneNex.Connect.AutoCAD.Extensions;
using RenriRix.Data;
using RenriRix.Data.Cloud;
using System.Collections.Generic;

namespace DalneNex.Connect.AutoCAD.Product
{
    public static class ProductPackageCreator
    {
        public static AirDevicePackage CreateAirDevicePackage(ProductDataSet productDataSet)
        {
            // The package's user code comes from the first entry only, so an empty ProductDataList
            // makes First throw.
            var userCode = productDataSet.ProductDataList.First().AdditionalData.UserCode;

            var package = new AirDevicePackage()
            {
                Devices = new List<AirDevice>(),
                UserCode = userCode
            };

            // Single-valued fields are overwritten by each matching entry: HeightLevel comes from
            // the last device entry of either class, and each airflow, system ID and the Inlet
            // from the last entry of its own class.
            foreach (var productData in productDataSet.ProductDataList)
            {
                switch (productData.ClassID)
                {
                    case 4476737:

                        package.Devices.Add(CreateAirDeviceForPackage(productData));
                        package.HeightLevel = productData.AdditionalData.Position.Height;
                        package.OutdoorAirflow = productData.AdditionalData.VentilationData.AirFlow;
                        package.OutdoorSystemID = productData.AdditionalData.VentilationData.SystemData.Id;
                        // continue moves straight to the next product and works like break here,
                        // because nothing follows the switch inside the loop.
                        continue;

                    case 5784897:
                        package.Devices.Add(CreateAirDeviceForPackage(productData));
                        package.HeightLevel = productData.AdditionalData.Position.Height;
                        package.ExhaustAirflow = productData.AdditionalData.VentilationData.AirFlow;
                        package.ExhaustSystemID = productData.AdditionalData.VentilationData.SystemData.Id;
                        continue;

                    case 5724225:
                        package.Inlet = CreateRoofDuctForPackage(productData);
                        package.InletUserCode = productData.AdditionalData.UserCode;
                        continue;
                }
            }

            return package;
        }

        private static RoofInlet CreateRoofDuctForPackage(ProductData productData)
        {
            // A variant insert is identified by its VariantID and any other entry by its
            // ProductID, while the nested Variant carries VariantID either way.
            var mainProductID = productData.IsVariantInsert ? productData.VariantID : productData.ProductID;

            var roofInlet = new RoofInlet()
            {
                ID = mainProductID,
                Class = productData.ClassName,
                ProductCodes = new System.Collections.Generic.List<ProductCode>()
                {
                    new ProductCode()
                    {
                        // The product code and the variant code are each wrapped in a one-element
                        // list under the area "ALL".
                        Area = "ALL",
                        Value = productData.ProductCode
                    }
                },
                QpdMemoryStream = productData.QpdStream,
                Variant = new ProductVariant()
                {
                    ID = productData.VariantID,
                    ProductCodes = new System.Collections.Generic.List<ProductCode>()
                    {
                        new ProductCode()
                        {
                            Area = "ALL",
                            Value = productData.VariantCode
                        }
                    }
                }
            };

            return roofInlet;
        }

        private static AirDevice CreateAirDeviceForPackage(ProductData productData)
        {
            // Uses the same ID choice as the roof inlet, and the device also gets exactly one
            // variant, which carries the entry's airflow.
            var mainProductID = productData.IsVariantInsert ? productData.VariantID : productData.ProductID;

            var airDevice = new AirDevice()
            {
                ID = mainProductID,
                Class = productData.ClassName,
                ProductCodes = new System.Collections.Generic.List<ProductCode>()
                {
                    new ProductCode()
                    {
                        Area = "ALL",
                        Value = productData.ProductCode
                    }
                },
                QpdMemoryStream = productData.QpdStream,
                Variants = new System.Collections.Generic.List<AirDeviceVariant>()
                {
                    new AirDeviceVariant()
                    {
                        ID = productData.VariantID,
                        ProductCodes = new System.Collections.Generic.List<ProductCode>()
                        {
                            new ProductCode()
                            {
                                Area = "ALL",
                                Value = productData.VariantCode
                            }
                        },
                        AirFlow = productData.AdditionalData.VentilationData.AirFlow
                    }
                }
            };

            return airDevice;
        }
    }
}
