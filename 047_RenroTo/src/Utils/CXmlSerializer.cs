// XML exchange of products: each product and variant with its class, id and attribute values (complex values as their own XML).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using RenroTo.Models;
using RenroTo.QbaseHandlers;

namespace RenroTo.Utils
{
    /// <summary>
    /// Writes products to an XML file and reads them back. SerializeToXML writes a products root
    /// with one product element per product and that product's variants nested inside it. Each
    /// element carries its class and id, plus one attribute child per set value, which holds the
    /// XmlSerializer output and the value's assembly-qualified type name. DeserializeFromXML
    /// rebuilds each product and its variants from factory templates for the class, then fills in
    /// the stored values.
    /// </summary>
    public static class CXmlSerializer
    {
        public static void SerializeToXML(List<Product> products, string fileName)
        {
            var root = new XElement("products");
            // A null list writes a document with only an empty products root.
            foreach (Product product in products ?? new List<Product>())
            {
                XElement productElement = ElementToXml("product", product);
                foreach (Variant variant in product.Variants)
                    productElement.Add(ElementToXml("variant", variant));
                root.Add(productElement);
            }
            // Save replaces any existing file of that name.
            new XDocument(root).Save(fileName);
        }

        public static void DeserializeFromXML(out List<Product> products, string fileName)
        {
            products = new List<Product>();
            XDocument document = XDocument.Load(fileName);
            var productFactory = new ProductFactory();
            var variantFactory = new VariantFactory();
            foreach (XElement productElement in document.Root.Elements("product"))
            {
                // A missing or non-numeric class attribute makes the parse throw, which stops the
                // whole load.
                uint classId = uint.Parse((string)productElement.Attribute("class"));
                // The template supplies the attribute set, and only attributes that exist there
                // receive stored values.
                Product product = productFactory.GetProductTemplate(classId);
                XmlToElement(productElement, product);
                foreach (XElement variantElement in productElement.Elements("variant"))
                {
                    // Variants are built from the product's class id, so the class written on a
                    // variant element is not read.
                    Variant variant = variantFactory.GetVariantTemplate(classId, product);
                    XmlToElement(variantElement, variant);
                    product.Variants.Add(variant);
                }
                products.Add(product);
            }
        }

        private static XElement ElementToXml(string name, BaseElement element)
        {
            // A null ID is written as an empty string and so reads back as empty, not null.
            var result = new XElement(name, new XAttribute("class", element.ClassID), new XAttribute("id", element.ID ?? string.Empty));
            // Unset values are skipped, so they stay unset in the template on reading.
            foreach (ProductAttribute attribute in element.Attributes.Values.Where(a => a.IsValueSet))
            {
                var value = new XElement("attribute", new XAttribute("name", attribute.AttributeName));
                // The value's runtime type, not the attribute's declared Type, picks the
                // serializer; its name is stored so the reader uses the same type.
                Type type = attribute.Value.GetType();
                var serializer = new XmlSerializer(type);
                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, attribute.Value);
                    // The output is parsed into a child element so it nests as XML rather than as
                    // escaped text.
                    value.Add(XElement.Parse(writer.ToString()));
                }
                value.Add(new XAttribute("type", type.AssemblyQualifiedName));
                result.Add(value);
            }
            return result;
        }

        private static void XmlToElement(XElement xml, BaseElement element)
        {
            element.ID = (string)xml.Attribute("id");
            foreach (XElement value in xml.Elements("attribute"))
            {
                ProductAttribute attribute;
                Type type = Type.GetType((string)value.Attribute("type"));
                // A type name that cannot be resolved, or a name the template lacks, skips that
                // value silently.
                if (type == null || !element.TryGetAttribute((string)value.Attribute("name"), out attribute))
                    continue;
                var serializer = new XmlSerializer(type);
                // The first child element holds the serialized value, and an attribute element
                // with no child makes First throw.
                using (XmlReader reader = value.Elements().First().CreateReader())
                {
                    attribute.SetValue(serializer.Deserialize(reader), attribute.Type);
                }
            }
        }
    }
}
