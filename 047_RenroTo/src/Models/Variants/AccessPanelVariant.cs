/*
 * Maps an access panel's dimension roles (length, width, height, duct size) to dimension labels
 * stored on the parent product, then turns the dimension values those labels select into the saved
 * shape list and AirDeviceDimData. The mapping lives in the parent's McrQMDParamsMapping attribute
 * as fixed-width ASCII byte entries, so all variants of one product read and write the same
 * mapping. ClassSpecificInitializationOfVariant seeds that mapping once, and the Selected*
 * properties read and change it. VariantUpdateBeforeSave later looks the labels up in Dimensions
 * by name and rebuilds both saved attributes from the values it finds.
 */
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RenroTo.Models.Variants
{
    public class AccessPanelVariant : Variant
    {
        /// <summary>
        /// Each Selected* property reads or writes the label mapped to one dimension role, keyed by
        /// the enum member's name, for example "Length" to "L". The getter returns an empty string
        /// when no mapping exists, and the label is later matched against Dimensions names rather
        /// than used as a size.
        /// </summary>
        public string SelectedLength
        {
            get => GetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Length.ToString());
            set => SetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Length.ToString(), value);
        }
        public string SelectedWidth
        {
            get => GetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Width.ToString());
            set => SetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Width.ToString(), value);
        }
        public string SelectedHeight
        {
            get => GetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Height.ToString());
            set => SetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Height.ToString(), value);
        }
        public string SelectedDuctSize
        {
            get => GetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.DuctSize.ToString());
            set => SetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.DuctSize.ToString(), value);
        }

        /// <summary>
        /// The base save step runs first, then the shape list and the air device dimension data are
        /// rebuilt from the current mapped dimension values, so both saved attributes match the
        /// selection.
        /// </summary>
        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();
            UpdateShape();
            UpdateAirDeviceDimData();
        }

        public override void ClassSpecificInitializationOfVariant()
        {
            // The parent must be an AccessPanelProduct, otherwise the direct cast throws.
            AccessPanelProduct product = (AccessPanelProduct)this.Parent;

            object[] paramsMappingValues = product.Attributes["McrQMDParamsMapping"].GetValue<object[]>();
            //only do this once
            if (paramsMappingValues == null)
            {
                // Circular panels get duct size D and length L, and rectangular panels get width
                // B, height H and length L. The first SetParamsMappingValue call creates the
                // array, so on any later call the attribute is no longer null and labels changed
                // since are not reset.
                if (product.IsCircular)
                {
                    SetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.DuctSize.ToString(), "D");
                    SetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Length.ToString(), "L");
                }

                if (product.IsRectangle)
                {
                    SetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Width.ToString(), "B");
                    SetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Height.ToString(), "H");
                    SetParamsMappingValue(AccessPanelProduct.AccessPanelDimension.Length.ToString(), "L");
                }
            }
        }

        /// <summary>
        /// T is ignored and the copy is always an AccessPanelVariant; the attribute selection,
        /// class ID and dataset selection are passed through to the base clone.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = default(uint?),
            List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            return base.Clone<AccessPanelVariant>(selectedAttributes, cloneClassID, selectedDatasets);
        }

        /// <summary>
        /// Fills the AirDeviceDimData attribute with two sizes: d1 from the diameter or width, and
        /// d2 from the height, with 0 for a round size. The sizes come from a connection port when
        /// one qualifies, otherwise from the mapped dimension values.
        /// </summary>
        public void UpdateAirDeviceDimData()
        {
            // Only connection points with IDs 201 to 299 count, and the first match decides the
            // sizes.
            List<CConnectionPortSizes> cpsList = this.GetConnectionPortSizeList().FindAll(cps => cps.connectionpointID > 200 && cps.connectionpointID < 300);

            ProductAttribute cClassDimDataAttribute;
            this.TryGetAttribute(CommonUtils.GetName<AirDeviceDimData>(x => x.Fnc), out cClassDimDataAttribute);
            AirDeviceDimData cClassDimData = (AirDeviceDimData)cClassDimDataAttribute.GetValue<object>() ?? new AirDeviceDimData();

            cClassDimData.Fnc = 1; // 1 = Air-damper 2 = Wall intake 3 = Rain cap 4 = Bird screen 5 = Butterfly damper

            // Fixed warnings in MagiQ software
            cClassDimData.qvmin = 0;
            cClassDimData.qvmax = 0;
            cClassDimData.dpmin = 0;
            cClassDimData.dpmax = 0;

            // Port shape 0 is handled as round, so only b is used and d2 is 0; any other shape
            // uses b and h, for example b 400 and h 200 give d1 400 and d2 200.
            if (cpsList.Count > 0)
            {
                if (cpsList[0].shape == 0)
                {
                    cClassDimData.d1 = (short)cpsList[0].b;
                    cClassDimData.d2 = 0;
                }
                else
                {
                    cClassDimData.d1 = (short)cpsList[0].b;
                    cClassDimData.d2 = (short)cpsList[0].h;
                }
            }
            else
            {
                // Without a qualifying port the sizes come from Dimensions, found by the mapped
                // label. If the label is empty or no Dimension has that name, 100 is used; if the
                // value does not parse, TryParse leaves 0 and d1 becomes 0. Example:
                // SelectedDuctSize "D" with a Dimension D of "250.8" gives d1 250.
                if (((AccessPanelProduct)this.Parent).IsCircular)
                {
                    if (this.SelectedDuctSize != null && !this.SelectedDuctSize.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(this.SelectedDuctSize)))
                    {
                        float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(this.SelectedDuctSize))?.Value, out float parsed_width);
                        cClassDimData.d1 = (short)Math.Truncate(parsed_width);
                    }
                    else
                    {
                        cClassDimData.d1 = 100;
                    }

                    cClassDimData.d2 = 0;
                }
                else
                {
                    // Width and height are resolved independently, and each falls back to 100 when
                    // its label has no matching Dimension.
                    if (this.SelectedWidth != null && !this.SelectedWidth.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(this.SelectedWidth)))
                    {
                        float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(this.SelectedWidth))?.Value, out float parsed_width);
                        cClassDimData.d1 = (short)Math.Truncate(parsed_width);
                    }
                    else
                    {
                        cClassDimData.d1 = 100;
                    }

                    if (this.SelectedHeight != null && !this.SelectedHeight.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(this.SelectedHeight)))
                    {
                        float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(this.SelectedHeight))?.Value, out float parsed_height);
                        cClassDimData.d2 = (short)Math.Truncate(parsed_height);
                    }
                    else
                    {
                        cClassDimData.d2 = 100;
                    }
                }
            }

            // Writes the object back; when the attribute held no value, this stores the new
            // AirDeviceDimData created above.
            cClassDimDataAttribute.SetValue<object>(cClassDimData);
        }

        /// <summary>
        /// Rebuilds the shape attribute as a list of shorts from the product's device type code and
        /// the mapped dimension values.
        /// </summary>
        public void UpdateShape()
        {
            ProductAttribute shapeAttribute;
            this.TryGetAttribute(CommonUtils.GetName(new ak<short>(1110)), out shapeAttribute);

            AccessPanelProduct product = (AccessPanelProduct)this.Parent;

            List<short> shape = new List<short>();
            // The first entry is the device type code, followed by the diameter or the width and
            // height, and the length last, for example [1, 300, 200, 500].
            // UNKNOWN has no device type code, so its stored shape is left as it is.
            short shapeId;
            if (!product.DeviceTypeDictionary.TryGetValue(product.DeviceType, out shapeId))
            {
                return;
            }
            shape.Add(shapeId); // 0 = Circular 1 = Rectangular 2 = L / LOA-5 3 = BOA-5 4 = BOA-10 5 = CRG-1
            short dimension = 0;
            // Unlike UpdateAirDeviceDimData, a size that is missing, does not parse or truncates
            // to 0 becomes 100 here. Example: with circular code 0, duct size "D" = "160" and no
            // length match, the result is [0, 160, 100].
            if (product.IsCircular)
            {
                if (this.SelectedDuctSize != null && !this.SelectedDuctSize.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(this.SelectedDuctSize)))
                {
                    float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(this.SelectedDuctSize))?.Value, out float parsed_diameter);
                    dimension = (short)Math.Truncate(parsed_diameter);
                }

                if (dimension == 0)
                {
                    dimension = 100;
                }
                shape.Add(dimension);
            }
            if (product.IsRectangle)
            {
                if (this.SelectedWidth != null && !this.SelectedWidth.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(this.SelectedWidth)))
                {
                    float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(this.SelectedWidth))?.Value, out float parsed_width);
                    dimension = (short)Math.Truncate(parsed_width);
                }

                if (dimension == 0)
                {
                    dimension = 100;
                }
                shape.Add(dimension);

                if (this.SelectedHeight != null && !this.SelectedHeight.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(this.SelectedHeight)))
                {
                    float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(this.SelectedHeight))?.Value, out float parsed_height);
                    dimension = (short)Math.Truncate(parsed_height);
                }

                if (dimension == 0)
                {
                    dimension = 100;
                }
                shape.Add(dimension);
            }

            // Reset here so that a length which does not resolve falls back to 100 instead of
            // reusing the last cross-section size.
            dimension = 0;
            if (this.SelectedLength != null && !this.SelectedLength.Equals(string.Empty) && Dimensions.Any(x => x.Name.Equals(this.SelectedLength)))
            {
                float.TryParse(Dimensions.FirstOrDefault(x => x.Name.Equals(this.SelectedLength))?.Value, out float parsed_length);
                dimension = (short)Math.Truncate(parsed_length);
            }

            if (dimension == 0)
            {
                dimension = 100;
            }
            shape.Add(dimension);

            shapeAttribute.SetValue(shape);
        }


        /// <summary>
        /// Scans the parent's mapping entries for the one whose DimensionType text equals the
        /// requested role name, and returns that entry's QmdLabel text; both byte arrays are read
        /// as ASCII and trimmed. Returns an empty string when the attribute is null or nothing
        /// matches, and stops at the first match if a role appears twice.
        /// </summary>
        private string GetParamsMappingValue(string currentDimension)
        {
            string result = string.Empty;

            object[] paramsMappingValues = ((Product)this.Parent).Attributes["McrQMDParamsMapping"].GetValue<object[]>();
            if (paramsMappingValues != null)
            {
                foreach (McrQMDParamsMapping value in paramsMappingValues)
                {
                    // The match is an exact, case-sensitive string comparison, so "length" would
                    // not find a "Length" entry.
                    if (Encoding.ASCII.GetString(value.DimensionType.TrimEnd()).Trim().Equals(currentDimension))
                    {
                        result = Encoding.ASCII.GetString(value.QmdLabel.TrimEnd()).Trim();
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Updates the QmdLabel of the matching entry, or appends a new entry, then writes the
        /// array back to the parent's attribute. Array.Resize pads or cuts DimensionType to 20
        /// bytes and QmdLabel to 10: for example, "Length" becomes 6 ASCII bytes plus 14 zero
        /// bytes, and a label longer than 10 characters loses its tail.
        /// </summary>
        private void SetParamsMappingValue(string currentDimension, string mappingValue)
        {
            List<object> currentValues;
            Product product = (Product)this.Parent;
            object[] paramsMappingValues = product.Attributes["McrQMDParamsMapping"].GetValue<object[]>();
            if (paramsMappingValues == null)
            {
                // If there was no McrQMDParamsMapping values set previously, set just one that was got as a parameter for the function
                currentValues = new List<object>();
            }
            else
            {
                // Bring old values to List<object>
                currentValues = paramsMappingValues.ToList();
            }

            bool updated = false;
            // The list holds the same entry objects as the array, so on an update the original
            // array in paramsMappingValues already carries the new label when it is written back.
            foreach (McrQMDParamsMapping value in currentValues)
            {
                if (Encoding.ASCII.GetString(value.DimensionType.TrimEnd()).Trim().Equals(currentDimension))
                {
                    updated = true;
                    value.QmdLabel = Encoding.ASCII.GetBytes(mappingValue);
                    Array.Resize(ref value.QmdLabel, 10); // Need to resize in order to show value in magiQ as it includes excess empty space
                    break;
                }
            }

            if (!updated)
            {
                McrQMDParamsMapping newValue = new McrQMDParamsMapping();
                newValue.DimensionType = Encoding.ASCII.GetBytes(currentDimension);
                Array.Resize(ref newValue.DimensionType, 20);
                newValue.QmdLabel = Encoding.ASCII.GetBytes(mappingValue);
                Array.Resize(ref newValue.QmdLabel, 10); // Need to resize in order to show value in magiQ as it includes excess empty space

                currentValues.Add(newValue);
                // Only an appended entry needs a new array, because the list grew by one element.
                paramsMappingValues = currentValues.ToArray();
            }

            product.Attributes["McrQMDParamsMapping"].SetValue(paramsMappingValues);
        }
    }
}
