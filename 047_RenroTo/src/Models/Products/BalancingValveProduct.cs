/*
 * Defines the balancing valve product. It records the selected valve kind, seeds the pipe angle
 * attribute of a new product whose pipe angle is 90 degrees, picks the default codes for excluding
 * applications from that kind, and clones into a product class chosen by class id. Initialization
 * sets the valve kind that the exclusion logic reads later.
 */
using System;
using System.Collections.Generic;

using RenroTo.Utils;
using RenroTo.QbaseHandlers;
using RenroTo.Models;

namespace RenroTo.Models.Products
{
    public class BalancingValveProduct : PipingProduct
    {
        /// <summary>
        /// The members carry explicit values that do not follow declaration order, so code that
        /// stores or compares them as numbers must use these values and not their position.
        /// </summary>
        public enum ValveType
        {
            BalancingValve = 20,
            AutomaticBalancingValve = 40,
            PressureIndependentValve = 30,
            ConstantPressureValve = 50
        }

        #region Properties

        public BalancingValveProduct.ValveType SelectedValveType { get; set; }

        public bool IsInterpolationAllowed { get; set; } 
        
        #endregion

        #region Overriden Methods

        /// <summary>
        /// A new product always starts as BalancingValve, and the pipe angle attribute is replaced
        /// only when IsPipeAngle90Degrees is true; neither parameter is read here.
        /// </summary>
        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            this.SelectedValveType = ValveType.BalancingValve;

            // Change the default angle values for assembled valve-actuator products
            if (this.IsPipeAngle90Degrees())
            {
                ProductAttribute pipeAngleAttribute;
                // The result of the lookup is used without a null check, so the pipe angle
                // attribute must exist whenever the angle is 90 degrees; its value is then
                // replaced with the list of eight values below.
                this.TryGetAttribute(CommonUtils.GetName(new { PipeAngle = (short)1221 }), out pipeAngleAttribute);

                // Changes Pipe Angle for selection window only
                pipeAngleAttribute.SetValue(new List<long> { 
                    108004L,
                    101301L,
                    101302L,
                    101201L,
                    101202L,
                    103006L,
                    107001L,
                    109001L
                    });
            }
        }


        /// <summary>
        /// Handles the exclude application for the balancing valves depending on the valve type.
        /// Every balancing valve.Exclude() = Default app MC152 and OEM app MRV152
        /// Every LOD only or constant pressure valve.Exclude() = Default app MC182 and OEM app MRV182
        /// </summary>
        /// <param name="exclude"></param>
        public override void HandleExcludeApplication(string exclude = "")
        {
            // An empty argument means the default codes are chosen here; any other string is
            // passed to the base unchanged. Example: with IsLodOnly false and SelectedValveType
            // AutomaticBalancingValve, the base receives "MC152,MRV152".
            if (exclude.Equals(string.Empty))
            {
                // IsLodOnly is checked first, so an LOD-only product gets the 182 codes whatever
                // its valve kind.
                if (this.IsLodOnly)
                {
                    base.HandleExcludeApplication("MC182,MRV182");
                }
                else if (this.SelectedValveType == ValveType.ConstantPressureValve)
                {
                    base.HandleExcludeApplication("MC182,MRV182");
                }
                else
                {
                    base.HandleExcludeApplication("MC152,MRV152");
                }
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        #endregion

        /// <summary>
        /// The generic argument does not pick the result type. Only cloneClassID selects the
        /// concrete class passed to the base Clone, and a null or unlisted id yields a
        /// BalancingValveProduct.
        /// </summary>
        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            Product product;

            if (cloneClassID != null)
            {
                switch (cloneClassID)
                {
                    case (uint)ClassTypes.OtherPipeComponents:
                        product = base.Clone<OtherPipeComponentProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                        break;
                    case (uint)ClassTypes.OtherValves:
                        product = base.Clone<OtherValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                        break;
                    // Both thermostatic valve class ids clone into RadiatorValveProduct.
                    case (uint)ClassTypes.ThermostaticValves:
                        product = base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                        break;
                    case (uint)ClassTypes.ThermostaticValves2:
                        product = base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                        break;
                    case (uint)ClassTypes.Stopvalves:
                        product = base.Clone<StopValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                        break;
                    case (uint)ClassTypes.BalancingValves:
                        product = base.Clone<BalancingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                        break;
                    case (uint)ClassTypes.ThreeWayValves:
                        product = base.Clone<ThreePortValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                        break;
                    case (uint)ClassTypes.MixingValve:
                        product = base.Clone<MixingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                        break;
                    default:
                        product = base.Clone<BalancingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                        break;
                }
            }
            else
            {
                product = base.Clone<BalancingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
            }

            return product;
        }
    }
}
