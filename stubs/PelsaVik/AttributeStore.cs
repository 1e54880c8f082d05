// Stand-in for the add-on's attribute model: XML documents flattened to XPath-like keys such as "part[0]/connection[1]/position[0]/wcs[0]".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace PelsaVik
{
    public class AttributeStore
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<KeyValuePair<string, string>> Values => values;

        public void Set(string key, string value) => values[key] = value;

        /// <summary>
        /// Adds the leaf elements under element with prefix. Repeated elements are numbered from 0; a
        /// wrapper named as the plural of all its children (Connections of Connection) is left out of the path.
        /// </summary>
        public void AddElements(XElement element, string prefix)
        {
            foreach (var group in element.Elements().GroupBy(e => e.Name.LocalName.ToLowerInvariant()))
            {
                int i = 0;
                foreach (var child in group)
                {
                    var grandChildren = child.Elements().ToList();
                    bool wrapper = grandChildren.Count > 0 && grandChildren.All(g => string.Equals(g.Name.LocalName + "s", child.Name.LocalName, StringComparison.OrdinalIgnoreCase));
                    string path = prefix + group.Key + "[" + i++ + "]";
                    if (wrapper) AddElements(child, prefix);
                    else if (grandChildren.Count > 0) AddElements(child, path + "/");
                    else values[path] = child.Value.Trim();
                }
            }
        }

        /// <summary>
        /// Turns "/Part/Connection[1]/Position/WCS" into "part[0]/connection[1]/position[0]/wcs[0]". An index
        /// that is not a number selects the element whose name is that text, e.g. command[MCACACommand].
        /// </summary>
        public string Key(string path)
        {
            var key = "";
            foreach (var segment in path.Trim().Trim('/').Split('/'))
            {
                string name = segment.Trim(), index = "0";
                int open = name.IndexOf('[');
                if (open >= 0)
                {
                    index = name.Substring(open + 1).TrimEnd(']').Trim();
                    name = name.Substring(0, open);
                }
                name = name.ToLowerInvariant();
                if (!int.TryParse(index, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
                    index = FindByName(key + name, index);
                key += name + "[" + index + "]/";
            }
            return key.TrimEnd('/');
        }

        string FindByName(string prefix, string name)
        {
            for (int i = 0, count = Count(prefix + "[0]"); i < count; i++)
                if (values.TryGetValue(prefix + "[" + i + "]/name[0]", out string n) && string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                    return i.ToString(CultureInfo.InvariantCulture);
            return "-1";
        }

        /// <summary>How many elements of the key's last name stand under its parent.</summary>
        int Count(string key)
        {
            string prefix = key.Substring(0, key.LastIndexOf('[') + 1);
            return values.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Substring(prefix.Length, k.IndexOf(']', prefix.Length) - prefix.Length)).Distinct().Count();
        }

        /// <summary>Reads an attribute; count(path) gives the number of elements. False when there is none.</summary>
        public bool TryGet(string attName, out string value)
        {
            string path = attName.Trim();
            if (path.StartsWith("count(", StringComparison.OrdinalIgnoreCase) && path.EndsWith(")"))
            {
                int n = Count(Key(path.Substring(6, path.Length - 7)));
                value = n.ToString(CultureInfo.InvariantCulture);
                return true;
            }
            return values.TryGetValue(Key(path), out value);
        }
    }
}
