// A description of an element in one language, stored under the language's attribute id.
namespace RenroTo.Models
{
    public class LocalizedDescription
    {
        public short LanguageCodeShort { get; set; }

        public string Language { get; set; }

        public string Description { get; set; }
    }
}
