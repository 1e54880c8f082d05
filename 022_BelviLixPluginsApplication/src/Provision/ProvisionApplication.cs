/*
 * Inserts provision products in three stages. The service collects provisions for voids,
 * optionally just one. The connection module maps them to products. The service then inserts them
 * and returns a product code. A null or empty result at any stage ends the command silently, and a
 * derived class must set ProvisionService and ConnectionModule first.
 */
using System;
using System.Linq;
using BelviLix.Plugins.Application.ConnectionModule;
using BelviLix.Plugins.Models.Provision;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.Application.Provision
{
    /// <summary>
    ///     Implements application functionls related to provision products.
    /// </summary>
    public abstract class ProvisionApplication : BasePluginApplication
    {
        #region Protected properties

        protected static ProvisionService ProvisionService { get; set; }
        protected ProvisionConnectionModule ConnectionModule { get; set; }

        #endregion

        protected ProvisionApplication(string pluginName) : base(pluginName)
        {
        }

        /// <summary>
        ///     Inserts provision product.
        /// </summary>
        /// <param name="selectSingle">Flage to select only a single provision, default is false.</param>
        public virtual void CommandInsert(bool selectSingle = false)
        {
            ProvisionForVoids provisionForVoids = ProvisionService.GetProvisions(selectSingle);
            if (provisionForVoids == null || !provisionForVoids.Any())
            {
                return;
            }

            // The base ProvisionConnectionModule returns null, so without an override the command
            // always stops here.
            ProvisionProducts provisionProducts = ConnectionModule.InsertProvisionProduct(provisionForVoids);
            if (provisionProducts == null || !provisionProducts.Any())
            {
                return;
            }

            string insertedProductCode = ProvisionService.InsertProvisionProduct(provisionForVoids, provisionProducts);
            if (!string.IsNullOrEmpty(insertedProductCode))
            {
                // The inserted code is logged as both the requested and the inserted code, with
                // the fixed class "FireSealType" and an empty custom class.
                AddStatistics(this, BelviLix.Plugins.Statistics.Action.Inserted,
                    insertedProductCode, insertedProductCode, "FireSealType", string.Empty);
            }
        }
    }
}
