using BelviLix.Plugins.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models
{
    /// <summary>
    /// All deriving classes need to be included here to make XML Serialization work.
    /// </summary>
    [XmlInclude(typeof(Ventilation.AirDeviceVariant))]
    [XmlInclude(typeof(Ventilation.ClimateBeamVariant))]
    [XmlInclude(typeof(Pump.PumpVariant))]
    [XmlInclude(typeof(Ventilation.FanVariant))]
    [XmlInclude(typeof(Ventilation.FanCoilVariant))]
    public class ProductVariant : DBCommon
    {
        /// <summary>
        /// User input custom product code text field.
        /// </summary>
        [XmlIgnore]
        public string UserCode { get; set; }

        [XmlElement("geometry_model_params")]
        public string GeometryModelParams { get; set; }

        /// <summary>
        /// Variant selection flag by user. 
        /// '1' means that this is "user choice" and '0' for everything else.
        /// </summary>
        [XmlAttribute("selected")]
        public string Selected { get; set; }

        /// <summary>
        /// Additional attributes in the API data that do not match CAD-plugins common data structure.
        /// </summary>
        [XmlArray("additional_params")]
        [XmlArrayItem(ElementName = "param")]
        public List<KeyValueItem> AdditionalProperties { get; set; }

        [XmlArray("additional_instance_params")]
        [XmlArrayItem(ElementName = "instance_param")]
        public List<KeyValueItem> AdditionalInstanceProperties { get; set; }

        /// <summary>
        /// Gets the value of a parameter in geometry model params.
        /// Geometry model parametrs are in string format like:
        /// "filter=1;connsize=3;version_id=3;"
        /// Returns false if not found or some other error.
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="paramValue"></param>
        /// <returns></returns>
        public bool GetGeometryModelParameterValue(string paramName, out short paramValue)
        {
            // Example: with "filter=1;connsize=3;", the name "connsize" gives 3. The search is a
            // plain substring match, so the name "size" would also match inside "connsize=".
            paramValue = 0;
            try
            {
                if (string.IsNullOrEmpty(GeometryModelParams))
                    return false;
                string lookFor = paramName + "=";
                int posStart = GeometryModelParams.IndexOf(lookFor, StringComparison.InvariantCulture);
                if (posStart >= 0)
                {
                    posStart += lookFor.Length;
                    int posEnd = GeometryModelParams.IndexOf(";", posStart, StringComparison.InvariantCulture);
                    // With no closing semicolon, the value runs to the end of the string.
                    if (posEnd == -1) // Last parameter
                        posEnd = GeometryModelParams.Length;
                    if (posEnd > posStart && Int32.TryParse(GeometryModelParams.Substring(posStart, posEnd - posStart), out int val))
                    {
                        // The value is parsed as an int and then cast to short, so values outside
                        // the short range wrap around.
                        paramValue = (short)val;
                        return true;
                    }
                }
                return false;
            } 
            catch (Exception)
            {
                return false;
            }
        }

    }
}
