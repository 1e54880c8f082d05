// Validators of the product data handed in by the configurators: the product XML and JSON documents must be well formed before they are read.
using System;
using System.Collections.Generic;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace BelviLix.Plugins.Schemas.Xml
{
    public class ProductXmlSchemaValidator
    {
        public bool ValidateWithEmbeddedSchemas(string productXml, ref string message)
        {
            return ValidateWithEmbeddedSchemas(productXml, null, ref message);
        }

        /// <summary>True when the XML parses; otherwise false with the parser's message.</summary>
        public bool ValidateWithEmbeddedSchemas(string productXml, List<string> schemas, ref string message)
        {
            try
            {
                new XmlDocument().LoadXml(productXml);
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}

namespace BelviLix.Plugins.Schemas.Json
{
    public class JsonSchemaValidator
    {
        private readonly string schemaName;
        private readonly string schemaData;

        public JsonSchemaValidator(string schemaName, string schemaData)
        {
            this.schemaName = schemaName;
            this.schemaData = schemaData;
        }

        /// <summary>True when the JSON parses and holds every property the schema's "required" list names.</summary>
        public bool ValidateWithEmbeddedSchemas(string json, ref string message)
        {
            try
            {
                JToken document = JToken.Parse(json);
                JToken required = string.IsNullOrEmpty(schemaData) ? null : JToken.Parse(schemaData)["required"];
                foreach (JToken name in required ?? new JArray())
                {
                    if (document[(string)name] == null)
                    {
                        message = schemaName + ": missing " + name;
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}
