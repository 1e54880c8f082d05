/*
 * Represents one hood module whose XML carries codes, separators, air flows and a
 * semicolon-separated key=value parameter string. Assigning that string, as the XML reader does on
 * load, fills the ignored size, extension, connection and database id properties in one pass. Each
 * value is found by searching for its key plus an equals sign and parsing the text up to the next
 * semicolon as an integer. Supply values are parsed only when the supply connection count makes
 * HasSupplyDevice true.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Hood
{
    public partial class HoodModule
    {
        /// <summary>
        /// The setter stores the raw text here before parsing, because every parse call reads this
        /// field rather than the incoming value.
        /// </summary>
        private string qmodelParameters;

        public HoodModule()
        {
            Width = 0;
            Depth = 0;
            Height = 0;
            ExtractConnSize = 0;
            ExtractConnections = 0;
            SupplyConnSize = 0;
            SupplyConnections = 0;
            LeftExtension = 0;
            RightExtension = 0;
            ExtractDeviceId = string.Empty;
            SupplyDeviceId = string.Empty;
            DbIdExtension = string.Empty;
            DbIdExtract = string.Empty;
            DbIdSupply = string.Empty;
            Position = 0;
        }

        #region Model for XML data file

        [XmlElement("product_code")]
        public string ProductCode { get; set; }

        [XmlElement("product_id")]
        public string ProductId { get; set; }

        [XmlElement("qmodel_params")]
        public string QModelParameters
        {
            get => qmodelParameters;
            set
            {
                qmodelParameters = value;
                // Parse the metric values from the model parameters.
                int extension = ParseValueFromQmodelParams("PL");
                if (extension >= 1)
                {
                    LeftExtension = extension;
                }

                extension = ParseValueFromQmodelParams("PR");
                if (extension >= 1)
                {
                    RightExtension = extension;
                }

                // Unlike the extensions, sizes and connection values take -1 directly when their
                // key is missing or not an integer.
                Width = ParseValueFromQmodelParams("WDT");
                Depth = ParseValueFromQmodelParams("DPT");
                Height = ParseValueFromQmodelParams("HGT");

                ExtractConnections = ParseValueFromQmodelParams("ENR");
                ExtractConnSize = ParseValueFromQmodelParams("ESZ");
                // Example: WDT=1200;DPT=900;HGT=500;PL=100;ENR=2;ESZ=250 with no PR gives
                // -1400x900x500-(2x250), the width including both extensions.
                DbIdExtract = "-" + (Width + LeftExtension + RightExtension) + "x" + Depth + "x" + Height + "-(" + ExtractConnections + "x" + ExtractConnSize + ")";

                // Read before the supply check because HasSupplyDevice is computed from it; when
                // SNR is missing it becomes -1, and SSZ and DbIdSupply keep their earlier values.
                SupplyConnections = ParseValueFromQmodelParams("SNR");
                if (HasSupplyDevice)
                {
                    SupplyConnSize = ParseValueFromQmodelParams("SSZ");
                    DbIdSupply = "-" + (Width + LeftExtension + RightExtension) + "x" + Depth + "x" + Height + "-(" + SupplyConnections + "x" + SupplyConnSize + ")";
                }
            }


        }

        [XmlArray("separators")]
        [XmlArrayItem(typeof(HoodSeparator), ElementName = "separator")]
        public List<HoodSeparator> HoodSeparators { get; set; }


        [XmlElement("supply_air_flow")]
        public double SupplyAirFlow { get; set; }

        [XmlElement("exhaust_air_flow")]
        public double ExtractAirFlow { get; set; }


        #endregion

        #region Virtual properties, that are not serialized to XML data file.

        /// <summary>
        ///     Unit width in millimeters
        /// </summary>
        [XmlIgnore]
        public int Width { get; private set; }

        /// <summary>
        ///     Unit depth in millimeters
        /// </summary>
        [XmlIgnore]
        public int Depth { get; private set; }

        /// <summary>
        ///     Unit height in millimeters
        /// </summary>
        [XmlIgnore]
        public int Height { get; private set; }


        [XmlIgnore]
        public int ExtractConnSize { get; set; }

        [XmlIgnore]
        public int ExtractConnections { get; set; }

        [XmlIgnore]
        public int SupplyConnSize { get; set; }

        [XmlIgnore]
        public int SupplyConnections { get; set; }

        [XmlIgnore]
        public string ExtractDeviceId { get; set; }

        [XmlIgnore]
        public string SupplyDeviceId { get; set; }

        [XmlIgnore]
        public int LeftExtension { get; set; }

        [XmlIgnore]
        public int RightExtension { get; set; }

        [XmlIgnore]
        public string DbIdExtension { get; set; }

        [XmlIgnore]
        public string DbIdExtract { get; set; }

        [XmlIgnore]
        public string DbIdSupply { get; set; }

        [XmlIgnore]
        public short ExtractDeviceSizingMode { get; set; }

        [XmlIgnore]
        public short SupplyDeviceSizingMode { get; set; }

        /// <summary>
        /// A missing SNR key (-1) or a zero count both mean no supply device.
        /// </summary>
        [XmlIgnore]
        public bool HasSupplyDevice => SupplyConnections >= 1;

        [XmlIgnore]
        public int Position { get; set; }

        #endregion

        #region Private implementation methods

        /// <summary>
        /// Accepts a key with or without its trailing equals sign and returns the integer value, or
        /// -1 when the key is absent or its text is not an integer, so a stored -1 looks the same
        /// as a missing key.
        /// </summary>
        private int ParseValueFromQmodelParams(string param)
        {
            if (!param.EndsWith("="))
            {
                param = param + "=";

            }

            if (!qmodelParameters.Contains(param))
            {
                return -1;
            }

            int parametersLength = qmodelParameters.Length;

            // Example: for A=5;WDT=1200 and key WDT=, the value starts right after the equals sign
            // and, with no later semicolon, runs to the string end, giving 1200.
            int startOfParamValue = qmodelParameters.IndexOf(param, StringComparison.InvariantCultureIgnoreCase) +
                                    param.Length;
            int endOfParamValue = qmodelParameters.IndexOf(';', startOfParamValue);
            // The last pair has no trailing semicolon, so its value ends at the string length.
            if (endOfParamValue == -1)
            {
                endOfParamValue = parametersLength;
            }

            var valueUntilEnd = qmodelParameters.Substring(startOfParamValue, endOfParamValue - startOfParamValue);
            int parsedValue;
            // An empty value or a decimal such as 12.5 fails int.TryParse and yields -1.
            if (!int.TryParse(valueUntilEnd, out parsedValue))
            {
                return -1;
            }

            return parsedValue;
        }

        #endregion
    }
}
