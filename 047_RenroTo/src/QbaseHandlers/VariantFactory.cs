/*
 * Builds Variant model objects for a product from a numeric class id and fills each one with a
 * default set of parameter slots. A private switch picks the concrete Variant subclass for the id
 * and falls back to a plain Variant. Each public method either uses that result or a variant the
 * caller passes in, attaches it to its parent Product, gives it a new 30-character hex ID, lets
 * the base factory add the common template, and then adds its own attributes. The light template
 * adds the same three device-dimension slots for every id, while the full template adds a
 * ProductLevel slot and then a class-specific set picked by a second switch. The two switches list
 * their ids separately, so an id can get a specific model in one and only the default path in the
 * other.
 */
using System;
using RenroTo.Models;
using RenroTo.Utils;
using RenroTo.Models.OverridedMagiQpd;
using System.Collections.Generic;
using RenroTo.Models.Variants;

namespace RenroTo.QbaseHandlers
{
    /// <summary>
    /// Factory for Variant elements that builds on BaseElementFactory, whose AddBaseElementTemplate
    /// and AddBaseElementLightTemplate supply the attributes common to all elements before this
    /// class adds the variant-specific ones. It keeps no state of its own, so one instance can
    /// serve any number of calls and parents.
    /// </summary>
    public class VariantFactory : BaseElementFactory
    {
        /// <summary>
        /// The constructor does nothing; all the work is done per call in the template methods
        /// below.
        /// </summary>
        public VariantFactory()
        {
        }

