/*
 * Sets a fixed behaviour list on mixing valves whose model ports 301 and 302 meet at a right
 * angle. This happens both on creation and before every save. An empty exclusion argument selects
 * a fixed default list. Cloning picks a concrete product type from the target class id.
 */
using System.Collections.Generic;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using Qdraw;
using MC4;

namespace RenroTo.Models.Products
{
    public class MixingValveProduct : PipingProduct
    {
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            // The behaviour is applied before the base save, so the saved attributes include it.
            SetBehaviour();
            base.ProductUpdateBeforeSave(updateVersion);
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            if (exclude.Equals(string.Empty))
            {
                base.HandleExcludeApplication("MC212,MRV201");
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            // Creation does nothing beyond the right-angle behaviour rule.
            SetBehaviour();
        }

        private void SetBehaviour()
        {
            // Models without a right angle, or without two connection points, leave the behaviour
            // attribute unchanged; a missing attribute is skipped by the null-conditional call.
            if (IsPipeAngle90Degrees())
            {
                TryGetAttribute(eaid.eaidBehaviour_LOV_.GetMCName(), out ProductAttribute behaviourAttribute);
                behaviourAttribute?.SetValue(new List<long>() { 108004, 101301, 101302, 101201, 101202, 103006, 107001, 109001 });
            }
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            // Maps the target class id to a product type. The radiator and handling valve ids both
            // give RadiatorValveProduct, and a null or unlisted id falls back to
            // MixingValveProduct.
            switch (cloneClassID)
            {
                case cid.COTHER_PIPE_COMPONENT:
                    return base.Clone<OtherPipeComponentProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                case cid.COTHERVALVE:
                    return base.Clone<OtherValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                case cid.CRADIATOR_VALVE:
                    return base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                case cid.CHANDLING_VALVE:
                    return base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                case cid.CSTOPVALVE:
                    return base.Clone<StopValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                case cid.CBALANCE_VALVE:
                    return base.Clone<BalancingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                case cid.CTHREEPORTVALVE:
                    return base.Clone<ThreePortValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                case cid.CMIXINGVALVE:
                    return base.Clone<MixingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                default:
                    return base.Clone<MixingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
            }
        }
    }
}
