/*
 * Models a distribution box whose length, width and height are each linked to a QMD label through
 * the McrQMDParamsMapping attribute, an array of byte-field records keyed by dimension name. After
 * a read it loads dimensions, rewrites the connection-port attribute and builds DLwList from the
 * discharge sound attenuation attribute. Before a save it runs the reverse path: it writes the
 * outlet duct sizes from the mapped dimensions and turns DLwList back into a single attenuation
 * record. The Selected properties, HasInvalidMappings and UpdateDimensions all read the mapping
 * through GetParamsMappingValue, and new products get BW, BH and BL as default labels.
 */
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Models.Products
{
    public class DistributionBoxProduct : Product
    {

        /// <summary>
        /// Number of connection ports with IDs from 210 to 219 inclusive. HandleConnectionPorts
        /// recomputes it only when the port list is not empty, and Clone copies it.
        /// </summary>
        public int ExtraDuctConnectionCount { get; set; }

        /// <summary>
        /// Member names are used verbatim, through ToString, as the DimensionType keys stored in
        /// the mapping records. Renaming one, including the lowercase width and height, stops
        /// existing records from matching.
        /// </summary>
        public enum DistributionBoxDimension
        {
            Length,
            width,
            height
        }

        /// <summary>
        /// Reads and writes the QMD label mapped to Length; the getter yields an empty string when
        /// no record matches. SelectedWidth and SelectedHeight work the same way with their own
        /// keys.
        /// </summary>
        public string SelectedLength
        {
            get { return GetParamsMappingValue(DistributionBoxDimension.Length.ToString()); }
            set { SetParamsMappingValue(DistributionBoxDimension.Length.ToString(), value); }
        }

        public string SelectedWidth
        {
            get { return GetParamsMappingValue(DistributionBoxDimension.width.ToString()); }
            set { SetParamsMappingValue(DistributionBoxDimension.width.ToString(), value); }
        }

        public string SelectedHeight
        {
            get { return GetParamsMappingValue(DistributionBoxDimension.height.ToString()); }
            set { SetParamsMappingValue(DistributionBoxDimension.height.ToString(), value); }
        }

        /// <summary>
        /// List containing the descharge sound values only to be used by the UI
        /// The array in the product is an array, but only contains one OverridedMagiQpd.QvDpLwPointsGeneral, set to the first element only
        /// </summary>
        public List<QvDpLwPointsGeneral> DLwList { get; set; }



        /// <summary>
        /// The order matters. Dimensions come from the QMD params first and ports are rewritten
        /// from the port size list. The base read then runs, and only after it is DLwList rebuilt
        /// from the lw field of the discharge sound attenuation attribute.
        /// </summary>
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            //this will get the values from the QMD
            UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
            HandleConnectionPorts();
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
            //this will get the values from the old schema
            ProductAttribute dischargeSoundAttenuationAttr;
            TryGetAttribute(CommonUtils.GetName<QdBoxDischargeSoundAttenuationReal>(() => OverridedMagiQpd.QdBoxDischargeSoundAttenuationReal.lw), out dischargeSoundAttenuationAttr);
            DLwList = dischargeSoundAttenuationAttr.DLwArrayToList();
        }

        /// <summary>
        /// check if Width, Height and Length are mapped to a valid dimension
        /// if they are not mapped then show 0 dimensions
        /// also `SelectedWidth` == "BW" && `SelectedHeight` == "BH" && `SelectedLength` == "BL" when the config condition == Inlet Specific (MC)
        /// </summary>
        /// <returns></returns>
        public bool HasInvalidMappings()
        {
            // Example: Dimensions are named BW, BH and BL, and the mappings are Length to BL,
            // width to BW and height to BX. The height lookup fails, so the method returns true.
            // An unmapped dimension yields an empty string, which also counts as invalid unless
            // some dimension has an empty name.
            var dimensions = Dimensions.Select(d => d.Name);
            var mappedValues = Enum.GetNames(typeof(DistributionBoxDimension)).Select(i => GetParamsMappingValue(i));
            foreach (var mappedValue in mappedValues)
            {
                var shouldInvalidate = !dimensions.Any(valid => valid == mappedValue);
                if (shouldInvalidate)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverses the read path. QMD params are written from dimensions and ports are rewritten.
        /// The outlet duct width, height and length attributes are filled from the mapped
        /// dimensions, and DLwList is folded into the attenuation attribute before the base save
        /// runs.
        /// </summary>
        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            UpdateQmodelParamsFromDimensions();
            HandleConnectionPorts();

            UpdateDimensions();
            DLwListToArray();

            base.ProductUpdateBeforeSave(updateVersion);
        }

        public void HandleConnectionPorts()
        {
            // The list is fetched once and serves both for the count and for the stored array.
            List<CConnectionPortSizes> dLwList = GetConnectionPortSizeList(true);
            // When ports exist, every ID from 210 through 219 is counted and the whole list is
            // stored as object[]. For example, IDs 1, 210, 219 and 220 give a count of 2. When
            // none exist the attribute is cleared and ExtraDuctConnectionCount keeps its earlier
            // value.
            if (dLwList.Count > 0)
            {
                //duct connections - custom
                ExtraDuctConnectionCount = dLwList.Count(p => p.connectionpointID >= 210 && 
                                                              p.connectionpointID <= 219);
                ProductAttribute connectionPortSizesAttribute;
                if (TryGetAttribute(CommonUtils.GetName<QdEquipCategoryConnectionPort>(() => OverridedMagiQpd.QdEquipCategoryConnectionPort.DpEquipCategoryConnectionPorts), out connectionPortSizesAttribute))
                {
                    connectionPortSizesAttribute.SetValue<object[]>(dLwList.ToArray());
                }
            }
            else
            {
                ProductAttribute connectionPortSizesAttribute;
                if (TryGetAttribute(CommonUtils.GetName<QdEquipCategoryConnectionPort>(() => OverridedMagiQpd.QdEquipCategoryConnectionPort.DpEquipCategoryConnectionPorts), out connectionPortSizesAttribute))
                {
                    connectionPortSizesAttribute.Clear();
                }
            }
        }

        public void DLwListToArray()
        {
            // Only the first DLwList entry is written, after conversion by
            // SetDLwSoundAttenuationStructure. A null or empty list, or a first entry whose
            // Lw63AsLong is -999, sets the attribute to null instead. If the attribute is absent,
            // neither branch changes anything.
            if (DLwList != null && DLwList.Count > 0 && DLwList[0].Lw63AsLong != -999L)
            {
                CdLw dLw = SetDLwSoundAttenuationStructure(DLwList[0]);
                ProductAttribute dischargeSoundAttenuationAttribute;
                if (TryGetAttribute(CommonUtils.GetName<QdBoxDischargeSoundAttenuationReal>(() => OverridedMagiQpd.QdBoxDischargeSoundAttenuationReal.lw), out dischargeSoundAttenuationAttribute))
                {
                    dischargeSoundAttenuationAttribute.SetValue<object>(dLw);
                }
            }
            else
            {
                ProductAttribute dischargeSoundAttenuationAttribute;
                if (TryGetAttribute(CommonUtils.GetName<QdBoxDischargeSoundAttenuationReal>(() => OverridedMagiQpd.QdBoxDischargeSoundAttenuationReal.lw), out dischargeSoundAttenuationAttribute))
                {
                    dischargeSoundAttenuationAttribute.SetValue<object>(null);
                }
            }
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            // An empty argument selects a default exclusion list that depends on IsLodOnly; any
            // other argument goes to the base unchanged.
            if (exclude.Equals(string.Empty))
            {
                if (IsLodOnly)
                {
                    base.HandleExcludeApplication("MC221,MRV182");
                }
                else
                {
                    base.HandleExcludeApplication("MC221,MRV173");
                }
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            // Defaults are written only when the mapping attribute has no value yet, so products
            // that already carry mappings keep them. Each SetParamsMappingValue call rereads the
            // attribute, so the second and third calls append to the array the first call created.
            if (Attributes["McrQMDParamsMapping"].GetValue<object[]>() == null)
            {
                SetParamsMappingValue(DistributionBoxDimension.width.ToString(), "BW");
                SetParamsMappingValue(DistributionBoxDimension.height.ToString(), "BH");
                SetParamsMappingValue(DistributionBoxDimension.Length.ToString(), "BL");
            }

            base.ProductSpecificInitializationOnCreate(isCreatedByTemplate, qbaseController);
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            var clone = base.Clone<DistributionBoxProduct>(selectedAttributes, cloneClassID, selectedDatasets) as DistributionBoxProduct;
            // The base clone is cast to this class, and this property is then copied onto it
            // explicitly.
            clone.ExtraDuctConnectionCount = this.ExtraDuctConnectionCount;
            return clone;
        }

        /// <summary>
        /// Handles width, height and length in turn. For each, it finds the Dimension whose Name
        /// equals the mapped label and parses its Value with the invariant culture. A missing
        /// mapping, no matching dimension, an unparsable value or a parsed 0 all fall back to 100.
        /// The result is truncated to short, so a value of 250.9 for BW writes 250 into the outlet
        /// duct width attribute.
        /// </summary>
        private void UpdateDimensions()
        {
            float defaultDimension = 0;
            if (SelectedWidth != null && !SelectedWidth.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(SelectedWidth)))
            {
                float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(SelectedWidth))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out defaultDimension);
            }
            if (defaultDimension == 0)
            {
                defaultDimension = 100;
            }
            ProductAttribute width;
            if(TryGetAttribute(CommonUtils.GetName<QdOutletDuctWidth>(() => QdOutletDuctWidth.dOutletDuctWidth), out width))
            {
                width.SetValue((short)Math.Truncate(defaultDimension));
            }
            // The reset keeps one dimension's parsed value from carrying into the next when its
            // lookup or parse fails.
            defaultDimension = 0;
            if (SelectedHeight != null && !SelectedHeight.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(SelectedHeight)))
            {
                float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(SelectedHeight))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out defaultDimension);
            }
            if (defaultDimension == 0)
            {
                defaultDimension = 100;
            }
            ProductAttribute height;
            if (TryGetAttribute(CommonUtils.GetName<QdOutletDuctHeight>(() => QdOutletDuctHeight.dOutletDuctHeight), out height))
            {
                height.SetValue((short)Math.Truncate(defaultDimension));
            }
            defaultDimension = 0;
            if (SelectedLength != null && !SelectedLength.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(SelectedLength)))
            {
                float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(SelectedLength))?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out defaultDimension);
            }
            if (defaultDimension == 0)
            {
                defaultDimension = 100;
            }
            ProductAttribute length;
            if (TryGetAttribute(CommonUtils.GetName<QdOutletDuctLength>(() => QdOutletDuctLength.dOutletDuctLength), out length))
            {
                length.SetValue((short)Math.Truncate(defaultDimension));
            }
        }

        /// <summary>
        /// Scans the records in order and returns the QmdLabel of the first record whose
        /// DimensionType matches currentDimension exactly, case-sensitively. Both fields are passed
        /// through CommonUtils.TrimEnd, decoded as ASCII and trimmed before use. A null attribute
        /// or no match returns an empty string.
        /// </summary>
        private string GetParamsMappingValue(string currentDimension)
        {
            string mappedValue = string.Empty;
            var PropMappingQMD = Attributes["McrQMDParamsMapping"].GetValue<object[]>();

            
            if (PropMappingQMD != null)
            {
                

                foreach (OverridedMagiQpd.McrQMDParamsMapping mapping in PropMappingQMD)
                {

                    var currentDimensionFixed = CommonUtils.TrimEnd(mapping.DimensionType);
                    var returningDimension = Encoding.ASCII.GetString(currentDimensionFixed).Trim();

                    if (returningDimension.Equals(currentDimension))
                    {
                        var mappingFixed = CommonUtils.TrimEnd(mapping.QmdLabel);
                        mappedValue = Encoding.ASCII.GetString(mappingFixed).Trim();

                        break;
                    }
                }
            }
            return mappedValue;
        }

        /// <summary>
        /// Updates the first matching record in place or appends a new one. Labels are stored as
        /// ASCII bytes resized to 10 and keys resized to 20, so shorter text is padded with zero
        /// bytes and longer text is cut. For example, "BW" becomes 2 bytes plus 8 zeros.
        /// </summary>
        private void SetParamsMappingValue(string currentDimension, string mappingValue)
        {
            List<object> PropMappingQMDAux;
            object[] PropMappingQMD = Attributes["McrQMDParamsMapping"].GetValue<object[]>();
            if (PropMappingQMD == null)
            {
  
                PropMappingQMDAux = new List<object>();
            }
            else
            {

                // Copied into a list so a record can be appended; the records in it are the same
                // objects as in the original array.
                PropMappingQMDAux = PropMappingQMD.ToList();
            }

            var foundMapping = false;


            foreach (OverridedMagiQpd.McrQMDParamsMapping mapping in PropMappingQMDAux)
            {

                var currentDimensionFixed = CommonUtils.TrimEnd(mapping.DimensionType);
                var returningDimension = Encoding.ASCII.GetString(currentDimensionFixed).Trim();


                if (returningDimension.Equals(currentDimension))
                {
                    foundMapping = true;
                    // Assigning through the loop variable changes the record object held in
                    // PropMappingQMD itself. That is why the original array is what gets stored
                    // when a match is found.
                    mapping.QmdLabel = Encoding.ASCII.GetBytes(mappingValue);
                    Array.Resize(ref mapping.QmdLabel, 10);
                    break;
                }

            }


            //Does not exist Create a new Mapping
            if (!foundMapping)
            {
                OverridedMagiQpd.McrQMDParamsMapping mapping = new OverridedMagiQpd.McrQMDParamsMapping();
                mapping.DimensionType = Encoding.ASCII.GetBytes(currentDimension);
                Array.Resize(ref mapping.DimensionType, 20);

                mapping.QmdLabel = Encoding.ASCII.GetBytes(mappingValue);
                Array.Resize(ref mapping.QmdLabel, 10);

                PropMappingQMDAux.Add(mapping);

                // Only this branch replaces the array; when the attribute was null, this is where
                // it first gets a value.
                PropMappingQMD = PropMappingQMDAux.ToArray();
            }
            Attributes["McrQMDParamsMapping"].SetValue(PropMappingQMD);
        }

        /// <summary>
        /// Builds the record band by band from Lw63 to Lw8000. A value of 0 or below becomes 0 and
        /// anything else is cast to byte, so a Lw125AsLong of -5 gives 0 and 42 gives 42.
        /// </summary>
        private CdLw SetDLwSoundAttenuationStructure(QvDpLwPointsGeneral qvdplwPointsGeneral)
        {
            CdLw dLw = new CdLw();
            if (qvdplwPointsGeneral.Lw63AsLong <= 0)
            {
                dLw.dLw63 = 0;
            }
            else
            {
                dLw.dLw63 = (byte)qvdplwPointsGeneral.Lw63AsLong;
            }
            if (qvdplwPointsGeneral.Lw125AsLong <= 0)
            {
                dLw.dLw125 = 0;
            }
            else
            {
                dLw.dLw125 = (byte)qvdplwPointsGeneral.Lw125AsLong;
            }
            if (qvdplwPointsGeneral.Lw250AsLong <= 0)
            {
                dLw.dLw250 = 0;
            }
            else
            {
                dLw.dLw250 = (byte)qvdplwPointsGeneral.Lw250AsLong;
            }
            if (qvdplwPointsGeneral.Lw500AsLong <= 0)
            {
                dLw.dLw500 = 0;
            }
            else
            {
                dLw.dLw500 = (byte)qvdplwPointsGeneral.Lw500AsLong;
            }
            if (qvdplwPointsGeneral.Lw1000AsLong <= 0)
            {
                dLw.dLw1000 = 0;
            }
            else
            {
                dLw.dLw1000 = (byte)qvdplwPointsGeneral.Lw1000AsLong;
            }
            if (qvdplwPointsGeneral.Lw2000AsLong <= 0)
            {
                dLw.dLw2000 = 0;
            }
            else
            {
                dLw.dLw2000 = (byte)qvdplwPointsGeneral.Lw2000AsLong;
            }
            if (qvdplwPointsGeneral.Lw4000AsLong <= 0)
            {
                dLw.dLw4000 = 0;
            }
            else
            {
                dLw.dLw4000 = (byte)qvdplwPointsGeneral.Lw4000AsLong;
            }
            if (qvdplwPointsGeneral.Lw8000AsLong <= 0)
            {
                dLw.dLw8000 = 0;
            }
            else
            {
                dLw.dLw8000 = (byte)qvdplwPointsGeneral.Lw8000AsLong;
            }
            return dLw;
        }

    }
}