        /// <summary>
        /// Receives classID and creates corresponding model (Variant)
        /// </summary>
        private static Variant CreateModel(uint classId)
        {
            // Each case label in a C# switch must be a distinct constant, so no id can map to two
            // models; an id listed nowhere falls through to default and becomes a plain Variant
            // rather than raising an error.
            switch (classId)
            {
                // ventilation
                case 4408899U:
                    // The fan coil and fan models are picked by raw numeric ids here, while
                    // GetVariantTemplate chooses their attribute sets through QbaseClass enum
                    // members, so a change to one id list has to be checked against the other
                    // switch.
                    return new FanCoilVariant();
                case 4277825U:
                    return new FanVariant();
                // The four air terminal classes share one model type; in GetVariantTemplate they
                // also share the attribute block used by the damper and VAV classes below, even
                // though those get a different model type.
                case (uint)QbaseClass.AIR_TERMINAL_SUPPORTED:
                case (uint)QbaseClass.SUPPLY_AIR_SUPPORTED:
                case (uint)QbaseClass.AIR_TERMINALS_SEVERAL_DIRECTIONS:
                case (uint)QbaseClass.AIR_TERMINAL_COMPACT:
                    return new AirTerminalDevicesVariant();
                // Dampers and the VAV device get ComponentsVariant here, but their attribute set
                // in GetVariantTemplate is the same one given to the air terminals above.
                case (uint)QbaseClass.VAV_DEVICE:
                case (uint)QbaseClass.AIR_DAMPER:
                case (uint)QbaseClass.AIR_DAMPER_FD:
                case (uint)QbaseClass.AUTOMATIC_DAMPER:
                    return new ComponentsVariant();
                case (uint)QbaseClass.CLIMATE_BEAM:
                    return new ClimateBeamsVariant();
                case (uint)QbaseClass.ACCESS_PANEL:
                    return new AccessPanelVariant();
                // Ten ids map to the duct series and fittings model. None of them has its own case
                // in GetVariantTemplate, so a full template for any of them gets only the base
                // template plus ProductLevel.
                case 6242882U:
                case 6243394U:
                case 6244930U:
                case 6246210U:
                case 6246466U:
                case 6246978U:
                case 6247234U:
                case 6247490U:
                case 6248514U:
                case 6248770U:
                    {
                        return new DuctSeriesAndFittingsVariant();
                    }
                // External wells get their own model here and, in GetVariantTemplate, a single
                // connection-port-sizes slot.
                case (uint)QbaseClass.EXTERNAL_WELL:
                    return new ExternalWellVariant();
                case (uint)QbaseClass.PUMP:
                    return new PumpVariant();
                case (uint)QbaseClass.OTHER_PIPE_COMPONENTS:
                    return new OtherPipeComponentVariant();
                case (uint)QbaseClass.OTHER_VALVE:
                    return new OtherValveVariant();
                // The three-port valve and mixing valve ids each get their own model type, but
                // GetVariantTemplate adds the same four attributes to both.
                case 5649224U:
                    return new ThreePortValveVariant();
                case 5655895U:
                    return new MixingValveVariant();
                case (uint)QbaseClass.SEWER_COMPONENT:
                    {
                        return new SewerComponentVariant();
                    }
                // The stop valve and Venturi valve ids use separate model types; in the full
                // template the stop valve also gets a TurnNum slot and the Venturi valve gets
                // QvDpPoints in place of a DPCurveHnQp curve.
                case 5461576U:
                    return new StopValveVariant();
                case 5527126U:
                    return new VenturiValveVariant();
                // Both radiator valve shapes share one model. These two classes are also the only
                // ones that receive an SW slot in GetVariantLightTemplate, yet the full template
                // has no case for them and adds nothing beyond ProductLevel.
                case (uint)QbaseClass.RADIATOR_VALVE_TERMOSTATIC_ANGLE:
                case (uint)QbaseClass.RADIATOR_VALVE_TERMOSTATIC_STRAIGHT:
                    return new RadiatorValveVariant();
                case (uint)QbaseClass.BALANCING_VALVE:
                    return new BalancingValveVariant();
                case (uint)QbaseClass.GAS_VALVE:
                    return new GasValveVariant();
                // Twenty-one ids map to the pipe series model. Only 6242896U, 6242899U, 6243408U
                // and 6243411U reappear in GetVariantTemplate, where they take the parent
                // product's attributes and dimensions; the rest get the default path there.
                case 5260880U:
                case 6242896U:
                case 6242899U:
                case 6243408U:
                case 6243411U:
                case 6244944U:
                case 6244947U:
                case 6245968U:
                case 6245971U:
                case 6246224U:
                case 6246227U:
                case 6246480U:
                case 6246483U:
                case 6246992U:
                case 6246995U:
                case 6247504U:
                case 6247507U:
                case 6248528U:
                case 6248531U:
                case 6248784U:
                case 6248787U:
                    {
                        return new PipeSeriesAndFittingsVariant();
                    }
                // The two bend classes use PipingVariant; in the full template they are in the
                // group that shares the parent's attributes and dimensions.
                case (uint)QbaseClass.PIPE_PN10_PN16_BEND90:
                case (uint)QbaseClass.PIPE_PN25_1200_BEND90:
                    {
                        return new PipingVariant();
                    }
                // COMPONENT_3D is listed explicitly but gives the same plain Variant as the
                // default branch; in GetVariantTemplate it also joins the group that takes the
                // parent's attributes and dimensions.
                case (uint)QbaseClass.COMPONENT_3D:
                    {
                        return new Variant();
                    }
                // First of two id groups that both return ElectricalVariant; the 8 ids here and
                // the 14 in the later group together make up exactly the 22 ids of the electrical
                // attribute block in GetVariantTemplate.
                case 3158321U:
                case 3158577U:
                case 3158833U:
                case 3159089U:
                case 3159345U:
                case 3159601U:
                case 3160369U:
                case 3488049U:
                        {
                        return new ElectricalVariant();
                        }
                // EL_VP_A gets the simpler electrical model, and in the full template it receives
                // only 4 of the 13 attributes given to the ElectricalVariant ids.
                case (uint)QbaseClass.EL_VP_A:
                        {
                            return new SimpleElectricalVariant();
                        }
                // Thirteen ids map to the cable tray and conduit fittings model; none of them has
                // a case in GetVariantTemplate, so their full template holds only the base
                // attributes and ProductLevel.
                case 4346947U:
                case 4871235U:
                case 5395523U:
                case 5461059U:
                case 5521987U:
                case 5522243U:
                case 5524035U:
                case 5526083U:
                case 5526339U:
                case 5526595U:
                case 5657667U:
                case 5788739U:
                case 6247491U:
                        {
                            return new CableTrayAndConduitFittingsVariant();
                        }
                // Second ElectricalVariant group; it is kept separate from the first only by its
                // position in the switch, since both branches build the same type.
                case 3158579U:
                case 3158835U:
                case 3159091U:
                case 3159347U:
                case 3159603U:
                case 3159859U:
                case 3160371U:
                case 3225395U:
                case 3290931U:
                case 3356467U:
                case 3422003U:
                case 3485747U:
                case 3487027U:
                case 3487283U:
                        {
                            return new ElectricalVariant();
                        }
                // Unknown ids give a plain Variant rather than null or an exception, so both
                // template methods can go on without a null check.
                default:
                    {
                        return new Variant();
                    }
            }
        }

