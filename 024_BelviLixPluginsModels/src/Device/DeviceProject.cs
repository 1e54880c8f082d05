/*
 * Holds a list of plugin devices as a serializable project and supplies static helpers that turn
 * it into and out of XML text. GetKnownTypes gathers PluginDevice's known types plus this type for
 * those calls. ConvertXmlToProject reads a file, deserializes it through DeserializeDevices and
 * assigns the given customer data to each device, turning any exception into a null result. The
 * constructors and data contract deserialization both start from an empty property set and an
 * empty device list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using BelviLix.Plugins.Models.AHU;
using static BelviLix.Plugins.XmlSerializeUtils;
using GALSARENLibrary;

namespace BelviLix.Plugins.Models.Device
{
    [DataContract(Name = "Project")]
    [XmlType("Project")]
    public class DeviceProject : BaseModel
    {
        public DeviceProject()
        {
            InitializeProperties();
        }

        public DeviceProject(string id)
            : base(id)
        {
            InitializeProperties();
        }

        #region Primitive Properties

        [DataMember(Name = "Devices")]
        [XmlElement("Devices")]
        public List<PluginDevice> Devices { get; set; }
        #endregion

        #region Helper Methods

        public static List<Type> GetKnownTypes()
        {
            List<Type> types = new List<Type>();
            types.AddRange(PluginDevice.GetKnownTypes());
            types.Add(typeof (DeviceProject));

            return types;
        }

        /// <summary>
        /// Helper method for serializing a DeviceProject to an XML string
        /// </summary>
        /// <param name="output">Output XML string</param>
        /// <param name="project">DeviceProject to serialize</param>
        /// <returns>True if success, other way False</returns>
        public static bool SerializeDevices(ref string output, DeviceProject project)
        {
            // The incoming value of output is only checked against null. A non-null value is
            // replaced by the serialized text.
            if (output == null)
            {
                return false;
            }
            output = SerializeObject(project, GetKnownTypes().ToArray());
            return true;
        }

        public static DeviceProject DeserializeDevices(string input, List<Type> knownTypes)
        {
            // Null input returns null without calling the deserializer. knownTypes must not be
            // null, since ToArray is called on it.
            if (input == null)
            {
                return null;
            }
            return DeserializeObject<DeviceProject>(input, knownTypes.ToArray());
        }

        /// <summary>
        /// Reads a DeviceProject from an xml file.
        /// </summary>
        /// <param name="xmlFileName">Data file name</param>
        /// <param name="projectIn">Current project</param>
        /// <param name="knownTypes">List of known data types</param>
        /// <param name="customerData">Customer data assigned to the read devices</param>
        public static DeviceProject ConvertXmlToProject(string xmlFileName, DeviceProject projectIn, List<Type> knownTypes, CustomerData customerData)
        {
            DeviceProject project = null;
            try
            {
                string newFileText = string.Empty;
                // A missing file leaves the text empty, and that text is still passed on. If
                // deserializing it throws, the catch below returns null.
                if (File.Exists(xmlFileName))
                {
                    // The file is decoded with code page 1252 rather than the default encoding.
                    newFileText = File.ReadAllText(xmlFileName, Encoding.GetEncoding(1252));
                }
                project = DeserializeDevices(newFileText, knownTypes);
                if (project != null)
                {
                    foreach (var device in project.Devices)
                    {
                        device.CustomerData = customerData;
                    }
                }
            }
            catch (Exception)
            {
                project = null;
            }
            return project;
        }
        #endregion

        /// <summary>
        /// Data contract deserialization skips constructors, so the empty list and property set are
        /// created here before members are filled.
        /// </summary>
        [OnDeserializing]
        void OnDeserializingMethod(StreamingContext context)
        {
            InitializeProperties();
        }

        private void InitializeProperties()
        {
            Properties = new ModelProperties();
            Devices = new List<PluginDevice>();
        }
    }
}
