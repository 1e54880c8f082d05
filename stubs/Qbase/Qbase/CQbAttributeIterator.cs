// Stand-in for the Qbase library's CQbAttributeIterator: lists the attributes of the current record with their types.
using System.Collections.Generic;

namespace Qbase
{
    /// <summary>
    /// Filled by CQbaseFile.getAttributeIterator, in attribute-id order. The type, dimension and
    /// array size come from the dictionary when it declares the attribute, else from the stored
    /// value; a stored array then reports an array size of at least 2, so that it reads as an array.
    /// </summary>
    public class CQbAttributeIterator
    {
        readonly List<KeyValuePair<short, QbDictionary.AttributeInfo>> attributes = new List<KeyValuePair<short, QbDictionary.AttributeInfo>>();

        internal void Load(QbRecord record, QbDictionary dictionary)
        {
            attributes.Clear();
            foreach (var a in record.Attributes)
            {
                QbDictionary.AttributeInfo info = null;
                if (dictionary == null || !dictionary.Attributes.TryGetValue(a.Key, out info))
                {
                    int count = a.Value.IsArray ? ((System.Array)a.Value.Value).Length : 1;
                    info = new QbDictionary.AttributeInfo
                    {
                        Type = TypeOf(a.Value.ElementType),
                        ArraySize = (short)(a.Value.IsArray ? System.Math.Max(2, count) : 1)
                    };
                }

                attributes.Add(new KeyValuePair<short, QbDictionary.AttributeInfo>(a.Key, info));
            }
        }

        public int nmbOfAttributes()
        {
            return attributes.Count;
        }

        public bool getAttIdAt(int index, ref short attributeId)
        {
            if (index < 0 || index >= attributes.Count)
                return false;
            attributeId = attributes[index].Key;
            return true;
        }

        public bool getAttInfoAt(int index, ref short attributeId, ref qbDatatypeId dataType, ref short dim, ref short arraySize)
        {
            if (!getAttIdAt(index, ref attributeId))
                return false;
            var info = attributes[index].Value;
            dataType = info.Type;
            dim = info.Dim;
            arraySize = info.ArraySize;
            return true;
        }

        static qbDatatypeId TypeOf(string elementType)
        {
            switch (elementType)
            {
                case "str": return qbDatatypeId.QB_QDT_STRING;
                case "int": return qbDatatypeId.QB_QDT_INT;
                case "short": return qbDatatypeId.QB_QDT_SHORT;
                case "byte": return qbDatatypeId.QB_QDT_BYTE;
                case "float": return qbDatatypeId.QB_QDT_FLOAT;
                case "double": return qbDatatypeId.QB_QDT_DOUBLE;
                case "struct": return qbDatatypeId.QB_QDT_STRUCT;
                default: return qbDatatypeId.QB_QDT_UNKNOWN;
            }
        }
    }
}