        /// <summary>
        /// Receives classID and returns new lightweight template with default parameters
        /// </summary>
        public Variant GetVariantLightTemplate(uint classId, Product parentProduct, dynamic variant = null)
        {
            // The variant parameter is dynamic, so when a caller passes an object, the member
            // calls below are bound at run time. An object without Parent, ID or AddAttribute
            // fails there with a runtime binder error, and the return statement fails if the
            // object cannot be converted to Variant.
            dynamic newElement = variant ?? CreateModel(classId);

            // Parent is set before the base template runs, so the base factory sees an element
            // that is already linked; a null parentProduct is stored as it is and is not checked
            // in this method.
            newElement.Parent = parentProduct;
            // Guid format "N" gives 32 hex digits with no hyphens, and Substring keeps the first
            // 30 of them. For example, 0f8fad5bd9cb469fa16570867728950e becomes
            // 0f8fad5bd9cb469fa16570867728 plus 95, which drops the final 0e. Every call makes a
            // new ID, even when the caller passes in an existing variant, so that variant loses
            // its old one.
            newElement.ID = Guid.NewGuid().ToString("N").Substring(0, 30);
            // The `as` cast gives null instead of throwing when the dynamic object is not a
            // BaseElement, so a foreign object reaches the base factory as null rather than
            // failing at this line.
            AddBaseElementLightTemplate(classId, newElement as BaseElement);
            // These three dimension slots (air, Cn and Hn) are added on every light-template call,
            // whatever the class id. The tech name stored for each slot is the short type name of
            // its data class, taken through typeof(...).Name.
            newElement.AddAttribute((short)EParameterNames.AirDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.AirDeviceDims), techName: typeof(AirDeviceDimData).Name);
            newElement.AddAttribute((short)EParameterNames.CnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CnDeviceDims), techName: typeof(CnDeviceDimData).Name);
            newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
            // Only the two radiator valve classes get the SW slot, typed List<float>. This call
            // passes type, name and tech name by position rather than by name as the lines above
            // do, with an empty tech name.
            if (classId == (uint)QbaseClass.RADIATOR_VALVE_TERMOSTATIC_ANGLE || classId == (uint)QbaseClass.RADIATOR_VALVE_TERMOSTATIC_STRAIGHT) newElement.AddAttribute((short)EParameterNames.SW, typeof(List<float>), CommonUtils.GetName(EParameterNames.SW), string.Empty);
            // The dynamic value is converted back to Variant here; for variants made by
            // CreateModel that always succeeds.
            return newElement;
        }

        /// <summary>
        /// Receives classID and returns new full template with default parameters
        /// </summary>
        public Variant GetVariantTemplate(uint classId, Product parentProduct, Variant variant = null)
        {
            // Unlike the light template, the variant parameter here is typed Variant, so any
            // mismatch is caught at compile time; a null argument falls back to the model from
            // CreateModel.
            var newElement = variant ?? CreateModel(classId);

            newElement.Parent = parentProduct;
            // Same 30-character ID scheme as the light template: the first 30 of the 32 hex digits
            // of a new GUID.
            newElement.ID = Guid.NewGuid().ToString("N").Substring(0, 30);
            // The base factory's full template runs before any class-specific attributes, so the
            // slots below are added after the common ones.
            AddBaseElementTemplate(classId, newElement);
            // ProductLevel, a float slot, is the only attribute this method adds for every class
            // id. For the group that takes the parent's attributes it is added before Attributes
            // is reassigned further down.
            newElement.AddAttribute((short)EParameterNames.ProductLevel, type: typeof(float), name: CommonUtils.GetName(EParameterNames.ProductLevel));

            // The second switch picks extra attribute slots by class id. Its id lists are separate
            // from CreateModel's, so the model type and the attribute set for an id are set in two
            // places.
            switch (classId)
            {
                // The fan coil set holds the Cn and Hn dimension slots, both pressure-drop curves,
                // port sizes, electrical connection data and the two float pressure values CnPd
                // and CnPdv.
                case (uint)QbaseClass.FAN_COIL:
                    {
                        newElement.AddAttribute((short)EParameterNames.CnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CnDeviceDims), techName: typeof(CnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.DpCurveHn, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DpCurveHn), techName: typeof(HnDpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.DpCurveCn, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DpCurveCn), techName: typeof(CnDpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CnPd, type: typeof(float), name: CommonUtils.GetName(EParameterNames.CnPd), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.CnPdv, type: typeof(float), name: CommonUtils.GetName(EParameterNames.CnPdv), techName: string.Empty);
                        break;
                    }
                // The fan holds the largest set: a fan-speed string, air dimensions, supply and
                // extract Qv/Dp point tables, four sound-power point tables, then four Koct tables
                // and four sound-point tables each for supply, extract, outdoor and exhaust,
                // followed by ports, the two use-flags and the electrical connection data.
                case (uint)QbaseClass.FAN:
                    {
                        newElement.AddAttribute((short)EParameterNames.CFanSpeed, type: typeof(string), name: CommonUtils.GetName(EParameterNames.CFanSpeed), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.AirDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.AirDeviceDims), techName: typeof(AirDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CQvDpPointsExtract, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CQvDpPointsExtract), techName: typeof(CQvDpPointsExtract).Name);
                        newElement.AddAttribute((short)EParameterNames.CQvDpPointsSupply, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CQvDpPointsSupply), techName: typeof(CQvDpPointsSupply).Name);
                        newElement.AddAttribute((short)EParameterNames.CQvDpLwPointsSupply, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CQvDpLwPointsSupply), techName: typeof(CQvDpLwPointsSupply).Name);
                        newElement.AddAttribute((short)EParameterNames.CQvDpLwPointsExtract, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CQvDpLwPointsExtract), techName: typeof(CQvDpLwPointsExtract).Name);
                        newElement.AddAttribute((short)EParameterNames.CQvDpLwPointsOutdoor, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CQvDpLwPointsOutdoor), techName: typeof(CQvDpLwPointsOutdoor).Name);
                        newElement.AddAttribute((short)EParameterNames.CQvDpLwPointsExhaust, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CQvDpLwPointsExhaust), techName: typeof(CQvDpLwPointsExhaust).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrKoctSupply, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrKoctSupply), techName: typeof(CMcrKoctSupply).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrKoctExtract, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrKoctExtract), techName: typeof(CMcrKoctExtract).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrKoctOutdoor, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrKoctOutdoor), techName: typeof(CMcrKoctOutdoor).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrKoctExhaust, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrKoctExhaust), techName: typeof(CMcrKoctExhaust).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrSoundPointsSupply, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrSoundPointsSupply), techName: typeof(CMcrSoundPointsSupply).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrSoundPointsExtract, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrSoundPointsExtract), techName: typeof(CMcrSoundPointsExtract).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrSoundPointsOutdoor, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrSoundPointsOutdoor), techName: typeof(CMcrSoundPointsOutdoor).Name);
                        // The tech name here is the Exhaust type, matching the slot, as with
                        // the three sibling lines above.
                        newElement.AddAttribute((short)EParameterNames.CMcrSoundPointsExhaust, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrSoundPointsExhaust), techName: typeof(CMcrSoundPointsExhaust).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrUseKoct, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CMcrUseKoct), techName: typeof(CMcrUseKoct).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrUseSupExtrSData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CMcrUseSupExtrSData), techName: typeof(CMcrUseSupExtrSData).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        break;
                    }
                // The climate beam set joins the water-side slots of the fan coil (Cn/Hn dims and
                // curves, CnPd, CnPdv) with the air-terminal curve and sound slots and a float
                // induction factor.
                case (uint)QbaseClass.CLIMATE_BEAM:
                    {

                        newElement.AddAttribute((short)EParameterNames.AirDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.AirDeviceDims), techName: typeof(AirDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CnDeviceDims), techName: typeof(CnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CInductionFactor, type: typeof(float), name: CommonUtils.GetName(EParameterNames.CInductionFactor), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.CnPd, type: typeof(float), name: CommonUtils.GetName(EParameterNames.CnPd), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.CnPdv, type: typeof(float), name: CommonUtils.GetName(EParameterNames.CnPdv), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.DpCurveHn, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DpCurveHn), techName: typeof(HnDpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.DpCurveCn, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DpCurveCn), techName: typeof(CnDpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.DPCurveHnQp, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DPCurveHnQp), techName: typeof(DpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalDpCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalDpCurves), techName: typeof(ADpCurves).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalLwCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalLwCurves), techName: typeof(CQvDpLwPoints).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalRegenLossCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalRegenLossCurves), techName: typeof(CadLw).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalNoiseCorrection, type: typeof(object), name: CommonUtils.GetName(EParameterNames.AirTerminalNoiseCorrection), techName: typeof(CdLw).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrKoctSupply, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrKoctSupply), techName: typeof(CMcrKoctSupply).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrSoundPointsSupply, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrSoundPointsSupply), techName: typeof(CMcrSoundPointsSupply).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrUseKoct, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CMcrUseKoct), techName: typeof(CMcrUseKoct).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrUseSupExtrSData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CMcrUseSupExtrSData), techName: typeof(CMcrUseSupExtrSData).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);

                        break;
                    }
                // Air terminals, dampers and the VAV device all share this block even though
                // CreateModel gives them two different model types. Besides the air curves and
                // sound slots it adds qAmin, the string slots tWaterNorm and RemarksAndWarnings,
                // and DyprClTab_DDipm.
                case (uint)QbaseClass.AIR_TERMINAL_SUPPORTED:
                case (uint)QbaseClass.SUPPLY_AIR_SUPPORTED:
                case (uint)QbaseClass.AIR_TERMINALS_SEVERAL_DIRECTIONS:
                case (uint)QbaseClass.AIR_TERMINAL_COMPACT:
                case (uint)QbaseClass.VAV_DEVICE:
                case (uint)QbaseClass.AIR_DAMPER:
                case (uint)QbaseClass.AIR_DAMPER_FD:
                case (uint)QbaseClass.AUTOMATIC_DAMPER:
                    {

                        newElement.AddAttribute((short)EParameterNames.AirDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.AirDeviceDims), techName: typeof(AirDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.DPCurveHnQp, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DPCurveHnQp), techName: typeof(DpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.QvDpPoints, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.QvDpPoints), techName: typeof(QvDpPoints).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalDpCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalDpCurves), techName: typeof(ADpCurves).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalLwCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalLwCurves), techName: typeof(CQvDpLwPoints).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalRegenLossCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalRegenLossCurves), techName: typeof(CadLw).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalNoiseCorrection, type: typeof(object), name: CommonUtils.GetName(EParameterNames.AirTerminalNoiseCorrection), techName: typeof(CdLw).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrKoctSupply, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrKoctSupply), techName: typeof(CMcrKoctSupply).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrSoundPointsSupply, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CMcrSoundPointsSupply), techName: typeof(CMcrSoundPointsSupply).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrUseKoct, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CMcrUseKoct), techName: typeof(CMcrUseKoct).Name);
                        newElement.AddAttribute((short)EParameterNames.CMcrUseSupExtrSData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CMcrUseSupExtrSData), techName: typeof(CMcrUseSupExtrSData).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CInductionFactor, type: typeof(float), name: CommonUtils.GetName(EParameterNames.CInductionFactor), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.qAmin, type: typeof(float), name: CommonUtils.GetName(EParameterNames.qAmin), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.tWaterNorm, type: typeof(string), name: CommonUtils.GetName(EParameterNames.tWaterNorm), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.RemarksAndWarnings, type: typeof(string), name: CommonUtils.GetName(EParameterNames.RemarksAndWarnings), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.DyprClTab_DDipm, type: typeof(string), name: CommonUtils.GetName(EParameterNames.DyprClTab_DDipm), techName: string.Empty);

                        break;
                    }
                // Access panels get a TurnNum list of shorts and the air device dimensions.
                case (uint)QbaseClass.ACCESS_PANEL:
                    {
                        newElement.AddAttribute((short)EParameterNames.TurnNum, type: typeof(List<short>), name: CommonUtils.GetName(EParameterNames.TurnNum), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.AirDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.AirDeviceDims), techName: typeof(AirDeviceDimData).Name);
                        break;
                    }
                // The pump gets both a generic QvDpPoints table and a pump-specific QvDpPointsPump
                // table, along with the air-terminal DP curve slot, ports and electrical data.
                case (uint)QbaseClass.PUMP:
                    {
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.QvDpPoints, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.QvDpPoints), techName: typeof(QvDpPoints).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalDpCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalDpCurves), techName: typeof(ADpCurves).Name);
                        newElement.AddAttribute((short)EParameterNames.QvDpPointsPump, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.QvDpPointsPump), techName: typeof(QvDpPointsPump).Name);
                        break;
                    }
                // External wells hold a single extra slot, the connection port sizes.
                case (uint)QbaseClass.EXTERNAL_WELL:
                    {
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        break;
                    }
                // This group adds no slots of its own. Among its ids, only the two bends,
                // COMPONENT_3D and the four pipe-series ids also appear in CreateModel; the other
                // seven get a plain Variant there.
                case 4342852U:
                case 4477527U:
                case 4478807U:
                case (uint)QbaseClass.PIPE_PN10_PN16_BEND90:
                case (uint)QbaseClass.PIPE_PN25_1200_BEND90:
                case (uint)QbaseClass.COMPONENT_3D:
                case 5392456U:
                case 5460808U:
                case 5591880U:
                case 5719635U:
                case 6242896U:
                case 6242899U:
                case 6243408U:
                case 6243411U:
                    {
                        // Here the variant takes the parent product's own Attributes and
                        // Dimensions values by assignment, and no items are copied in this code; a
                        // null parentProduct throws at this line, whereas other paths only store
                        // the null Parent.
                        newElement.Attributes = parentProduct.Attributes;
                        // Dimensions is taken from the parent in the same way as Attributes, so
                        // both values come from the same product.
                        newElement.Dimensions = parentProduct.Dimensions;
                        break;
                    }
                // Other pipe components get the same five slots as OTHER_VALVE below (TurnNum, Hn
                // dims, DPCurveHnQp curve, ports, electrical data), only in a different order.
                case (uint)QbaseClass.OTHER_PIPE_COMPONENTS:
                    {
                        newElement.AddAttribute((short)EParameterNames.TurnNum, type: typeof(List<short>), name: CommonUtils.GetName(EParameterNames.TurnNum), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.DPCurveHnQp, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DPCurveHnQp), techName: typeof(DpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        break;
                    }
                // Same five slots as the other-pipe-components case, with electrical data added
                // before the port sizes.
                case (uint)QbaseClass.OTHER_VALVE:
                    {
                        newElement.AddAttribute((short)EParameterNames.TurnNum, type: typeof(List<short>), name: CommonUtils.GetName(EParameterNames.TurnNum), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.DPCurveHnQp, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DPCurveHnQp), techName: typeof(DpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        break;
                    }
                // The three-port valve and the mixing valve case below add the same four slots in
                // the same order: Hn dims, DPCurveHnQp curve, electrical data and ports.
                case 5649224U:
                    {
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.DPCurveHnQp, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DPCurveHnQp), techName: typeof(DpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        break;
                    }
                // Identical to the three-port valve block above, although CreateModel builds a
                // different model type for this id.
                case 5655895U:
                    {
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.DPCurveHnQp, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DPCurveHnQp), techName: typeof(DpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        break;
                    }
                // The stop valve repeats the four three-port valve slots and adds a TurnNum list
                // after them.
                case 5461576U:
                    {
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.DPCurveHnQp, type: typeof(object), name: CommonUtils.GetName(EParameterNames.DPCurveHnQp), techName: typeof(DpCurve).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.TurnNum, type: typeof(List<short>), name: CommonUtils.GetName(EParameterNames.TurnNum), techName: string.Empty);
                        break;
                    }
                // The Venturi valve has no DPCurveHnQp curve and instead ends with a QvDpPoints
                // table.
                case 5527126U:
                    {
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.QvDpPoints, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.QvDpPoints), techName: typeof(QvDpPoints).Name);
                        break;
                    }
                // This id has no case in CreateModel, so it arrives here as a plain Variant; it
                // gets the Hn dims, the ADpCurves table, electrical data, ports, an SW list and
                // QvDpLimits.
                case 5396040U:
                    {
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalDpCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalDpCurves), techName: typeof(ADpCurves).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.SW, type: typeof(List<float>), name: CommonUtils.GetName(EParameterNames.SW), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.QvDpLimits, type: typeof(object), name: CommonUtils.GetName(EParameterNames.QvDpLimits), techName: typeof(QvDpLimits).Name);
                        break;
                    }
                // Same six slots as the block above plus a float KvsDpCurve97; this id also comes
                // from CreateModel's default branch as a plain Variant.
                case 4411976U:
                    {
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalDpCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalDpCurves), techName: typeof(ADpCurves).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.SW, type: typeof(List<float>), name: CommonUtils.GetName(EParameterNames.SW), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.QvDpLimits, type: typeof(object), name: CommonUtils.GetName(EParameterNames.QvDpLimits), techName: typeof(QvDpLimits).Name);
                        newElement.AddAttribute((short)EParameterNames.KvsDpCurve97, type: typeof(float), name: CommonUtils.GetName(EParameterNames.KvsDpCurve97), techName: string.Empty);
                        break;
                    }
                // The balancing valve extends the six-slot valve pattern above with a
                // PressureRange and a CConstPressureValve slot, and adds its SW list after
                // QvDpLimits.
                case (uint)QbaseClass.BALANCING_VALVE:
                    {
                        newElement.AddAttribute((short)EParameterNames.HnDeviceDims, type: typeof(object), name: CommonUtils.GetName(EParameterNames.HnDeviceDims), techName: typeof(HnDeviceDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.AirTerminalDpCurves, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.AirTerminalDpCurves), techName: typeof(ADpCurves).Name);
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.PressureRange, type: typeof(object), name: CommonUtils.GetName(EParameterNames.PressureRange), techName: typeof(PressureRange).Name);
                        newElement.AddAttribute((short)EParameterNames.QvDpLimits, type: typeof(object), name: CommonUtils.GetName(EParameterNames.QvDpLimits), techName: typeof(QvDpLimits).Name);
                        newElement.AddAttribute((short)EParameterNames.SW, type: typeof(List<float>), name: CommonUtils.GetName(EParameterNames.SW), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.CConstPressureValve, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CConstPressureValve), techName: typeof(CConstPressureValve).Name);
                        break;
                    }
                // Sewer components get a DN_Spisok list of shorts and the port sizes.
                case (uint)QbaseClass.SEWER_COMPONENT:
                    {
                        newElement.AddAttribute((short)EParameterNames.DN_Spisok, type: typeof(List<short>), name: CommonUtils.GetName(EParameterNames.DN_Spisok), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        break;
                    }
                // The gas valve holds the same two slots as the sewer component plus electrical
                // data, in a different order.
                case (uint)QbaseClass.GAS_VALVE:
                    {
                        newElement.AddAttribute((short)EParameterNames.CCElectricDimData, type: typeof(object), name: CommonUtils.GetName(EParameterNames.CCElectricDimData), techName: typeof(QpdElectConnDimData).Name);
                        newElement.AddAttribute((short)EParameterNames.CConnectionPortSizes, type: typeof(object[]), name: CommonUtils.GetName(EParameterNames.CConnectionPortSizes), techName: typeof(CConnectionPortSizes).Name);
                        newElement.AddAttribute((short)EParameterNames.DN_Spisok, type: typeof(List<short>), name: CommonUtils.GetName(EParameterNames.DN_Spisok), techName: string.Empty);
                        break;
                    }
                // All 22 ElectricalVariant ids from CreateModel's two groups share one set of 13
                // slots: orientation and mounting-plane strings, the short transform values, cable
                // section sizes, U_vesMetra, the shape, the Napravlenie list and the diagram table
                // and flag.
                case 3158321U:
                case 3158577U:
                case 3158579U:
                case 3158833U:
                case 3158835U:
                case 3159089U:
                case 3159091U:
                case 3159345U:
                case 3159347U:
                case 3159601U:
                case 3159603U:
                case 3159859U:
                case 3160369U:
                case 3160371U:
                case 3225395U:
                case 3290931U:
                case 3356467U:
                case 3422003U:
                case 3485747U:
                case 3487027U:
                case 3487283U:
                case 3488049U:
                    {
                        newElement.AddAttribute((short)EParameterNames.U_Orientation, type: typeof(string), name: CommonUtils.GetName(EParameterNames.U_Orientation), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.U_MountingPlane, type: typeof(string), name: CommonUtils.GetName(EParameterNames.U_MountingPlane), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.TransAngle, type: typeof(short), name: CommonUtils.GetName(EParameterNames.TransAngle), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.Scale, type: typeof(short), name: CommonUtils.GetName(EParameterNames.Scale), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.TransRadius, type: typeof(short), name: CommonUtils.GetName(EParameterNames.TransRadius), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.TransSdvig_k, type: typeof(float), name: CommonUtils.GetName(EParameterNames.TransSdvig_k), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.CableSectionRound, type: typeof(short), name: CommonUtils.GetName(EParameterNames.CableSectionRound), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.CableSectionRect, type: typeof(short), name: CommonUtils.GetName(EParameterNames.CableSectionRect), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.U_vesMetra, type: typeof(float), name: CommonUtils.GetName(EParameterNames.U_vesMetra), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.TransfomationShape, type: typeof(short), name: CommonUtils.GetName(EParameterNames.TransfomationShape), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.Napravlenie, type: typeof(List<float>), name: CommonUtils.GetName(EParameterNames.Napravlenie), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.Element_draw_diagram_table, type: typeof(List<float>), name: CommonUtils.GetName(EParameterNames.Element_draw_diagram_table), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.Element_draw_diagram, type: typeof(float), name: CommonUtils.GetName(EParameterNames.Element_draw_diagram), techName: string.Empty);
                        break;
                    }
                // EL_VP_A gets 4 of the 13 electrical slots: TransAngle, U_MountingPlane, Scale
                // and TransRadius, in that order.
                case (uint)QbaseClass.EL_VP_A:
                    {
                        newElement.AddAttribute((short)EParameterNames.TransAngle, type: typeof(short), name: CommonUtils.GetName(EParameterNames.TransAngle), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.U_MountingPlane, type: typeof(string), name: CommonUtils.GetName(EParameterNames.U_MountingPlane), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.Scale, type: typeof(short), name: CommonUtils.GetName(EParameterNames.Scale), techName: string.Empty);
                        newElement.AddAttribute((short)EParameterNames.TransRadius, type: typeof(short), name: CommonUtils.GetName(EParameterNames.TransRadius), techName: string.Empty);
                        break;
                    }
                // This id and the next one have explicit cases that add nothing, which gives the
                // same result as the default branch: only the base template and ProductLevel.
                case 4409160U:
                    {
                        break;
                    }
                case 5457736U:
                    {
                        break;
                    }
                // Ids listed in no case, among them the radiator valves, the duct series, the
                // cable tray fittings and most pipe-series ids, keep just the base template and
                // ProductLevel.
                default:
                    {
                        break;
                    }
            }
            
            // The variant is returned with its Parent, new ID and attribute slots set; the caller
            // owns it, and this factory keeps no reference to it.
            return newElement;
        }
    }
}
