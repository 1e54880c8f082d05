/*
 * Display summary of a product: its name, the manufacturer's name, logo and page links, and one
 * example with its id, image and description.
 */
namespace DalneNex.API.Domain.Models
{
    public class ProductInfo
    {
        public string Name { get; set; }
        public string ManufacturerLogoUrl { get; set; }
        public string ExampleImageUrl { get; set; }
        public string ManufacturerDalneNexUrl { get; set; }
        public string ExampleDescription { get; set; }
        public long ExampleId { get; set; }
        public string ManufacturerName { get; set; }
    }
}
