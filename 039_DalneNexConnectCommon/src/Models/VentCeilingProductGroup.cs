/*
 * Builds a group of ventilation ceiling products from a product data set. Each ProductData entry
 * becomes one VentilationCeilingProduct whose fields are read from the entry's JSON CustomData,
 * plus the entry's class name and the supplied manufacturer name. Once every entry is converted,
 * each product receives the list of products sharing its ModuleName and QmodelParams. Height
 * levels, the selected system and the info-text flag are set by callers afterwards.
 */
using BelviLix.Plugins;
using RenriRix.Data;
using RenriRix.Data.Cloud;
using RenriRix.Utils.QPD;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows;

namespace DalneNex.Connect.Common.Models
{
    public class VentCeilingProductGroup
    {
        public bool CreateInfoText { get; set; } = false;
        public BelviLixProjectSystem SelectedSystem { get; set; }
        public double TopHeightLevel { get; set; }
        public double BottomHeightLevel { get; set; }
        public bool AttachProducts { get; set; } = false;

        /// <summary>
        /// Filled only by the constructor; sibling lists are computed once there and are not
        /// refreshed if this list is changed later.
        /// </summary>
        public List<VentilationCeilingProduct> CeilingProducts = new List<VentilationCeilingProduct>();

        public VentCeilingProductGroup(ProductDataSet productDataSet, string manufacturerName)
        {
            // A null data set gives an empty group, and FillSiblingProducts then has nothing to
            // visit.
            if (productDataSet != null)
            {
                foreach (ProductData pd in productDataSet.ProductDataList)
                {
                    var ceilingProd = new VentilationCeilingProduct();
                    // Each product gets its own one-entry data set wrapping just its source
                    // ProductData.
                    ceilingProd.SelectionToolProductDatas = new ProductDataSet();
                    ceilingProd.SelectionToolProductDatas.ProductDataList = new List<ProductData>();
                    ceilingProd.SelectionToolProductDatas.ProductDataList.Add(pd);

                    // The template fixes the property names and types JsonConvert maps CustomData
                    // onto.
                    var custom = new
                    {
                        ModuleName = string.Empty,
                        Airflow = 0.0,
                        Width = 0.0,
                        Length = 0.0,
                        Height = 0.0,
                        ProductType = CeilingProductType.ExtractDevice,
                        InfoText = string.Empty,
                        dClasses = "dExtractType",
                        UserCode = string.Empty,
                        AttachProducts = false,
                        QmodelParams = string.Empty
                    };

                    var prodInfo = JsonConvert.DeserializeAnonymousType(pd.CustomData, custom);

                    ceilingProd.ModuleName = prodInfo.ModuleName;
                    ceilingProd.Airflow = prodInfo.Airflow;
                    ceilingProd.Width = prodInfo.Width;
                    ceilingProd.Length = prodInfo.Length;
                    ceilingProd.Height = prodInfo.Height;
                    ceilingProd.ProductType = prodInfo.ProductType;
                    ceilingProd.InfoText = prodInfo.InfoText;
                    ceilingProd.ClassName = pd.ClassName;
                    ceilingProd.ManufacturerName = manufacturerName;
                    ceilingProd.QmodelParams = prodInfo.QmodelParams;
                    ceilingProd.UserCode = prodInfo.UserCode;
                    // Set on every pass, so the group's flag ends up as the last entry's value.
                    AttachProducts = prodInfo.AttachProducts;

                    CeilingProducts.Add(ceilingProd);
                }
            }

            FillSiblingProducts();
        }

        private void FillSiblingProducts()
        {
            foreach (VentilationCeilingProduct product in CeilingProducts)
            {
                // The list includes the product itself. Example: modules A, A, B with equal
                // QmodelParams give the first two a two-item list and the third a one-item list.
                product.SiblingProducts = CeilingProducts.FindAll(prod => prod.ModuleName == product.ModuleName && prod.QmodelParams == product.QmodelParams);
            }
        }
    }
}
