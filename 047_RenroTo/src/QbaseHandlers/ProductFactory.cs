/*
 * Builds Product models for a uint class identifier and fills them with attribute templates.
 * CreateModel picks the concrete Product subclass for the identifier; identifiers it does not list
 * get a plain Product and a warning. GetProductTemplate and GetProductLightTemplate either fill a
 * product the caller passes in or call CreateModel. Both run the matching base-element template
 * from BaseElementFactory first, then add the product-level attributes. The full template also
 * adds a class-specific block chosen by a large switch on the same cid constants that CreateModel
 * uses. Most attribute calls give a numeric code, a declared CLR type, a GetName result built from
 * an anonymous object holding that code, and a model-class name string.
 */
using System;
using System.Collections.Generic;
using RenroTo.Models;
using RenroTo.Utils;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using static RenroTo.Utils.CommonUtils;

namespace RenroTo.QbaseHandlers
{
    /// <summary>
    /// Inherits AddBaseElementTemplate and AddBaseElementLightTemplate from BaseElementFactory and
    /// calls them before adding any product attribute. The class declares no fields of its own, so
    /// the two template methods and CreateModel keep no state between calls.
    /// </summary>
    public class ProductFactory : BaseElementFactory
    {

        /// <summary>
        /// Returns the full attribute template for classId. When product is null a new model comes
        /// from CreateModel; otherwise the given object is filled in place and returned, with no
        /// check that its runtime type matches classId. Attributes are added in a fixed order:
        /// base-element attributes, then the ten common product attributes, then the class-specific
        /// block. That order lets a class block remove a common entry such as productPaths after it
        /// was added. An identifier with no case in the switch, such as CGAS_VALVE or
        /// CVENTURIVALVE, ends up with base and common attributes only.
        /// </summary>
        public Product GetProductTemplate(uint classId,Product product = null)
        {
            // The null-coalescing operator reuses a supplied product as it is. CreateModel, and so
            // its unknown-class warning, is reached only when product is null.
            var value = product ?? CreateModel(classId);

            // Runs the inherited base-element template on the same object before any product
            // attribute is added, so the returned template carries both layers. Calling
            // AddAttribute for product codes before this line would change the order in which
            // attributes are registered.
            AddBaseElementTemplate(classId, value);
            // Start of the common block that every classId receives. The first argument is the
            // numeric code and the type argument is the declared value type. The GetName result is
            // the key under which the attribute is stored, as the Remove calls further down show
            // by looking it up with the same expression. The anonymous object has a single
            // property whose name matches the attribute and whose value is the same code as the
            // first argument.
            value.AddAttribute(1503, typeof(string), GetName(new { productName = (short)1503 }), string.Empty);
            value.AddAttribute(8529, typeof(string), GetName(new { productInternalName = (short)8529 }), string.Empty);
            // productType is declared short, so its value must fit the 16-bit range -32768 to
            // 32767.
            value.AddAttribute(1150, typeof(short), GetName(new { productType = (short)1150 }), string.Empty);
            // productPaths is added here for every class, but seven Remove calls in the switch
            // delete it again by the same GetName key. If the name or code on this line changes,
            // those Remove calls must change with it or the entry will stay in those templates.
            value.AddAttribute(1604, typeof(List<string>), GetName(new { productPaths = (short)1604 }), string.Empty);
            value.AddAttribute(2503, typeof(string), GetName(new { filterKey = (short)2503 }), string.Empty);
            value.AddAttribute(1550, typeof(string), GetName(new { distinguish = (short)1550 }), string.Empty);
            // convertValue is the only float in the common block; every other common attribute is
            // a string, a short, a string list or a 64-bit integer.
            value.AddAttribute(1336, typeof(float), GetName(new { convertValue = (short)1336 }), string.Empty);
            // Int64 is the same type as long; entryDate is the only 64-bit scalar in the common
            // block.
            value.AddAttribute(1200, typeof(Int64), GetName(new { entryDate = (short)1200 }), string.Empty);
            value.AddAttribute(1549, typeof(string), GetName(new { version = (short)1549 }), string.Empty);
            value.AddAttribute(1525, typeof(string), GetName(new { state = (short)1525 }), string.Empty);

            // Adds the class-specific attributes. The switch has no default branch, so an
            // identifier that is not listed, including the unknown identifiers CreateModel warns
            // about, gets no extra attributes and no error from this method.
            switch (classId)
            {
                //Fancoil
                case cid.CFANCOIL:
                    // When the declared type is object or object[], the last argument is the Name
                    // of the model class that holds the value, here CnDeviceDimData. Throughout
                    // this file that argument is string.Empty for every plain or list type and a
                    // class name for every object or object[] type.
                    value.AddAttribute(1648, typeof(object), GetName(new { cnDimData = (short)1648 }), typeof(CnDeviceDimData).Name);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    // hnDpCurve and cnDpCurve pair with the hnDimData and cnDimData entries above.
                    // The same four codes appear together again only in the substation block.
                    value.AddAttribute(1631, typeof(object), GetName(new { hnDpCurve = (short)1631 }), typeof(HnDpCurve).Name);
                    value.AddAttribute(1632, typeof(object), GetName(new { cnDpCurve = (short)1632 }), typeof(CnDpCurve).Name);
                    // connectionPortSizes is declared object[] with element class
                    // CConnectionPortSizes, so the value is an array. The same code and class are
                    // repeated in the distribution box, manifold, pump, gas, external well, other
                    // device, substation, radiator and sewer device blocks.
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    break;
                //Fan
                case cid.CFAN:
                    // productPurpose is added in the full template only for fans, access panels,
                    // water devices, substations and radiator valves. The light template adds it
                    // for every class.
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    // airDeviceDimData (code 1650) is registered only for fans and climate beams.
                    value.AddAttribute(1650, typeof(object), GetName(new { airDeviceDimData = (short)1650 }), typeof(AirDeviceDimData).Name);
                    break;
                //ClimateBeams
                case cid.CCLIMATEBEAMS:
                    // Climate beams get only airDeviceDimData. Their block is a separate case from
                    // fans because fans also add productPurpose.
                    value.AddAttribute(1650, typeof(object), GetName(new { airDeviceDimData = (short)1650 }), typeof(AirDeviceDimData).Name);
                    break;
                //Air terminal devices:
                case cid.CDIFFUSERS: //Diffusers
                case cid.CGRILLES: //grilles
                case cid.COUTLETS: //Outlets
                case cid.CSLOT_DIFFUSERS: //Slot diffusers
                    // The four air terminal identifiers share this block. airFlow appears here and
                    // in the sprinkler block of the full template, and the light template adds it
                    // for exactly these four identifiers.
                    value.AddAttribute(1513, typeof(string), GetName(new { airFlow = (short)1513 }), string.Empty);
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    // subCategoryName and subCategoryInternalName always follow libraryType in the
                    // blocks that have them, as a group of three string attributes under codes
                    // 1569 and 6500.
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    // The rectangle group (rectangles, mcrRectangles, mcrRectangleWV,
                    // mcrRectangleRange, rectangleRange) and flowRange are repeated with the same
                    // codes and element classes in the components and duct blocks. Each copy is
                    // written out separately, so editing one leaves the others unchanged.
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    // flowRange is declared List<short>, so each entry is a 16-bit integer from
                    // -32768 to 32767.
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(6612, typeof(object[]), GetName(new { mcrRectangleWV = (short)6612 }), typeof(CMcrRectanglesWV).Name);
                    // mcrRectangleRange and rectangleRange are both object[] and point to
                    // different element classes, CMcrRectangleRange and CRectangleRange. They must
                    // not be swapped, because each code carries its own class name.
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    value.AddAttribute(1610, typeof(object[]), GetName(new { rectangleRange = (short)1610 }), typeof(CRectangleRange).Name);
                    break;
                //Components:
                case cid.CCOOLINGCOILS: //CoolingCoils
                case cid.CHEATINGCOILS: //HeatingCoils
                case cid.CHUMIDIFIERS: //Humidifiers
                case cid.CHEAT_PUMPS: //Heat pumps
                    // The components block equals the air terminal block without airFlow: the same
                    // codes, types and element classes in the same order, minus code 1513.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(6612, typeof(object[]), GetName(new { mcrRectangleWV = (short)6612 }), typeof(CMcrRectanglesWV).Name);
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    value.AddAttribute(1610, typeof(object[]), GetName(new { rectangleRange = (short)1610 }), typeof(CRectangleRange).Name);
                    break;
                //Access panel
                case cid.CACCESSPANEL:
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    // entryCategoryInternalNames is declared List<short> here and in the other
                    // pipe component, other valve, balance valve and sewer device blocks.
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    // mcrQMDParamMapping, typed by McrQMDParamsMapping, is registered only for
                    // access panels and distribution boxes.
                    value.AddAttribute(6614, typeof(object[]), GetName(new { mcrQMDParamMapping = (short)6614 }), typeof(McrQMDParamsMapping).Name);
                    break;
                //Distribution box
                case cid.CDISTRIBUTIONBOX:
                    // Int16 is the same type as short. These three connect coordinates use codes
                    // 1111, 1113 and 1114, which the electrical block also registers, there
                    // written as short.
                    value.AddAttribute(1111, typeof(Int16), GetName(new { connectLeftX = (short)1111 }), string.Empty);
                    value.AddAttribute(1113, typeof(Int16), GetName(new { connectLeftY = (short)1113 }), string.Empty);
                    value.AddAttribute(1114, typeof(Int16), GetName(new { connectRightX = (short)1114 }), string.Empty);
                    // dimensionLW is registered only for distribution boxes, as one object of
                    // class CdLw.
                    value.AddAttribute(1654, typeof(object), GetName(new { dimensionLW = (short)1654 }), typeof(CdLw).Name);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(6614, typeof(object[]), GetName(new { mcrQMDParamMapping = (short)6614 }), typeof(McrQMDParamsMapping).Name);
                    break;
                //Duct series & fittings
                case cid.CCIRCULAR_DUCT_ELBOWS: //Circular duct elbows
                case cid.CDUCT_BENDS_NON_CIRCULAR: //Duct bends-non circular
                case cid.CDUCT_BRANCHES: //Duct branches
                case cid.CDUCT_DAMPERS: //Duct dampers
                case cid.CDUCT_NECK_RINGS: //Duct neck rings 
                case cid.CDUCT_TRANSITIONS: //Duct transitions
                case cid.CDUCTS: //Ducts
                case cid.CSLOTTED_DUCTS: //Slotted Ducts
                case cid.CTAKEOFF_FITTINGS: //Takeoff fittings
                    // The duct block is the components block plus consHeight, attributes, line,
                    // advVanesGraphics, cirDuctSubType, eqLenCoefData, minimumLength and
                    // versatility. CCIRCULAR_DUCT_TEES_TAPS_JOINTS is not in this group; it has a
                    // case of its own further down.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(6612, typeof(object[]), GetName(new { mcrRectangleWV = (short)6612 }), typeof(CMcrRectanglesWV).Name);
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    value.AddAttribute(1610, typeof(object[]), GetName(new { rectangleRange = (short)1610 }), typeof(CRectangleRange).Name);
                    // attributes and line are both List<short> here, the same declared types the
                    // tees block gives codes 1161 and 1153.
                    value.AddAttribute(1161, typeof(List<short>), GetName(new { attributes = (short)1161 }), string.Empty);
                    value.AddAttribute(1153, typeof(List<short>), GetName(new { line = (short)1153 }), string.Empty);
                    // advVanesGraphics, typed by CGuidedVanes, exists only in this duct block.
                    value.AddAttribute(1704, typeof(object[]), GetName(new { advVanesGraphics = (short)1704 }), typeof(CGuidedVanes).Name);
                    // cirDuctSubType is a single short here and in the tees block. The light
                    // template adds it for every class.
                    value.AddAttribute(1162, typeof(short), GetName(new { cirDuctSubType = (short)1162 }), string.Empty);
                    value.AddAttribute(1106, typeof(List<short>), GetName(new { eqLenCoefData = (short)1106 }), string.Empty);
                    // minimumLength and versatility are floats registered only for the duct group.
                    value.AddAttribute(1380, typeof(float), GetName(new { minimumLength = (short)1380 }), string.Empty);
                    value.AddAttribute(1381, typeof(float), GetName(new { versatility = (short)1381 }), string.Empty);
                    break;
                //Duct series & fittings
                case cid.CCIRCULAR_DUCT_TEES_TAPS_JOINTS: //Circular duct tees, taps & joints
                    // Circular duct tees, taps and joints have their own block. It lacks
                    // advVanesGraphics, eqLenCoefData, minimumLength and versatility from the duct
                    // group, although CreateModel gives them the same DuctSeriesAndFittingsProduct
                    // model.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(6612, typeof(object[]), GetName(new { mcrRectangleWV = (short)6612 }), typeof(CMcrRectanglesWV).Name);
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    value.AddAttribute(1610, typeof(object[]), GetName(new { rectangleRange = (short)1610 }), typeof(CRectangleRange).Name);
                    // line, cirDuctSubType and attributes use the same codes and types as in the
                    // duct block; only their order differs.
                    value.AddAttribute(1153, typeof(List<short>), GetName(new { line = (short)1153 }), string.Empty);
                    value.AddAttribute(1162, typeof(short), GetName(new { cirDuctSubType = (short)1162 }), string.Empty);
                    value.AddAttribute(1161, typeof(List<short>), GetName(new { attributes = (short)1161 }), string.Empty);
                    break;
                //manifold
                case cid.CMANIFOLD:
                    // Manifolds add minFlow and maxFlow as separate List<short> attributes next to
                    // flowRange. Codes 1107 and 1108 appear only in this block.
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1107, typeof(List<short>), GetName(new { minFlow = (short)1107 }), string.Empty);
                    value.AddAttribute(1108, typeof(List<short>), GetName(new { maxFlow = (short)1108 }), string.Empty);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    // dpInter is a single DpCurve object and aDpCurves an array of ADpCurves
                    // entries. dpInter is shared with the sprinkler and other device blocks;
                    // aDpCurves is used only here.
                    value.AddAttribute(1651, typeof(object), GetName(new { dpInter = (short)1651 }), typeof(DpCurve).Name);
                    value.AddAttribute(1652, typeof(object[]), GetName(new { aDpCurves = (short)1652 }), typeof(ADpCurves).Name);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(1153, typeof(List<short>), GetName(new { line = (short)1153 }), string.Empty);
                    // mainPipeElectConnDimData, typed by QpdElectConnDimData, is shared by the
                    // manifold, pump, gas, water device, other device, substation and shunt
                    // blocks.
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    break;
                //pump
                case cid.CPUMP:
                    // subLanguageKeys is the only List<long> attribute in this file. It appears
                    // for pumps and for the valve, pipe component and sewer classes further down.
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    // ecpdPoints is an array of QvDpPoints entries and is registered only for
                    // pumps.
                    value.AddAttribute(1657, typeof(object[]), GetName(new { ecpdPoints = (short)1657 }), typeof(QvDpPoints).Name);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    break;
                //gas product
                case cid.CGAS_BOILER:
                case cid.CGAS_WATER_HEATER:
                    // Both gas identifiers share one block, which mirrors the pump block without
                    // subLanguageKeys and ecpdPoints.
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    // Removes the productPaths entry added in the common block, looking it up by
                    // the same GetName key. It must stay after the common block, because removing
                    // before the AddAttribute call would leave the entry in place.
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                //External Well
                case cid.CEXTERNAL_WELL: // External Well
                    // External wells get only connectionPortSizes on top of the common attributes
                    // and keep productPaths.
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    break;
                //Sprinkler product
                case cid.CSPRINKLER: // Sprinkler
                    // Sprinklers reuse dpInter and airFlow from other blocks and add wetArea and
                    // approvedArea, which appear nowhere else. Like the gas block, this one drops
                    // productPaths at the end.
                    value.AddAttribute(1651, typeof(object), GetName(new { dpInter = (short)1651 }), typeof(DpCurve).Name);
                    value.AddAttribute(1513, typeof(string), GetName(new { airFlow = (short)1513 }), string.Empty);
                    value.AddAttribute(1522, typeof(string), GetName(new { wetArea = (short)1522 }), string.Empty);
                    value.AddAttribute(1309, typeof(float), GetName(new { approvedArea = (short)1309 }), string.Empty);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                //Water device
                case cid.CWATERDEVICE:
                    // minInTemp appears here and in the sewer device block; maxInTemp and
                    // partialLoadTemp are registered only for water devices.
                    value.AddAttribute(1304, typeof(float), GetName(new { minInTemp = (short)1304 }), string.Empty);
                    value.AddAttribute(1305, typeof(float), GetName(new { maxInTemp = (short)1305 }), string.Empty);
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(1306, typeof(float), GetName(new { partialLoadTemp = (short)1306 }), string.Empty);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    // conduitSize is a single short and exists only in the water device block.
                    value.AddAttribute(1184, typeof(short), GetName(new { conduitSize = (short)1184 }), string.Empty);
                    // The feature flag is read each time a water device template is built.
                    // Templates built before and after the flag changes can therefore differ: with
                    // the flag off, minFlowRate and maxFlowRate are absent.
                    if (ConnectorDistanceFeature.IsEnabled)
                    { 
                        value.AddAttribute(1345, typeof(float), GetName(new { minFlowRate = (short)1345 }), string.Empty); 
                        value.AddAttribute(1385, typeof(float), GetName(new { maxFlowRate = (short)1385 }), string.Empty);  
                    }

                    // Comes after the feature block, so productPaths is removed whichever way the
                    // flag is set.
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                //Other device
                case cid.COTHERDEVICE:
                    // Other devices combine port sizes, hn dimension data, dpInter and the
                    // electrical connection data, and add maximumPressure, which only this block
                    // registers.
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    value.AddAttribute(1651, typeof(object), GetName(new { dpInter = (short)1651 }), typeof(DpCurve).Name);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    value.AddAttribute(1366, typeof(float), GetName(new { maximumPressure = (short)1366 }), string.Empty);
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                case cid.CSUBSTATION: //substation
                    // The substation block is the broadest device block. It has the hn and cn
                    // dimension and curve pairs that fancoils use, plus a wn pair
                    // (WnDeviceDimData, WnDpCurve) found only here.
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    value.AddAttribute(1631, typeof(object), GetName(new { hnDpCurve = (short)1631 }), typeof(HnDpCurve).Name);
                    value.AddAttribute(1648, typeof(object), GetName(new { cnDimData = (short)1648 }), typeof(CnDeviceDimData).Name);
                    value.AddAttribute(1632, typeof(object), GetName(new { cnDpCurve = (short)1632 }), typeof(CnDpCurve).Name);
                    value.AddAttribute(1688, typeof(object), GetName(new { wnDimData = (short)1688 }), typeof(WnDeviceDimData).Name);
                    value.AddAttribute(1689, typeof(object), GetName(new { wnDpCurve = (short)1689 }), typeof(WnDpCurve).Name);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    // Like the other device blocks above, substations lose productPaths after
                    // their own attributes are added.
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                case cid.CHEATING_RADIATOR: //heating radiator
                    // Heating radiators use the rectangle group without flowRange and
                    // rectangleRange. They add lineData, arrowData, availabilityMask and
                    // effectiveArea and drop productPaths at the end.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    value.AddAttribute(6612, typeof(object[]), GetName(new { mcrRectangleWV = (short)6612 }), typeof(CMcrRectanglesWV).Name);
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    // lineData and arrowData are List<float>; lineData is registered only here,
                    // while arrowData is shared with handling radiators.
                    value.AddAttribute(1301, typeof(List<float>), GetName(new { lineData = (short)1301 }), string.Empty);
                    value.AddAttribute(1307, typeof(List<float>), GetName(new { arrowData = (short)1307 }), string.Empty);
                    // availabilityMask is declared byte, so it holds eight bits with values 0 to
                    // 255. It is the only byte attribute in the file.
                    value.AddAttribute(6001, typeof(byte), GetName(new { availabilityMask = (short)6001 }), string.Empty);
                    // effectiveArea, an array of CEffectiveArea entries, is registered only for
                    // heating radiators.
                    value.AddAttribute(1710, typeof(object[]), GetName(new { effectiveArea = (short)1710 }), typeof(CEffectiveArea).Name);
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                case cid.CHANDLING_RADIATOR: //handling radiator
                    // Handling radiators get the heating radiator block without lineData,
                    // availabilityMask and effectiveArea; arrowData is kept. CreateModel gives
                    // both radiator kinds the same RadiatorsProduct model.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    value.AddAttribute(6612, typeof(object[]), GetName(new { mcrRectangleWV = (short)6612 }), typeof(CMcrRectanglesWV).Name);
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    value.AddAttribute(1307, typeof(List<float>), GetName(new { arrowData = (short)1307 }), string.Empty);
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                //Shunt
                case cid.CSHUNT:
                    // pipeConnectionInfo, an array of QpdPipeConnectionInfo entries, is registered
                    // only for shunts.
                    value.AddAttribute(1695, typeof(object[]), GetName(new { pipeConnectionInfo = (short)1695 }), typeof(QpdPipeConnectionInfo).Name);
                    // Here code 1153 (line) is declared short, while the duct, tees and manifold
                    // blocks declare the same code as List<short>. The expected value type for
                    // code 1153 therefore depends on the class.
                    value.AddAttribute(1153, typeof(short), GetName(new { line = (short)1153 }), string.Empty);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    break;

                case cid.COTHER_PIPE_COMPONENT: // other pipe component
                    // The other pipe component, other valve and balance valve cases each add the
                    // same two attributes, entryCategoryInternalNames and subLanguageKeys, in
                    // separate case blocks.
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                case cid.COTHERVALVE:
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                case cid.CTHREEPORTVALVE:
                case cid.CMIXINGVALVE:
                    // Three-port and mixing valves, like sewer components and stop valves below,
                    // get only subLanguageKeys beyond the common attributes.
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                case cid.CSEWERDEVICE:
                    // Sewer devices combine minInTemp, flowRange, entryCategoryInternalNames,
                    // connection port sizes and subLanguageKeys, and keep productPaths.
                    value.AddAttribute(1304, typeof(float), GetName(new { minInTemp = (short)1304 }), string.Empty);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                case cid.CSEWERCOMPONENT:
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                case cid.CSTOPVALVE:
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                //Radiator Valve
                case cid.CHANDLING_VALVE: //handling valve
                case cid.CRADIATOR_VALVE: //radiator valve
                    // Handling and radiator valves share this block and the RadiatorValveProduct
                    // model; productPurpose is the only addition beyond subLanguageKeys.
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    break;
                case cid.CBALANCE_VALVE: // balance valve
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                case cid.CPIPESERIESANDFITTINGS_6243408:
                case cid.CPIPESERIESANDFITTINGS_6243411:
                    // All pipe series and fittings identifiers start with the same four string
                    // attributes ending in consHeight, but the template splits them into five
                    // attribute sets. This pair is the only set with tubeSeries, flexiblePipe,
                    // seriesType, dimensionData, diameter, maxLength and shapeType.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    // tubeSeries and flexiblePipe are arrays whose element classes TubeSeries and
                    // FlexiblePipe are passed by Name, the same pattern as the other object[]
                    // attributes.
                    value.AddAttribute(1605, typeof(object[]), GetName(new { tubeSeries = (short)1605 }), typeof(TubeSeries).Name);
                    value.AddAttribute(1643, typeof(object[]), GetName(new { flexiblePipe = (short)1643 }), typeof(FlexiblePipe).Name);
                    value.AddAttribute(1578, typeof(string), GetName(new { seriesType = (short)1578 }), string.Empty);
                    value.AddAttribute(1303, typeof(List<float>), GetName(new { dimensionData = (short)1303 }), string.Empty);
                    value.AddAttribute(1332, typeof(float), GetName(new { diameter = (short)1332 }), string.Empty);
                    value.AddAttribute(1340, typeof(float), GetName(new { maxLength = (short)1340 }), string.Empty);
                    // shapeType is a single short and is registered only for this pair of pipe
                    // identifiers.
                    value.AddAttribute(1151, typeof(short), GetName(new { shapeType = (short)1151 }), string.Empty);
                    break;
                case cid.CPIPESERIESANDFITTINGS_6242899:
                    // This pipe identifier adds only eqLenCoefData after the four shared strings.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1106, typeof(List<short>), GetName(new { eqLenCoefData = (short)1106 }), string.Empty);
                    break;
                case cid.CPIPESERIESANDFITTINGS_6242896:
                    // This pipe identifier adds eqLenCoefData, equivalentLength and
                    // resistanceCoefficients. It is the only pipe set with all three.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1106, typeof(List<short>), GetName(new { eqLenCoefData = (short)1106 }), string.Empty);
                    // equivalentLength and resistanceCoefficients use element classes
                    // EquivalentLength and CZeta_Value.
                    value.AddAttribute(1696, typeof(object[]), GetName(new { equivalentLength = (short)1696 }), typeof(EquivalentLength).Name);
                    value.AddAttribute(1701, typeof(object[]), GetName(new { resistanceCoefficients = (short)1701 }), typeof(CZeta_Value).Name);
                    break;
                case cid.CPIPESERIESANDFITTINGS_6244944:
                case cid.CPIPESERIESANDFITTINGS_6246992:
                case cid.CPIPESERIESANDFITTINGS_6247504:
                    // These three pipe identifiers match the set above without eqLenCoefData.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1696, typeof(object[]), GetName(new { equivalentLength = (short)1696 }), typeof(EquivalentLength).Name);
                    value.AddAttribute(1701, typeof(object[]), GetName(new { resistanceCoefficients = (short)1701 }), typeof(CZeta_Value).Name);
                    break;
                case cid.CPIPESERIESANDFITTINGS: // pipe sprinkler 
                case cid.CPIPESERIESANDFITTINGS_6244947:
                case cid.CPIPESERIESANDFITTINGS_6245968:
                case cid.CPIPESERIESANDFITTINGS_6245971:
                case cid.CPIPESERIESANDFITTINGS_6246224:
                case cid.CPIPESERIESANDFITTINGS_6246227:
                case cid.CPIPESERIESANDFITTINGS_6246480:
                case cid.CPIPESERIESANDFITTINGS_6246483:
                case cid.CPIPESERIESANDFITTINGS_6246995:
                case cid.CPIPESERIESANDFITTINGS_6247507:
                case cid.CPIPESERIESANDFITTINGS_6248528:
                case cid.CPIPESERIESANDFITTINGS_6248531:
                case cid.CPIPESERIESANDFITTINGS_6248784:
                case cid.CPIPESERIESANDFITTINGS_6248787:
                    // The largest pipe group: fourteen identifiers, including the base
                    // CPIPESERIESANDFITTINGS constant, add only resistanceCoefficients after the
                    // four shared strings.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1701, typeof(object[]), GetName(new { resistanceCoefficients = (short)1701 }), typeof(CZeta_Value).Name);
                    break;
                case cid.CCABLE_FACILITY:
                case cid.CELECTRICAL:
                case cid.CELECTRIC_HEATER:
                case cid.CISOLATING_SWITCH:
                case cid.CELECTRICAL_3158835:
                case cid.CELECTRICAL_3159089:
                case cid.CPOWER_FACTOR_CORRECTION:
                case cid.CSTAND_ALONE:
                case cid.CSTAND_ALONE_CONNECTION_MANUAL_COUNTER:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_4_20_KW:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_UNDER_4_KW:
                case cid.CTHREE_PHASE_SWITCH_STAR_DELTA_MOTORS_UNDER_160_KW:
                case cid.CVARIABLE_SPEED_DRIVE:
                case cid.CVARIABLE_SPEED_DRIVE_DISCONNECTOR_SWITCH:
                case cid.CSTAND_ALONE_SIMPLE:
                case cid.CTHERMAL_FUSE:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_20_45_KW:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_45_75_KW:
                case cid.CCOOLING_CEILING:
                case cid.CSERIES_CONNECTION_INDUCTORS:
                case cid.CRIGID_CAPACITORS:
                case cid.CFILTER_CONNECTION_CONTROL:
                    // The electrical block covers twenty-two identifiers, all of which CreateModel
                    // maps to ElectricalProduct. CTHREE_PHASE_SWITCH_SOFT_MOTORS_UNDER_160_KW maps
                    // to the same model but is not in this group; it gets only the first two of
                    // these attributes in its own case below.
                    value.AddAttribute(1523, typeof(string), GetName(new { engNameElec = (short)1523 }), string.Empty);
                    value.AddAttribute(1160, typeof(short), GetName(new { qpdElectSubTypeCode = (short)1160 }), string.Empty);
                    value.AddAttribute(1524, typeof(string), GetName(new { engNameGroup = (short)1524 }), string.Empty);
                    // The connect coordinates reuse codes 1111, 1113 and 1114 from the
                    // distribution box block with the same short type.
                    value.AddAttribute(1111, typeof(short), GetName(new { connectLeftX = (short)1111 }), string.Empty);
                    value.AddAttribute(1113, typeof(short), GetName(new { connectLeftY = (short)1113 }), string.Empty);
                    value.AddAttribute(1114, typeof(short), GetName(new { connectRightX = (short)1114 }), string.Empty);
                    value.AddAttribute(1310, typeof(float), GetName(new { productPowerEta = (short)1310 }), string.Empty);
                    // The vsd attributes mix shorts, floats and float lists. vsdFn and vsdPv are
                    // List<float>, so they hold sequences rather than single values.
                    value.AddAttribute(1158, typeof(short), GetName(new { vsdVoltage = (short)1158 }), string.Empty);
                    value.AddAttribute(1159, typeof(short), GetName(new { vsdPower = (short)1159 }), string.Empty);
                    value.AddAttribute(1333, typeof(float), GetName(new { vsdPowerLossZero = (short)1333 }), string.Empty);
                    value.AddAttribute(1163, typeof(short), GetName(new { vsdCurrent = (short)1163 }), string.Empty);
                    value.AddAttribute(1361, typeof(List<float>), GetName(new { vsdFn = (short)1361 }), string.Empty);
                    value.AddAttribute(1362, typeof(List<float>), GetName(new { vsdPv = (short)1362 }), string.Empty);
                    value.AddAttribute(1376, typeof(float), GetName(new { vsdDegreeUpgrading = (short)1376 }), string.Empty);
                    break;
                case cid.CTHREE_PHASE_SWITCH_SOFT_MOTORS_UNDER_160_KW:
                    // The soft-motor switch gets only engNameElec and qpdElectSubTypeCode, so none
                    // of the connect or vsd attributes of the block above.
                    value.AddAttribute(1523, typeof(string), GetName(new { engNameElec = (short)1523 }), string.Empty);
                    value.AddAttribute(1160, typeof(short), GetName(new { qpdElectSubTypeCode = (short)1160 }), string.Empty);
                    break;
                //Cable Tray Fittings
                case cid.CCABLE_ELBOW:
                case cid.CREDUCING_CONNECTOR:
                case cid.CCABLE_GULLY:
                case cid.CRIGHT_HAND_CONNECTOR:
                case cid.CEXTERNAL_CONNECTOR:
                case cid.CD_WAY_JUNCTION:
                case cid.CX_WAY_JUNCTION:
                    // Cable tray fittings use the rectangle group without flowRange and
                    // mcrRectangleWV. They then add a short under code 1153 and eqLenCoefData.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    value.AddAttribute(1610, typeof(object[]), GetName(new { rectangleRange = (short)1610 }), typeof(CRectangleRange).Name);
                    // The only call that passes a literal name instead of a GetName result. Code
                    // 1153 is therefore registered under qpdSubTypeCode here, while the duct,
                    // tees, manifold and shunt blocks register 1153 under the GetName result for
                    // line.
                    value.AddAttribute(1153, typeof(short), "qpdSubTypeCode", string.Empty);
                    value.AddAttribute(1106, typeof(List<short>), GetName(new { eqLenCoefData = (short)1106 }), string.Empty);
                    break;
                //Conduit Fittings
                case cid.CD_WAY_JUNCTION_5521987:
                case cid.CEXTERNAL_WIDTH_CONNECTOR:
                case cid.CINTERNAL_WIDTH_CONNECTOR:
                case cid.CVERTICAL_BEND_CONNECTOR:
                case cid.CX_WAY_JUNCTION_5526339:
                case cid.CCONDUIT_FITTING_90_BEND:
                    // Conduit fittings get the cable tray block without the code 1153 entry and
                    // without eqLenCoefData.
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    value.AddAttribute(1610, typeof(object[]), GetName(new { rectangleRange = (short)1610 }), typeof(CRectangleRange).Name);
                    break;
            }
            // Returns the same object that was passed in or created. For an unknown identifier
            // with no product given, this is the plain Product from CreateModel with only base and
            // common attributes.
            return value;
        }

