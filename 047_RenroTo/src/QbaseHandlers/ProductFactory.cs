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
    /// Builds attribute templates and product models keyed by catalogue class id. Each attribute is
    /// registered under a numeric key, a CLR type, a name taken from the anonymous-object member
    /// via GetName, and a type-name hint that is empty for scalar and list values.
    /// </summary>
    public class ProductFactory : BaseElementFactory
    {

        /// <summary>
        /// Adds the common product attributes and then the class-specific ones to a product. When
        /// product is null, a fresh model of the matching subclass is created first. A class id
        /// with no case here gets only the base and common attributes.
        /// </summary>
        public Product GetProductTemplate(uint classId,Product product = null)
        {
            // Passing an existing product fills that instance in place, so the caller's object is
            // modified and returned rather than copied.
            var value = product ?? CreateModel(classId);

            // The base element template comes first; the class-specific cases below may remove
            // entries added here, so this call must stay ahead of the switch.
            AddBaseElementTemplate(classId, value);
            value.AddAttribute(1503, typeof(string), GetName(new { productName = (short)1503 }), string.Empty);
            value.AddAttribute(8529, typeof(string), GetName(new { productInternalName = (short)8529 }), string.Empty);
            value.AddAttribute(1150, typeof(short), GetName(new { productType = (short)1150 }), string.Empty);
            value.AddAttribute(1604, typeof(List<string>), GetName(new { productPaths = (short)1604 }), string.Empty);
            value.AddAttribute(2503, typeof(string), GetName(new { filterKey = (short)2503 }), string.Empty);
            value.AddAttribute(1550, typeof(string), GetName(new { distinguish = (short)1550 }), string.Empty);
            value.AddAttribute(1336, typeof(float), GetName(new { convertValue = (short)1336 }), string.Empty);
            value.AddAttribute(1200, typeof(Int64), GetName(new { entryDate = (short)1200 }), string.Empty);
            value.AddAttribute(1549, typeof(string), GetName(new { version = (short)1549 }), string.Empty);
            value.AddAttribute(1525, typeof(string), GetName(new { state = (short)1525 }), string.Empty);

            // Several cases share identical attribute sets. When a class id is added here,
            // CreateModel must get a case for the same id or the model falls through to a plain
            // Product with a warning.
            switch (classId)
            {
                //Fancoil
                case 4408899:
                    // Object-typed attributes carry the model type's short name as their last
                    // argument, so renaming one of these types changes the stored hint.
                    value.AddAttribute(1648, typeof(object), GetName(new { cnDimData = (short)1648 }), typeof(CnDeviceDimData).Name);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    value.AddAttribute(1631, typeof(object), GetName(new { hnDpCurve = (short)1631 }), typeof(HnDpCurve).Name);
                    value.AddAttribute(1632, typeof(object), GetName(new { cnDpCurve = (short)1632 }), typeof(CnDpCurve).Name);
                    // The connection-port sizes attribute is an array of entries, hence object[]
                    // rather than object.
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    break;
                //Fan
                case 4277825:
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    value.AddAttribute(1650, typeof(object), GetName(new { airDeviceDimData = (short)1650 }), typeof(AirDeviceDimData).Name);
                    break;
                //ClimateBeams
                case 4342595:
                    value.AddAttribute(1650, typeof(object), GetName(new { airDeviceDimData = (short)1650 }), typeof(AirDeviceDimData).Name);
                    break;
                //Air terminal devices:
                case 4474177: //Diffusers
                case 4476737: //grilles
                case 4477761: //Outlets
                case 5784897: //Slot diffusers
                    // Air terminals get airFlow in addition to the rectangle and range block that
                    // the component classes below also receive.
                    value.AddAttribute(1513, typeof(string), GetName(new { airFlow = (short)1513 }), string.Empty);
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
                //Components:
                case 4474433: //CoolingCoils
                case 4610113: //HeatingCoils
                case 5462081: //Humidifiers
                case 5724225: //Heat pumps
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
                case 4408129:
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    value.AddAttribute(6614, typeof(object[]), GetName(new { mcrQMDParamMapping = (short)6614 }), typeof(McrQMDParamsMapping).Name);
                    break;
                //Distribution box
                case 4342852:
                    value.AddAttribute(1111, typeof(Int16), GetName(new { connectLeftX = (short)1111 }), string.Empty);
                    value.AddAttribute(1113, typeof(Int16), GetName(new { connectLeftY = (short)1113 }), string.Empty);
                    value.AddAttribute(1114, typeof(Int16), GetName(new { connectRightX = (short)1114 }), string.Empty);
                    value.AddAttribute(1654, typeof(object), GetName(new { dimensionLW = (short)1654 }), typeof(CdLw).Name);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(6614, typeof(object[]), GetName(new { mcrQMDParamMapping = (short)6614 }), typeof(McrQMDParamsMapping).Name);
                    break;
                //Duct series & fittings
                case 6242882: //Circular duct elbows
                case 6244930: //Duct bends-non circular
                case 6246210: //Duct branches
                case 6246466: //Duct dampers
                case 6246978: //Duct neck rings 
                case 6247234: //Duct transitions
                case 6247490: //Ducts
                case 6248514: //Slotted Ducts
                case 6248770: //Takeoff fittings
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
                    value.AddAttribute(1161, typeof(List<short>), GetName(new { attributes = (short)1161 }), string.Empty);
                    value.AddAttribute(1153, typeof(List<short>), GetName(new { line = (short)1153 }), string.Empty);
                    value.AddAttribute(1704, typeof(object[]), GetName(new { advVanesGraphics = (short)1704 }), typeof(CGuidedVanes).Name);
                    value.AddAttribute(1162, typeof(short), GetName(new { cirDuctSubType = (short)1162 }), string.Empty);
                    value.AddAttribute(1106, typeof(List<short>), GetName(new { eqLenCoefData = (short)1106 }), string.Empty);
                    value.AddAttribute(1380, typeof(float), GetName(new { minimumLength = (short)1380 }), string.Empty);
                    value.AddAttribute(1381, typeof(float), GetName(new { versatility = (short)1381 }), string.Empty);
                    break;
                //Duct series & fittings
                case 6243394: //Circular duct tees, taps & joints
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
                    value.AddAttribute(1153, typeof(List<short>), GetName(new { line = (short)1153 }), string.Empty);
                    value.AddAttribute(1162, typeof(short), GetName(new { cirDuctSubType = (short)1162 }), string.Empty);
                    value.AddAttribute(1161, typeof(List<short>), GetName(new { attributes = (short)1161 }), string.Empty);
                    break;
                //manifold
                case 4607304:
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1107, typeof(List<short>), GetName(new { minFlow = (short)1107 }), string.Empty);
                    value.AddAttribute(1108, typeof(List<short>), GetName(new { maxFlow = (short)1108 }), string.Empty);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    value.AddAttribute(1651, typeof(object), GetName(new { dpInter = (short)1651 }), typeof(DpCurve).Name);
                    value.AddAttribute(1652, typeof(object[]), GetName(new { aDpCurves = (short)1652 }), typeof(ADpCurves).Name);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(1153, typeof(List<short>), GetName(new { line = (short)1153 }), string.Empty);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    break;
                //pump
                case 5591112:
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    value.AddAttribute(1657, typeof(object[]), GetName(new { ecpdPoints = (short)1657 }), typeof(QvDpPoints).Name);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    break;
                //gas product
                case 4409160:
                case 5457736:
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    // Removing productPaths here undoes the common attribute added before the
                    // switch, so the final template for this class never carries it.
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                //External Well
                case 5721939: // External Well
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    break;
                //Sprinkler product
                case 5264215: // Sprinkler
                    value.AddAttribute(1651, typeof(object), GetName(new { dpInter = (short)1651 }), typeof(DpCurve).Name);
                    value.AddAttribute(1513, typeof(string), GetName(new { airFlow = (short)1513 }), string.Empty);
                    value.AddAttribute(1522, typeof(string), GetName(new { wetArea = (short)1522 }), string.Empty);
                    value.AddAttribute(1309, typeof(float), GetName(new { approvedArea = (short)1309 }), string.Empty);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                //Water device
                case 4478807:
                    value.AddAttribute(1304, typeof(float), GetName(new { minInTemp = (short)1304 }), string.Empty);
                    value.AddAttribute(1305, typeof(float), GetName(new { maxInTemp = (short)1305 }), string.Empty);
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(1306, typeof(float), GetName(new { partialLoadTemp = (short)1306 }), string.Empty);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    value.AddAttribute(1184, typeof(short), GetName(new { conduitSize = (short)1184 }), string.Empty);
                    // minFlowRate and maxFlowRate are part of the water-device template only while
                    // this feature flag is on, so two runs with different flag states yield
                    // different attribute sets for the same class.
                    if (ConnectorDistanceFeature.IsEnabled)
                    { 
                        value.AddAttribute(1345, typeof(float), GetName(new { minFlowRate = (short)1345 }), string.Empty); 
                        value.AddAttribute(1385, typeof(float), GetName(new { maxFlowRate = (short)1385 }), string.Empty);  
                    }

                    // The removal runs whether or not the feature flag added the flow-rate
                    // attributes.
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                //Other device
                case 4479048:
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    value.AddAttribute(1651, typeof(object), GetName(new { dpInter = (short)1651 }), typeof(DpCurve).Name);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    value.AddAttribute(1366, typeof(float), GetName(new { maximumPressure = (short)1366 }), string.Empty);
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                case 5460808: //substation
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    value.AddAttribute(1649, typeof(object), GetName(new { hnDimData = (short)1649 }), typeof(HnDeviceDimData).Name);
                    value.AddAttribute(1631, typeof(object), GetName(new { hnDpCurve = (short)1631 }), typeof(HnDpCurve).Name);
                    value.AddAttribute(1648, typeof(object), GetName(new { cnDimData = (short)1648 }), typeof(CnDeviceDimData).Name);
                    value.AddAttribute(1632, typeof(object), GetName(new { cnDpCurve = (short)1632 }), typeof(CnDpCurve).Name);
                    value.AddAttribute(1688, typeof(object), GetName(new { wnDimData = (short)1688 }), typeof(WnDeviceDimData).Name);
                    value.AddAttribute(1689, typeof(object), GetName(new { wnDpCurve = (short)1689 }), typeof(WnDpCurve).Name);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                case 5392456: //heating radiator
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    value.AddAttribute(6612, typeof(object[]), GetName(new { mcrRectangleWV = (short)6612 }), typeof(CMcrRectanglesWV).Name);
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    value.AddAttribute(1301, typeof(List<float>), GetName(new { lineData = (short)1301 }), string.Empty);
                    value.AddAttribute(1307, typeof(List<float>), GetName(new { arrowData = (short)1307 }), string.Empty);
                    value.AddAttribute(6001, typeof(byte), GetName(new { availabilityMask = (short)6001 }), string.Empty);
                    value.AddAttribute(1710, typeof(object[]), GetName(new { effectiveArea = (short)1710 }), typeof(CEffectiveArea).Name);
                    value.Attributes.Remove(GetName(new { productPaths = (short)1604 }));
                    break;
                case 4477527: //handling radiator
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
                case 5591880:
                    value.AddAttribute(1695, typeof(object[]), GetName(new { pipeConnectionInfo = (short)1695 }), typeof(QpdPipeConnectionInfo).Name);
                    // Shunt registers line as a single short, while other classes register the
                    // same key 1153 as List<short>.
                    value.AddAttribute(1153, typeof(short), GetName(new { line = (short)1153 }), string.Empty);
                    value.AddAttribute(1694, typeof(object), GetName(new { mainPipeElectConnDimData = (short)1694 }), typeof(QpdElectConnDimData).Name);
                    break;

                case 5724232: // other pipe component
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                // The attribute set for 6248008 matches the "other pipe component" case; the two
                // are listed apart because CreateModel maps them to different product classes.
                case 6248008:
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                // Only subLanguageKeys is added for these classes; every other attribute comes
                // from the base and common templates.
                case 5649224:
                case 5655895:
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                case 5719635:
                    value.AddAttribute(1304, typeof(float), GetName(new { minInTemp = (short)1304 }), string.Empty);
                    value.AddAttribute(1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    value.AddAttribute(1647, typeof(object[]), GetName(new { connectionPortSizes = (short)1647 }), typeof(CConnectionPortSizes).Name);
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                case 5724243:
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                case 5461576:
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                //Radiator Valve
                case 4411976: //handling valve
                case 5396040: //radiator valve
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    value.AddAttribute(1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);
                    break;
                case 5920328: // balance valve
                    value.AddAttribute(1110, typeof(List<short>), GetName(new { entryCategoryInternalNames = (short)1110 }), string.Empty);
                    value.AddAttribute(1221, typeof(List<long>), GetName(new { subLanguageKeys = (short)1221 }), string.Empty);
                    break;
                // Pipe-series classes carrying tube-series and flexible-pipe data; other pipe
                // classes listed in CreateModel receive smaller sets below.
                case 6243408:
                case 6243411:
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1605, typeof(object[]), GetName(new { tubeSeries = (short)1605 }), typeof(TubeSeries).Name);
                    value.AddAttribute(1643, typeof(object[]), GetName(new { flexiblePipe = (short)1643 }), typeof(FlexiblePipe).Name);
                    value.AddAttribute(1578, typeof(string), GetName(new { seriesType = (short)1578 }), string.Empty);
                    value.AddAttribute(1303, typeof(List<float>), GetName(new { dimensionData = (short)1303 }), string.Empty);
                    value.AddAttribute(1332, typeof(float), GetName(new { diameter = (short)1332 }), string.Empty);
                    value.AddAttribute(1340, typeof(float), GetName(new { maxLength = (short)1340 }), string.Empty);
                    value.AddAttribute(1151, typeof(short), GetName(new { shapeType = (short)1151 }), string.Empty);
                    break;
                case 6242899:
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1106, typeof(List<short>), GetName(new { eqLenCoefData = (short)1106 }), string.Empty);
                    break;
                case 6242896:
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1106, typeof(List<short>), GetName(new { eqLenCoefData = (short)1106 }), string.Empty);
                    value.AddAttribute(1696, typeof(object[]), GetName(new { equivalentLength = (short)1696 }), typeof(EquivalentLength).Name);
                    value.AddAttribute(1701, typeof(object[]), GetName(new { resistanceCoefficients = (short)1701 }), typeof(CZeta_Value).Name);
                    break;
                case 6244944:
                case 6246992:
                case 6247504:
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1696, typeof(object[]), GetName(new { equivalentLength = (short)1696 }), typeof(EquivalentLength).Name);
                    value.AddAttribute(1701, typeof(object[]), GetName(new { resistanceCoefficients = (short)1701 }), typeof(CZeta_Value).Name);
                    break;
                // Most pipe-series ids land here and get only the naming fields plus resistance
                // coefficients.
                case 5260880: // pipe sprinkler 
                case 6244947:
                case 6245968:
                case 6245971:
                case 6246224:
                case 6246227:
                case 6246480:
                case 6246483:
                case 6246995:
                case 6247507:
                case 6248528:
                case 6248531:
                case 6248784:
                case 6248787:
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1701, typeof(object[]), GetName(new { resistanceCoefficients = (short)1701 }), typeof(CZeta_Value).Name);
                    break;
                // Electrical classes with drive and connection data. Class 3159857 maps to the
                // same model in CreateModel but has its own case below with only two attributes.
                case 3158321:
                case 3158577:
                case 3158579:
                case 3158833:
                case 3158835:
                case 3159089:
                case 3159091:
                case 3159345:
                case 3159347:
                case 3159601:
                case 3159603:
                case 3159859:
                case 3160369:
                case 3160371:
                case 3225395:
                case 3290931:
                case 3356467:
                case 3422003:
                case 3485747:
                case 3487027:
                case 3487283:
                case 3488049:
                    value.AddAttribute(1523, typeof(string), GetName(new { engNameElec = (short)1523 }), string.Empty);
                    value.AddAttribute(1160, typeof(short), GetName(new { qpdElectSubTypeCode = (short)1160 }), string.Empty);
                    value.AddAttribute(1524, typeof(string), GetName(new { engNameGroup = (short)1524 }), string.Empty);
                    value.AddAttribute(1111, typeof(short), GetName(new { connectLeftX = (short)1111 }), string.Empty);
                    value.AddAttribute(1113, typeof(short), GetName(new { connectLeftY = (short)1113 }), string.Empty);
                    value.AddAttribute(1114, typeof(short), GetName(new { connectRightX = (short)1114 }), string.Empty);
                    value.AddAttribute(1310, typeof(float), GetName(new { productPowerEta = (short)1310 }), string.Empty);
                    value.AddAttribute(1158, typeof(short), GetName(new { vsdVoltage = (short)1158 }), string.Empty);
                    value.AddAttribute(1159, typeof(short), GetName(new { vsdPower = (short)1159 }), string.Empty);
                    value.AddAttribute(1333, typeof(float), GetName(new { vsdPowerLossZero = (short)1333 }), string.Empty);
                    value.AddAttribute(1163, typeof(short), GetName(new { vsdCurrent = (short)1163 }), string.Empty);
                    value.AddAttribute(1361, typeof(List<float>), GetName(new { vsdFn = (short)1361 }), string.Empty);
                    value.AddAttribute(1362, typeof(List<float>), GetName(new { vsdPv = (short)1362 }), string.Empty);
                    value.AddAttribute(1376, typeof(float), GetName(new { vsdDegreeUpgrading = (short)1376 }), string.Empty);
                    break;
                case 3159857:
                    value.AddAttribute(1523, typeof(string), GetName(new { engNameElec = (short)1523 }), string.Empty);
                    value.AddAttribute(1160, typeof(short), GetName(new { qpdElectSubTypeCode = (short)1160 }), string.Empty);
                    break;
                //Cable Tray Fittings
                case 4346947:
                case 4871235:
                case 5395523:
                case 5461059:
                case 5526595:
                case 5657667:
                case 5788739:
                    value.AddAttribute(1511, typeof(string), GetName(new { libraryType = (short)1511 }), string.Empty);
                    value.AddAttribute(1569, typeof(string), GetName(new { subCategoryName = (short)1569 }), string.Empty);
                    value.AddAttribute(6500, typeof(string), GetName(new { subCategoryInternalName = (short)6500 }), string.Empty);
                    value.AddAttribute(1563, typeof(string), GetName(new { consHeight = (short)1563 }), string.Empty);
                    value.AddAttribute(1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
                    value.AddAttribute(6611, typeof(object[]), GetName(new { mcrRectangles = (short)6611 }), typeof(CMcrRectangles).Name);
                    value.AddAttribute(6610, typeof(object[]), GetName(new { mcrRectangleRange = (short)6610 }), typeof(CMcrRectangleRange).Name);
                    value.AddAttribute(1610, typeof(object[]), GetName(new { rectangleRange = (short)1610 }), typeof(CRectangleRange).Name);
                    // Key 1153 is stored here under the literal name "qpdSubTypeCode" as a single
                    // short, not the name that GetName gives for line in other cases. Lookups by
                    // name for this key therefore differ by class.
                    value.AddAttribute(1153, typeof(short), "qpdSubTypeCode", string.Empty);
                    value.AddAttribute(1106, typeof(List<short>), GetName(new { eqLenCoefData = (short)1106 }), string.Empty);
                    break;
                //Conduit Fittings
                case 5521987:
                case 5522243:
                case 5524035:
                case 5526083:
                case 5526339:
                case 6247491:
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
            return value;
        }

        /// <summary>
        /// The light template is a reduced attribute set that is the same for every class, apart
        /// from airFlow for air terminals. The product parameter is dynamic, so AddAttribute on it
        /// binds at run time through Microsoft.CSharp.
        /// </summary>
        public Product GetProductLightTemplate(uint classId, dynamic product = null)
        {
            // With a dynamic product, the null-coalescing result is dynamic, so the return type is
            // checked only at run time. A non-Product argument fails on return, not at the call.
            var value = product ?? CreateModel(classId);

            AddBaseElementLightTemplate(classId, value);
            // Keys are cast to short explicitly here because the call is dynamically bound;
            // without the cast the run-time binder sees an int argument.
            value.AddAttribute((short)1549, typeof(string), GetName(new { version = (short)1549 }), string.Empty);
            value.AddAttribute((short)1525, typeof(string), GetName(new { state = (short)1525 }), string.Empty);
            value.AddAttribute((short)1150, typeof(short), GetName(new { productType = (short)1150 }), string.Empty);
            value.AddAttribute((short)1604, typeof(List<string>), GetName(new { productPaths = (short)1604 }), string.Empty);
            value.AddAttribute((short)1550, typeof(string), GetName(new { distinguish = (short)1550 }), string.Empty);
            value.AddAttribute((short)1200, typeof(Int64), GetName(new { entryDate = (short)1200 }), string.Empty);


            // These attributes are added for every class in the light template, even those whose
            // full template never includes them.
            value.AddAttribute((short)1102, typeof(List<short>), GetName(new { flowRange = (short)1102 }), string.Empty);
            value.AddAttribute((short)1611, typeof(object[]), GetName(new { rectangles = (short)1611 }), typeof(CRectangles).Name);
            value.AddAttribute((short)1162, typeof(short), GetName(new { cirDuctSubType = (short)1162 }), string.Empty);
            value.AddAttribute((short)1100, typeof(short), GetName(new { productCategory = (short)1100 }), string.Empty);
            value.AddAttribute((short)1517, typeof(string), GetName(new { productPurpose = (short)1517 }), string.Empty);

            // The single | operator evaluates all four comparisons. The result is the same as with
            // ||, just without short-circuiting.
            if (classId == 5784897 | //Slot diffusers
                classId == 4474177 | //Diffusers
                classId == 4476737 | // grilles
                classId == 4477761)   //Outlets
            {
                value.AddAttribute((short)1513, typeof(string), GetName(new { airFlow = (short)1513 }), string.Empty);
            }
            return value;
        }

        /// <summary>
        /// Maps a class id to its product model subclass. Unknown ids return a plain Product and
        /// record a warning instead of throwing, so callers always get a non-null model.
        /// </summary>
        public static Product CreateModel(uint classId)
        {
            switch (classId)
            {
                //Fancoil
                case 4408899:
                    return new FancoilProduct();
                //Fan
                case 4277825:
                    return new FanProduct();
                    // Air terminal devices:
                case 4474177: //Diffusers
                case 4476737: //grilles
                case 4477761: //Outlets
                case 5784897: //Slot diffusers
                    return new AirTerminalDevicesProduct();
                //klimabeams
                case 4342595:
                    return new ClimateBeamsProduct();
                //Components:
                case 4474433: //CoolingCoils
                case 4610113: //HeatingCoils
                case 5462081: //Humidifiers
                case 5724225: //Heat pumps
                    return new ComponentsProduct();
                //AccessPanel
                case 4408129:
                    return new AccessPanelProduct();
                //Distribution box
                case 4342852:
                    return new DistributionBoxProduct();
                //Duct series & fittings
                case 6242882: //Circular duct elbows
                case 6243394: //Circular duct tees, taps & joints
                case 6244930: //Duct bends-non circular
                case 6246210: //Duct branches
                case 6246466: //Duct dampers
                case 6246978: //Duct neck rings 
                case 6247234: //Duct transitions
                case 6247490: //Ducts
                case 6248514: //Slotted Ducts
                case 6248770: //Takeoff fittings
                    return new DuctSeriesAndFittingsProduct();
                //manifold
                case 4607304:
                    return new ManifoldProduct();
                case 5591112:
                    return new PumpProduct();
                //Gas product
                case 4409160: // Gas Boiler
                case 5457736: // Gas Water Heater
                    return new GasProduct();
                //Gas valve product
                case 5654344: // Gas valve
                    return new GasValveProduct();
                //External Well product
                case 5721939: // External Well
                    return new ExternalWellProduct();
                //Sprinkler product
                case 5264215: // Sprinkler
                    return new SprinklerProduct();
                case 4477527: //handling radiator
                case 5392456: //heating radiator
                    return new RadiatorsProduct();
                //Water device product
                case 4478807:
                    return new WaterDeviceProduct();
                //Other device product
                case 4479048:
                    return new OtherDeviceProduct();
                case 5460808: //substation
                    return new SubstationProduct();
                case 5591880:
                    return new ShuntProduct();
                case 5724232: // other pipe component
                    return new OtherPipeComponentProduct();
                case 6248008:
                    return new OtherValveProduct();
                case 5649224:
                    return new ThreePortValveProduct();
                case 5655895:
                    return new MixingValveProduct();
                case 5719635:
                    return new SewerDeviceProduct();
                case 5724243:
                    return new SewerComponentProduct();
                case 5461576:
                    return new StopValveProduct();
                case 5527126:
                    return new VenturiValveProduct();
                //Radiator Valve product
                case 4411976: //handling valve
                case 5396040: //radiator valve
                    return new RadiatorValveProduct();
                case 5920328: // balance valve
                    return new BalancingValveProduct();
                //pipe product
                case 5260880:
                case 6242896:
                case 6242899:
                case 6243408:
                case 6243411:
                case 6244944:
                case 6244947:
                case 6245968:
                case 6245971:
                case 6246224:
                case 6246227:
                case 6246480:
                case 6246483:
                case 6246992:
                case 6246995:
                case 6247504:
                case 6247507:
                case 6248528:
                case 6248531:
                case 6248784:
                case 6248787:
                    return new PipeSeriesAndFittingsProduct();
                //Electrical product
                case 3158321: // Cable_Facility.3158321
                case 3158577:
                case 3158579: // Electric-Heater.3158579
                case 3158833: // Isolating_Switch.3158833
                case 3158835:
                case 3159089:
                case 3159091: // Power-Factor-Correction.3159091
                case 3159345: // Stand_Alone.3159345
                case 3159347: // Stand_Alone_Connection_manual_counter.3159347
                case 3159601: // Three_Phase-Switch_-Manual_Motors_4-20_kW.3159601
                case 3159603: // Three_Phase-Switch_-Manual_Motors_under_4_kW.3159603
                case 3159857: // Three_Phase-Switch_-Soft_Motors_under_160_kW.3159857
                case 3159859: // Three_Phase-Switch_-Star-Delta_Motors_under_160_kW.3159859
                case 3160369: // Variable_Speed_Drive.3160369
                case 3160371: // Variable_Speed_Drive_Disconnector_Switch.3160371
                case 3225395: // Stand_Alone_Simple.3225395
                case 3290931: // Thermal_Fuse.3290931
                case 3356467: // Three_Phase-Switch_-Manual_Motors_20-45_kW.3356467
                case 3422003: // Three_Phase-Switch_-Manual_Motors_45-75_kW.3422003
                case 3485747: // Cooling_Ceiling.3485747
                case 3487027: // Series_connection_inductors.3487027
                case 3487283: // Rigid_Capacitors.3487283
                case 3488049: // Filter_Connection_Control.3488049
                    return new ElectricalProduct();
                //Cable Tray Fittings
                case 4346947: //Cable_Elbow.4346947
                case 4871235: // Reducing_Connector.4871235
                case 5395523: // Cable_Gully.5395523
                case 5461059: // Right_Hand_Connector.5461059
                case 5526595: // External_Connector.5526595
                case 5657667: // D_-_Way_Junction.5657667
                case 5788739: // X_-_Way_Junction.5788739
                    return new CableTrayFittingsProduct();
                //Conduit Fittings
                case 5521987: // D_-_Way_Junction.5521987
                case 5522243: // External_Width_Connector.5522243
                case 5524035: // Internal_Width_Connector.5524035
                case 5526083: // Vertical_Bend_Connector.5526083
                case 5526339: // X_-_Way_Junction.5526339
                case 6247491://  conduit fitting 90 bend
                    return new ConduitFittingsProduct();
                // The warning is added to a new ErrorHandler instance created just for this call.
                default:
                    Product unknownProduct = new Product();
                    ErrorHandler eh = new ErrorHandler();
                    eh.AddWarning("Unknown classID: " + classId.ToString());
                    return unknownProduct;
            }
        }

    }
}
