// A document or link property of a product (user guide, data sheet ...): its type ("pdf" or a link) and where it is.
namespace BelviLix.Plugins.Models.AHU
{
    public class DocumentProperty
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
