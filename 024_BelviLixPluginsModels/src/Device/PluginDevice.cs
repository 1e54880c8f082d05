/*
 * Serializable base record for a plugin device, holding identification strings, the database file
 * it uses, approximate sizes and customer data. Derived device types override Install and the
 * platform methods, and the base Install always throws. The KnownType attribute points the data
 * contract serializer at GetKnownTypes, which lists this type, AhuConnection and DocumentProperty.
 * For statistics it reports ClassName as the product class and an empty custom class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Xml.Serialization;
using BelviLix.Plugins.Models.AHU;

namespace BelviLix.Plugins.Models.Device
{
    using BelviLix.Plugins.Common;
    using BelviLix.Plugins.Models.Extensions;
    using BelviLix.Plugins.Statistics;
    using BelviLix.Plugins.Utils;
    using global::GALSARENLibrary;

    [DataContract(Name = "Device")]
    [XmlType("Device")]
    [KnownType("GetKnownTypes")]
    public class PluginDevice : BaseModel, IStatistics
    {
        public PluginDevice()
        {
            InitializeProperties();
        }

        public PluginDevice(string id)
            : base(id)
        {
            InitializeProperties();
        }

        #region Primitive Properties

        /// <summary>
        /// Only SystemID, Width, Height and Diameter are DataMembers here. The other public
        /// read/write properties without XmlIgnore are written by XmlSerializer but skipped by the
        /// data contract serializer.
        /// </summary>
        [DataMember]
        public string SystemID { get; set; }

        public string FamilyKey { get; set; }

        public string UserCode { get; set; }

        public string ClassName { get; set; }

        [XmlElement("QPD")]
        public string DatabaseFileName { get; set; }

        /// <summary>
        /// The file name is joined to the directory with a separator, e.g. "C:\\data\\x.qpd" gives
        /// "C:\\data\\Magiqpd.ddq". The setter ignores values and exists only so serializers accept
        /// the property.
        /// </summary>
        public string DictionaryFileName
        {
            get
            {
                // A null DatabaseFileName makes GetDirectoryName return null, and a name without a
                // directory part gives an empty directory; either way the result is the bare
                // "Magiqpd.ddq".
                return Path.Combine(Path.GetDirectoryName(DatabaseFileName) ?? string.Empty, "Magiqpd.ddq");
            }

            set
            {
            }
        }

        /// <summary>
        /// Neither serializer writes this property. InitializeProperties creates a fresh value, and
        /// ConvertXmlToProject assigns one after loading.
        /// </summary>
        [XmlIgnore]
        public CustomerData CustomerData { get; set; }

        #endregion

        #region Virtual properties, that are not serialized to XML data file.

        /// <summary>
        /// (Approximated) Width of a device in mm    
        /// </summary>
        [DataMember]
        public double Width { get; set; }

        /// <summary>
        /// (Approximated) Height of a device in mm    
        /// </summary>
        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public double Diameter { get; set; }

        /// <summary>
        /// BelviLix device reference and the actual device object. Not serialized
        /// </summary>
        [XmlIgnore]
        public object ReplaceableElement { get; set; }

        #endregion
        #region Public implementation methods
        /// <summary>
        /// Named by the KnownType attribute, so the data contract serializer calls it to learn the
        /// types it may meet. DeviceProject.GetKnownTypes builds its own list from this one.
        /// </summary>
        public static List<Type> GetKnownTypes()
        {
            return new List<Type>()
            {
                typeof(PluginDevice),
                typeof(AhuConnection),
                typeof(DocumentProperty)
            };
        }

        /// <summary>
        /// Derived devices must override this, because the base version always throws
        /// ApplicationException.
        /// </summary>
        public virtual bool Install()
        {
            throw new ApplicationException("Not implemented install method.");
        }

        public virtual string GetPlatform()
        {
            return string.Empty;
        }

        public virtual string GetPlatformVersion()
        {
            return string.Empty;
        }




        public string StatisticsProductClass()
        {
            return this.ClassName;
        }

        public string StatisticsCustomClass()
        {
            return string.Empty;
        }
        #endregion
        #region Model Serialization

        /// <summary>
        /// Runs before data contract members are read, because that serializer skips constructors.
        /// It resets Properties, CustomerData and UserCode to fresh defaults.
        /// </summary>
        [OnDeserializing]
        void OnDeserializingMethod(StreamingContext context)
        {
            InitializeProperties();
        }

        private void InitializeProperties()
        {
            Properties = new ModelProperties();
            this.CustomerData = new CustomerData();
            UserCode = string.Empty;
        }

        #endregion
    }
}
