/*
 * Inserts one product by running a command in the AutoCAD document that was active when this
 * object was built. The discipline flags choose the command name and the product id, and the
 * product file path is passed as an argument. After the command, the file's presence decides
 * whether the run counts as cancelled. The outcome is written back onto the ProductData as its
 * insert state and API result, and the temporary file is removed.
 */
using System;
using System.IO;

using RenriRix;
using RenriRix.Data;
using RenriRix.Data.Cloud;
using RenriRix.Enums;


using DalneNex.Connect.Common;
using static DalneNex.Connect.Common.Resources;

namespace DalneNex.Connect.AutoCAD
{
    public class BelviLixProductDialog
    {
        // this is an instance from the autocad application
        private readonly Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDoc;
        private ApplicationSettings settings;
        private ProductData productData;
        private string qpdFile;
        private bool isHPV = false;
        private bool isMCE = false;

        public BelviLixProductDialog(ApplicationSettings settings, ProductData productData, string qpdFile, bool isHpv, bool isMce)
        {
            this.settings = settings;
            // Captured once here, so switching documents later does not redirect the command.
            this.mdiActiveDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            this.productData = productData;
            this.qpdFile = qpdFile;
            this.isHPV = isHpv;
            this.isMCE = isMce;
        }

        public bool Insert()
        {
            bool result;

            try
            {
                string command = string.Empty;
                string productType = string.Empty;
                this.productData.InsertState = InsertState.InsertServicesMissing;

                // HPV is tested before MCE, so a product flagged as both takes the HPV command;
                // with neither flag set, command stays empty and nothing is sent.
                if (this.isHPV)
                {
                    productType = this.productData.IsVariantInsert ? productData.VariantID : productData.ProductID;
                    // CreateInstanceToDrawing chooses between the two command names; an HPV
                    // variant insert passes the variant id, otherwise the product id.
                    command = this.productData.CreateInstanceToDrawing ? @"-MAGIINSTALLNEWPRODUCT" : @"-MAGIIMPPROD";
                }
                else if (this.isMCE)
                {
                    productType = productData.VariantID;
                    command = this.productData.CreateInstanceToDrawing ? @"-MEINSTALLNEWPRODUCT" : @"-MEIMPPROD";
                }

                if (!string.IsNullOrEmpty(command))
                {
                    this.mdiActiveDoc.Editor.Command(command, qpdFile, productData.ClassName, productType);
                }

                // A file that still exists after the command counts as a cancellation; this also
                // applies when no command ran, so a file left in place then reports UserCanceled.
                var canceled = File.Exists(qpdFile);

                productData.IsCancelled = canceled;
                productData.InsertToDatasetResult = canceled ? BelviLixApiResultType.UserCanceled : BelviLixApiResultType.Success;
                result = !canceled;

                productData.InsertState = productData.IsCancelled ? InsertState.InsertCancelled : InsertState.InsertFinished;
                // Reached only on the normal path; after an exception the temporary file is left
                // where it is.
                GenericUtils.DeleteTempFile(qpdFile);
            }
            catch (Exception ex)
            {
                // Any exception reports UnexpectedError and the cancelled state; the message
                // prefix follows the same HPV, then MCE, order as the command choice.
                result = false;
                productData.InsertState = InsertState.InsertCancelled;
                productData.InsertToDatasetResult = BelviLixApiResultType.UnexpectedError;
                if (this.isHPV)
                {
                    ErrorUtils.ShowErrorMessage(string.Format("{0} {1}", Resources.ErrorToAddProductToEPJ, ex.Message));
                }
                else if (this.isMCE)
                {
                    ErrorUtils.ShowErrorMessage(string.Format("{0} {1}", Resources.ErrorToAddProductToMEP, ex.Message));
                }
                else
                {
                    ErrorUtils.ShowErrorMessage(string.Format("{0} {1}", Resources.ErrorToAddProduct, ex.Message));
                }
            }

            return result;
        }
    }
}
