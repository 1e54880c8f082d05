using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models
{
    /// <summary>
    /// Fields common to products and variants as they appear in the product XML. Members marked
    /// XmlIgnore exist only at runtime.
    /// </summary>
    public class DBCommon
    {
        [XmlElement("id")]
        public string ID { get; set; } = Guid.NewGuid().ToString("N").Substring(0, 30);

        [XmlIgnore]
        public bool? DatabaseExistent { get; set; }

        /// <summary>
        /// Class 
        /// </summary>
        [XmlElement("class")]
        public string Class { get; set; }

        /// <summary>
        /// Product codes per market area.
        /// </summary>
        [XmlArray("product_codes")]
        [XmlArrayItem(ElementName = "product_code")]
        public List<ProductCode> ProductCodes { get; set; }

        /// <summary>
        /// Manufacturer
        /// </summary>
        [XmlElement("manufacturer")]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Product id
        /// </summary>
        [XmlElement("man_article_number")]
        public string ManufArticleNumber { get; set; }

        /// <summary>
        /// Market area
        /// </summary>
        [XmlElement("market_areas")]
        public string MarketAreas { get; set; }

        /// <summary>
        /// Web Link
        /// </summary>
        [XmlArray("web_links")]
        [XmlArrayItem(ElementName = "web_link")]
        public List<MarketAreaWebLink> WebLinks { get; set; }

        /// <summary>
        /// Geometry model ID
        /// </summary>
        [XmlElement("geometry_model_id")]
        public string GeometryModelID { get; set; }


        /// <summary>
        /// Geometry model data base64 encoded.
        /// </summary>
        [XmlElement("geometry_model")]
        public string GeometryModelBase64Encoded { get; set; }

        /// <summary>
        /// Boolean value indicating if all variants of the product should be added into the project.
        /// If the value is set to false, only the first variant is added.
        /// </summary>
        [XmlIgnore]
        public bool AddAllVariants { get; set; }

        /// <summary>
        /// Descriptions available in the QPD
        /// </summary>
        [XmlArray("descriptions")]
        [XmlArrayItem(ElementName = "description")]
        public List<ProductDescription> Descriptions { get; set; }

        /// <summary>
        /// Installation definition
        /// </summary>
        [XmlElement("installation_definition")]
        public string InstallationDefinition { get; set; }

        /// <summary>
        /// Airflow sizing mode for this product.
        /// @See EWA_SelToolSizingMode.
        /// </summary>
        [XmlIgnore]
        public short SizingMode { get; set; }

        /// <summary>
        /// Original database filename when product database is passed to CAD as extracted folder.
        /// </summary>
        [XmlIgnore]
        public string QpdTempFileName { get; set; }

        [XmlIgnore]
        public MemoryStream QpdMemoryStream { get; set; }

        [XmlIgnore]
        public MemoryStream SourceDatabaseStream { get; set; }
    
        [XmlIgnore]
        public bool IsLegacyModel { get; set; }

        /// <summary>
        /// EWA geometry model to draw.
        /// </summary>
        [XmlIgnore]
        public byte[] QModel { get; set; }

        [XmlIgnore]
        public string DeviceType { get; set; }

        public string SymbolId { get; set; }

        public string Symbol2dRfaFilename { get; set; }

        public string SymbolSeriesId { get; set; }

        public string AirflowArrowSymbolId { get; set; }

        /// <summary>
        /// Product chosen 2D symbol. SAT/RFA file as a byte array.
        /// Size of the file in bytes its member SymbolSize.
        /// </summary>
        public byte[] SymbolModelData
        {
            get;
            set;
        }

        [XmlIgnore]
        public int SymbolSize { get; set; }

        /// <summary>
        /// Gets the product code of the market area "ALL".
        /// </summary>
        public string ProductCode
        {
            get
            {
                return GetProductCodeAll();
            }
        }

        /// <summary>
        /// Indicates possible parsing or other errors that occurred while CAD-plugin ingested API (QPDB) data.
        /// </summary>
        public string ErrorText { get; set; }

        [XmlIgnore]
        public List<int> Behavior { get; set; } = new List<int>();

        [XmlIgnore]
        public bool AllowSymbolSelection { get; set; } = true;

        /// <summary>
        /// Custom identification that might be required for CAD environment for different products that share the same symbol.
        /// </summary>
        [XmlIgnore]
        public List<string> CustomData { get; set; } = new List<string>();

        /// <summary>
        /// Returns an empty string when there is no "ALL" entry. ProductCodes must not be null.
        /// </summary>
        public string GetProductCodeAll()
        {
            int index = GetProductCodeAllIndex();
            if (index < 0 || index >= ProductCodes.Count)
                return string.Empty;
            return ProductCodes[index].Value;
        }

        /// <summary>
        /// A null MarketAreas also passes this check; only an empty string is left out of the XML.
        /// </summary>
        public bool ShouldSerializeMarketAreas()
        {
            return MarketAreas != string.Empty;
        }

        public bool ShouldSerializeManufacturer()
        {
            return Manufacturer != string.Empty;
        }

        public bool ShouldSerializeDescriptions()
        {
            return Descriptions != null && Descriptions.Count > 0;
        }

        /// <summary>
        /// Matches the area "ALL" ignoring case under the current culture, and returns -1 when
        /// there is none. An entry with a null Area throws.
        /// </summary>
        public int GetProductCodeAllIndex()
        {
            return ProductCodes.FindIndex((productCode) => productCode.Area.Equals("ALL", StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
