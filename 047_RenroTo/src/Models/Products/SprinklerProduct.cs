/*
 * Sets up sprinkler products. Reading refreshes dimensions from model parameters and rebuilds a
 * fixed two-entry installation list. Creation writes the model's allowed installation codes into
 * the InstallationDef attribute. Saving writes dimensions back, then copies the duct connection
 * port's size into Dim_D. Exclude codes and cloning follow the same shape as the other product
 * types.
 */
using Qdraw;
using RenroTo.Utils;
using RenroTo.Utils.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Interfaces.TJs;
using RenroTo.Utils.Enums;
using RenroTo.Validators;
using RenroTo.Interfaces.QMI;
using RenroTo.Models.Qmd.Validators;
using RenroTo.Interfaces;

namespace RenroTo.Models.Products
{
    public class SprinklerProduct : Product
    {
        public List<InstallationDef> InstallationDefList { get; set; }
        public override void ProductUpdateAfterRead(uint classId, QbaseHandlers.QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            // Each read replaces InstallationDefList with two entries, Ceiling/Up and Wall/Back,
            // before the base read handling runs.
            UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
            InstallationDefList = new List<InstallationDef>();
            InstallationDef Def = new InstallationDef();
            Def.Location = "Ceiling";
            Def.DuctDirection = "Up";
            InstallationDefList.Add(Def);
            Def = new InstallationDef();
            Def.Location = "Wall";
            Def.DuctDirection = "Back";
            InstallationDefList.Add(Def);
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseHandlers.QbaseController qbaseController)
        {
            // GetModelsAllowedInstallations is a lazy iterator, so Count() runs it once and
            // SetInstallationDefinitions runs it again, each time asking the model for its
            // connection points.
            var installations = this.GetModelsAllowedInstallations();

            // When the model yields no codes, InstallationDef keeps whatever value it already had.
            if (installations == null || installations.Count() == 0)
                return;

            SetInstallationDefinitions(installations);
        }

        /// <summary>
        /// Asks the model for connection points, passing the ceiling and float ids, and maps each
        /// point's id to a code: ceiling gives CU, back gives WB and float gives FD. Any other id
        /// yields nothing, and a null result gives an empty sequence.
        /// </summary>
        public IEnumerable<string> GetModelsAllowedInstallations()
        {
            var connectionPoints = GetConnectionPointsFromModel((int)CQmdConnectionPoint.enumConnectionId.ConnectionIdCeiling, (int)CQmdConnectionPoint.enumConnectionId.ConnectionIdFloat);
            if (connectionPoints == null)
                connectionPoints = new CQmdConnectionPoint[] { };

            foreach (var connPoint in connectionPoints)
            {
                switch ((CQmdConnectionPoint.enumConnectionId)connPoint.connectionId())
                {
                    case CQmdConnectionPoint.enumConnectionId.ConnectionIdCeiling: yield return "CU"; break;
                    case CQmdConnectionPoint.enumConnectionId.ConnectionIdBack: yield return "WB"; break;
                    case CQmdConnectionPoint.enumConnectionId.ConnectionIdFloat: yield return "FD"; break;
                }
            }

        }

        public void SetInstallationDefinitions(IEnumerable<string> defs)
        {
            // Codes are joined with commas, so CU followed by FD becomes "CU,FD".
            var defValue = string.Join(",", defs);
            Attributes["InstallationDef"].SetValue(defValue);
        }

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            // Dimensions are written to model parameters first, then Dim_D is taken from the
            // ports, and the base save runs last.
            UpdateQmodelParamsFromDimensions();
            UpdateDForDiameter();
            base.ProductUpdateBeforeSave(updateVersion);
        }
        public override void HandleExcludeApplication(string exclude = "")
        {
            if (exclude.Equals(string.Empty))
            {
                if (IsLodOnly)
                    base.HandleExcludeApplication("MC182,MRV182");
                else
                    base.HandleExcludeApplication("MC141,MRV141");
            }
            else
                base.HandleExcludeApplication(exclude);
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            return base.Clone<SprinklerProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }

        #region Private methods

        private void UpdateDForDiameter()
        {
            // Reads the ports at current dimensions and takes the first duct connection port. Of
            // its three size values, only the middle one is kept, as the single Dim_D entry; sizes
            // (x, 100, z) give Dim_D [100].
            var connPorts = this.GetConnectionPortsWithCurrentDimensions();
            if (connPorts != null)
            {
                var connectionPort = connPorts.FirstOrDefault(cp => cp.connectionId() == (int)CQmdConnectionPort.enumConnectionId.ConnectionIdDuctConnection);
                if (connectionPort != null)
                {
                    short ignored = 0, sideB = 0, ignored2 = 0;
                    connectionPort.getConnectionSize(ref ignored, ref sideB, ref ignored2);

                    ProductAttribute attributeD;
                    TryGetAttribute(MCDbIds.Dim_D.GetName(), out attributeD);
                    var attrValueD = new List<short>() { sideB };

                    // Dim_D is only updated when the attribute already exists; a missing port or
                    // attribute leaves it as it was.
                    if (attributeD != null)
                    {
                        attributeD.SetValue(attrValueD);
                        SetAttribute<List<short>>(MCDbIds.Dim_D.GetName(), attributeD);
                    }
                }
            }
            else
            {
                //Not good, but at least we get the program running
                var errHandler = new ErrorHandler();
                // A null port list only records a fatal error on a new ErrorHandler; the method
                // then returns without touching Dim_D.
                errHandler.AddFatalError(new PException("Connection ports not found"));
            }

        }

        #endregion
    }
}
