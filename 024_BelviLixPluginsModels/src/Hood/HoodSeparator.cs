/*
 * Holds a hood separator's type code and count for XML serialization.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Hood
{
    public class HoodSeparator
    {
        private string separatorType;

        [XmlElement("type")]
        public string SeparatorType
        {
            get => separatorType;
            set
            {
                // Only these six codes, matched case-sensitively, are kept. Any other value,
                // including null, clears the type and resets Number to 0, so a "number" read
                // before an invalid "type" is lost.
                if (value == "FT" || value == "FP" || value == "FK" || value == "FUV" || value == "FS" || value == "FMI")
                {
                    separatorType = value;
                }
                else
                {
                    separatorType = string.Empty;
                    Number = 0;
                }
            }
        }

        [XmlElement("number")]
        public int Number { get; set; }
    }
}