        /// <summary>
        /// Returns a reduced template: the light base-element template plus a fixed set of
        /// attributes added for every classId, where only airFlow depends on the class. product is
        /// dynamic, so value is dynamic too. Every call on value and the
        /// AddBaseElementLightTemplate call are then bound at runtime, and the return converts
        /// value to Product at runtime, which throws if the object is not a Product.
        /// </summary>
        public Product GetProductLightTemplate(uint classId, dynamic product = null)
        {
            // A non-null product is used as given; its AddAttribute member only needs to exist at
            // runtime, since no compile-time check applies to it.
            var value = product ?? CreateModel(classId);

            AddBaseElementLightTemplate(classId, value);
            // Compared with the common block of the full template, this set leaves out
            // productName, productInternalName, filterKey and convertValue and is added in a
            // different order.
            value.AddAttribute((short)1549, typeof(string), GetName(new { version = (short)1549 }), string.Empty);
            value.AddAttribute((short)1525, typeof(string), GetName(new { state = (short)1525 }), string.Empty);
            value.AddAttribute((short)1150, typeof(short), GetName(new { productType = (short)1150 }), string.Empty);
            // Unlike the full template, no class removes productPaths here, so gas, sprinkler,
            // radiator and the other classes that drop it in GetProductTemplate keep it in their
            // light templates.
            value.AddAttribute((short)1604, typeof(List<string>), GetName(new { productPaths = (short)1604 }), string.Empty);
            value.AddAttribute((short)1550, typeof(string), GetName(new { distinguish = (short)1550 }), string.Empty);
            value.AddAttribute((short)1200, typeof(Int64), GetName(new { entryDate = (short)1200 }), string.Empty);


            // These five attributes are added for every class, including classes whose full
            // template has no such attribute. productCategory (code 1100) appears only in the
            // light template.
            value.AddAttribute((short)1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
            value.AddAttribute((short)1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
            value.AddAttribute((short)1162, typeof(short), GetName(new { cirDuctSubType = (short)1162 }), string.Empty);
            value.AddAttribute((short)1100, typeof(short), GetName(new { productCategory = (short)1100 }), string.Empty);
            value.AddAttribute((short)1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);

            // The single | is the non-short-circuit OR on bool: all four comparisons run, which
            // gives the same result as || because they have no side effects. Only the four air
            // terminal identifiers, grouped the same way in both switches, get airFlow.
            if (classId == cid.CSLOT_DIFFUSERS | //Slot diffusers
                classId == cid.CDIFFUSERS | //Diffusers
                classId == cid.CGRILLES | // grilles
                classId == cid.COUTLETS)   //Outlets
            {
                value.AddAttribute((short)1513, typeof(string), GetName(new { airFlow = (short)1513 }), string.Empty);
            }
            // The dynamic value is converted to the declared Product return type here, at runtime.
            return value;
        }

        /// <summary>
        /// Static, so it can be called without a factory instance. It maps classId to a new
        /// instance of a Product subclass and adds no template attributes itself. Several
        /// identifiers share one class; for example, four air terminal identifiers map to
        /// AirTerminalDevicesProduct and twenty-one pipe identifiers map to
        /// PipeSeriesAndFittingsProduct. Each call returns a new object, so two templates never
        /// share a model instance created here.
        /// </summary>
        public static Product CreateModel(uint classId)
        {
            switch (classId)
            {
                //Fancoil
                case cid.CFANCOIL:
                    return new FancoilProduct();
                //Fan
                case cid.CFAN:
                    return new FanProduct();
                    // Air terminal devices:
                case cid.CDIFFUSERS: //Diffusers
                case cid.CGRILLES: //grilles
                case cid.COUTLETS: //Outlets
                case cid.CSLOT_DIFFUSERS: //Slot diffusers
                    // All four air terminal identifiers get one model type, matching the shared
                    // attribute block in GetProductTemplate.
                    return new AirTerminalDevicesProduct();
                //klimabeams
                case cid.CCLIMATEBEAMS:
                    return new ClimateBeamsProduct();
                //Components:
                case cid.CCOOLINGCOILS: //CoolingCoils
                case cid.CHEATINGCOILS: //HeatingCoils
                case cid.CHUMIDIFIERS: //Humidifiers
                case cid.CHEAT_PUMPS: //Heat pumps
                    // The four component identifiers share ComponentsProduct, just as they share
                    // one attribute block.
                    return new ComponentsProduct();
                //AccessPanel
                case cid.CACCESSPANEL:
                    return new AccessPanelProduct();
                //Distribution box
                case cid.CDISTRIBUTIONBOX:
                    return new DistributionBoxProduct();
                //Duct series & fittings
                case cid.CCIRCULAR_DUCT_ELBOWS: //Circular duct elbows
                // Tees, taps and joints share the duct model here even though GetProductTemplate
                // gives them a separate attribute block.
                case cid.CCIRCULAR_DUCT_TEES_TAPS_JOINTS: //Circular duct tees, taps & joints
                case cid.CDUCT_BENDS_NON_CIRCULAR: //Duct bends-non circular
                case cid.CDUCT_BRANCHES: //Duct branches
                case cid.CDUCT_DAMPERS: //Duct dampers
                case cid.CDUCT_NECK_RINGS: //Duct neck rings 
                case cid.CDUCT_TRANSITIONS: //Duct transitions
                case cid.CDUCTS: //Ducts
                case cid.CSLOTTED_DUCTS: //Slotted Ducts
                case cid.CTAKEOFF_FITTINGS: //Takeoff fittings
                    return new DuctSeriesAndFittingsProduct();
                //manifold
                case cid.CMANIFOLD:
                    return new ManifoldProduct();
                case cid.CPUMP:
                    return new PumpProduct();
                //Gas product
                case cid.CGAS_BOILER: // Gas Boiler
                case cid.CGAS_WATER_HEATER: // Gas Water Heater
                    // Both gas identifiers produce GasProduct, in line with their shared attribute
                    // block.
                    return new GasProduct();
                //Gas valve product
                case cid.CGAS_VALVE: // Gas valve
                    // CGAS_VALVE has its own model here but no case in GetProductTemplate, so its
                    // full template holds only base and common attributes.
                    return new GasValveProduct();
                //External Well product
                case cid.CEXTERNAL_WELL: // External Well
                    return new ExternalWellProduct();
                //Sprinkler product
                case cid.CSPRINKLER: // Sprinkler
                    return new SprinklerProduct();
                case cid.CHANDLING_RADIATOR: //handling radiator
                case cid.CHEATING_RADIATOR: //heating radiator
                    // Both radiator kinds share RadiatorsProduct, although their attribute blocks
                    // differ.
                    return new RadiatorsProduct();
                //Water device product
                case cid.CWATERDEVICE:
                    return new WaterDeviceProduct();
                //Other device product
                case cid.COTHERDEVICE:
                    return new OtherDeviceProduct();
                case cid.CSUBSTATION: //substation
                    return new SubstationProduct();
                case cid.CSHUNT:
                    return new ShuntProduct();
                case cid.COTHER_PIPE_COMPONENT: // other pipe component
                    return new OtherPipeComponentProduct();
                case cid.COTHERVALVE:
                    return new OtherValveProduct();
                case cid.CTHREEPORTVALVE:
                    return new ThreePortValveProduct();
                case cid.CMIXINGVALVE:
                    return new MixingValveProduct();
                case cid.CSEWERDEVICE:
                    return new SewerDeviceProduct();
                case cid.CSEWERCOMPONENT:
                    return new SewerComponentProduct();
                case cid.CSTOPVALVE:
                    return new StopValveProduct();
                case cid.CVENTURIVALVE:
                    // CVENTURIVALVE, like CGAS_VALVE, has a model but no class-specific attributes
                    // in the full template.
                    return new VenturiValveProduct();
                //Radiator Valve product
                case cid.CHANDLING_VALVE: //handling valve
                case cid.CRADIATOR_VALVE: //radiator valve
                    // Handling and radiator valves share one model and one attribute block.
                    return new RadiatorValveProduct();
                case cid.CBALANCE_VALVE: // balance valve
                    return new BalancingValveProduct();
                //pipe product
                case cid.CPIPESERIESANDFITTINGS:
                case cid.CPIPESERIESANDFITTINGS_6242896:
                case cid.CPIPESERIESANDFITTINGS_6242899:
                case cid.CPIPESERIESANDFITTINGS_6243408:
                case cid.CPIPESERIESANDFITTINGS_6243411:
                case cid.CPIPESERIESANDFITTINGS_6244944:
                case cid.CPIPESERIESANDFITTINGS_6244947:
                case cid.CPIPESERIESANDFITTINGS_6245968:
                case cid.CPIPESERIESANDFITTINGS_6245971:
                case cid.CPIPESERIESANDFITTINGS_6246224:
                case cid.CPIPESERIESANDFITTINGS_6246227:
                case cid.CPIPESERIESANDFITTINGS_6246480:
                case cid.CPIPESERIESANDFITTINGS_6246483:
                case cid.CPIPESERIESANDFITTINGS_6246992:
                case cid.CPIPESERIESANDFITTINGS_6246995:
                case cid.CPIPESERIESANDFITTINGS_6247504:
                case cid.CPIPESERIESANDFITTINGS_6247507:
                case cid.CPIPESERIESANDFITTINGS_6248528:
                case cid.CPIPESERIESANDFITTINGS_6248531:
                case cid.CPIPESERIESANDFITTINGS_6248784:
                case cid.CPIPESERIESANDFITTINGS_6248787:
                    // Twenty-one pipe identifiers map to one model, while GetProductTemplate
                    // spreads them over five attribute sets.
                    return new PipeSeriesAndFittingsProduct();
                //Electrical product
                case cid.CCABLE_FACILITY: // Cable_Facility.3158321
                case cid.CELECTRICAL:
                case cid.CELECTRIC_HEATER: // Electric-Heater.3158579
                case cid.CISOLATING_SWITCH: // Isolating_Switch.3158833
                case cid.CELECTRICAL_3158835:
                case cid.CELECTRICAL_3159089:
                case cid.CPOWER_FACTOR_CORRECTION: // Power-Factor-Correction.3159091
                case cid.CSTAND_ALONE: // Stand_Alone.3159345
                case cid.CSTAND_ALONE_CONNECTION_MANUAL_COUNTER: // Stand_Alone_Connection_manual_counter.3159347
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_4_20_KW: // Three_Phase-Switch_-Manual_Motors_4-20_kW.3159601
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_UNDER_4_KW: // Three_Phase-Switch_-Manual_Motors_under_4_kW.3159603
                case cid.CTHREE_PHASE_SWITCH_SOFT_MOTORS_UNDER_160_KW: // Three_Phase-Switch_-Soft_Motors_under_160_kW.3159857
                case cid.CTHREE_PHASE_SWITCH_STAR_DELTA_MOTORS_UNDER_160_KW: // Three_Phase-Switch_-Star-Delta_Motors_under_160_kW.3159859
                case cid.CVARIABLE_SPEED_DRIVE: // Variable_Speed_Drive.3160369
                case cid.CVARIABLE_SPEED_DRIVE_DISCONNECTOR_SWITCH: // Variable_Speed_Drive_Disconnector_Switch.3160371
                case cid.CSTAND_ALONE_SIMPLE: // Stand_Alone_Simple.3225395
                case cid.CTHERMAL_FUSE: // Thermal_Fuse.3290931
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_20_45_KW: // Three_Phase-Switch_-Manual_Motors_20-45_kW.3356467
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_45_75_KW: // Three_Phase-Switch_-Manual_Motors_45-75_kW.3422003
                case cid.CCOOLING_CEILING: // Cooling_Ceiling.3485747
                case cid.CSERIES_CONNECTION_INDUCTORS: // Series_connection_inductors.3487027
                case cid.CRIGID_CAPACITORS: // Rigid_Capacitors.3487283
                case cid.CFILTER_CONNECTION_CONTROL: // Filter_Connection_Control.3488049
                    // Every electrical identifier, including the soft-motor switch with its
                    // reduced attribute set, maps to ElectricalProduct.
                    return new ElectricalProduct();
                //Cable Tray Fittings
                case cid.CCABLE_ELBOW: //Cable_Elbow.4346947
                case cid.CREDUCING_CONNECTOR: // Reducing_Connector.4871235
                case cid.CCABLE_GULLY: // Cable_Gully.5395523
                case cid.CRIGHT_HAND_CONNECTOR: // Right_Hand_Connector.5461059
                case cid.CEXTERNAL_CONNECTOR: // External_Connector.5526595
                case cid.CD_WAY_JUNCTION: // D_-_Way_Junction.5657667
                case cid.CX_WAY_JUNCTION: // X_-_Way_Junction.5788739
                    // The seven cable tray identifiers share CableTrayFittingsProduct and one
                    // attribute block.
                    return new CableTrayFittingsProduct();
                //Conduit Fittings
                case cid.CD_WAY_JUNCTION_5521987: // D_-_Way_Junction.5521987
                case cid.CEXTERNAL_WIDTH_CONNECTOR: // External_Width_Connector.5522243
                case cid.CINTERNAL_WIDTH_CONNECTOR: // Internal_Width_Connector.5524035
                case cid.CVERTICAL_BEND_CONNECTOR: // Vertical_Bend_Connector.5526083
                case cid.CX_WAY_JUNCTION_5526339: // X_-_Way_Junction.5526339
                case cid.CCONDUIT_FITTING_90_BEND://  conduit fitting 90 bend
                    // The six conduit identifiers share ConduitFittingsProduct and one attribute
                    // block.
                    return new ConduitFittingsProduct();
                default:
                    // An unrecognised identifier still yields a plain Product instead of null or
                    // an exception. GetProductTemplate then goes on with base and common
                    // attributes, and the warning below is the only sign of the mismatch.
                    Product unknownProduct = new Product();
                    // A new ErrorHandler is created for each unknown identifier, and this method
                    // neither keeps nor returns it, so the warning is only visible through
                    // whatever ErrorHandler does in AddWarning.
                    ErrorHandler eh = new ErrorHandler();
                    // For example, a classId of 42 that matches none of the constants above
                    // produces the warning text Unknown classID: 42.
                    eh.AddWarning("Unknown classID: " + classId.ToString());
                    return unknownProduct;
            }
        }

    }
}
