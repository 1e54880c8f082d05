using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System.Collections.Generic;

namespace RenroTo.Models.Products
{
    /// <summary>
    /// This product class is for shunt components
    /// </summary>
    public class ShuntProduct : Product
    {
        /// <summary>
        /// Handles the excludeApplication attribute
        /// </summary>
        /// <param name="exclude"></param>
        public override void HandleExcludeApplication(string exclude = "")
        {
            // An empty exclude string selects the class default; any other value passes through.
            if (exclude.Equals(string.Empty))
            {
                if (IsLodOnly == true)
                {
                    base.HandleExcludeApplication("MC182,MRV182");
                }
                else
                {
                    // The non-LOD default excludes MRV182 together with MC151.
                    base.HandleExcludeApplication("MRV182,MC151");
                }
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        /// <summary>
        /// Product initializations when opening the product in HardCodeProduct.cs, needed since we need
        /// to set the pipeconnectioninfo based on the dimensions of the product such as the diameter.
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="qbaseController"></param>
        /// <param name="isCreateMissingQmodelParams"></param>
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            // Dimensions are loaded from the qmodel params first so the DN update reads ports with
            // the current dimensions.
            UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
            UpdateDNForPipeConnectionInfo();

            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        /// <summary>
        /// Updates the product before the product is saved
        /// </summary>
        /// <param name="updateVersion"></param>
        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            UpdateQmodelParamsFromDimensions();
            // The DN update runs after the params are written so stored sizes match what will be
            // saved.
            UpdateDNForPipeConnectionInfo();

            base.ProductUpdateBeforeSave(updateVersion);
        }

        /// <summary>
        /// Initializes the pipeConnectionInfo attribute
        /// </summary>
        /// <param name="isCreatedByTemplate"></param>
        /// <param name="qbaseController"></param>
        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            // The indexer throws if the product has no qpdPipeConnectionInfo key; existing info is
            // never overwritten.
            if (Attributes["qpdPipeConnectionInfo"].GetValue<object[]>() == null)
            {
                // Four connections in two pairs: 301/302 under sub-item 101 and 303/304 under
                // sub-item 201, each pair with its own function IDs.
                QpdPipeConnectionInfo info1 = new QpdPipeConnectionInfo() { connId = 301, functionId = 10, subItemId = 101 };
                QpdPipeConnectionInfo info2 = new QpdPipeConnectionInfo() { connId = 302, functionId = 11, subItemId = 101 };
                QpdPipeConnectionInfo info3 = new QpdPipeConnectionInfo() { connId = 303, functionId = 20, subItemId = 201 };
                QpdPipeConnectionInfo info4 = new QpdPipeConnectionInfo() { connId = 304, functionId = 21, subItemId = 201 };

                object[] pipeConnectionInfo = new object[] { info1, info2, info3, info4 };
                ProductAttribute pipeConnectionAttribute = new ProductAttribute();
                pipeConnectionAttribute.SetValue<object[]>(pipeConnectionInfo);
                SetAttribute<object[]>(CommonUtils.GetName(new { pipeConnectionInfo = (short)1695 }), pipeConnectionAttribute);
            }
        }

        /// <summary>
        /// Updates the dn in the qpd pipe connection info attribute based on the dimensions of the product
        /// </summary>
        public void UpdateDNForPipeConnectionInfo()
        {
            // Without dimensions the stored DN values stay as they are.
            if (Dimensions != null)
            {
                ProductAttribute pipeConnectionAttribute;
                // The lookup result is not checked, so a missing attribute gives a null reference
                // on the next access.
                TryGetAttribute(CommonUtils.GetName(new { pipeConnectionInfo = (short)1695 }), out pipeConnectionAttribute);
                List<Models.OverridedMagiQpd.QpdPipeConnectionInfo> connectionPortInfos = new List<Models.OverridedMagiQpd.QpdPipeConnectionInfo>();

                object[] values = pipeConnectionAttribute.GetValue<object[]>();
                if (values != null)
                {
                    foreach (object value in values)
                    {
                        // Every stored entry must be a QpdPipeConnectionInfo, or this cast throws
                        // InvalidCastException.
                        connectionPortInfos.Add((Models.OverridedMagiQpd.QpdPipeConnectionInfo)value);
                    }

                    Qdraw.CQmdConnectionPort[] connectionPorts = this.GetConnectionPortsWithCurrentDimensions();
                    if (connectionPorts != null)
                    {
                        foreach (Qdraw.CQmdConnectionPort port in connectionPorts)
                        {
                            short connectionID = 0, connectionSize = 0, connectionFunction = 0;
                            port.getConnectionSize(ref connectionID, ref connectionSize, ref connectionFunction);

                            foreach (Models.OverridedMagiQpd.QpdPipeConnectionInfo info in connectionPortInfos)
                            {
                                if (info.connId == port.connectionId())
                                {
                                    // Every info whose connId equals the port's connection ID
                                    // takes that port's size as its DN; infos with no matching
                                    // port keep their old DN.
                                    info.dn = connectionSize;
                                }
                            }
                        }

                        if (connectionPortInfos.Count > 0)
                        {
                            pipeConnectionAttribute.SetValue<object[]>(connectionPortInfos.ToArray());
                            SetAttribute<object[]>(CommonUtils.GetName(new { pipeConnectionInfo = (short)1695 }), pipeConnectionAttribute);
                        }
                    }
                    else
                    {
                        // Missing ports are reported as a fatal error instead of writing DNs.
                        ErrorHandler errorHandler = new ErrorHandler();
                        errorHandler.AddFatalError(new PException("Connection ports not found"));
                    }
                }
            }
        }

        #region Cloning

        /// <summary>
        /// Clones the product as a shunt product
        /// </summary>
        /// <typeparam name="T">The product type calling this function</typeparam>
        /// <param name="selectedAttributes">List of attributes that will be cloned</param>
        /// <param name="cloneClassID">the classID from catalog</param>
        /// <returns>The cloned product</returns>
        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null,
            List<Dataset> selectedDatasets = null)
        {
            // Always clones as a shunt, ignoring the class ID apart from passing it on.
            return base.Clone<ShuntProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }

        #endregion Cloning
    }
}
