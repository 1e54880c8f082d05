/*
 * Request that carries a product count, which defaults to four, and a locale.
 */
namespace DalneNex.API.Domain.Models
{
    public class NewProductsRequest
    {
        public int Count { get; set; } = 4;
        public string Locale { get; set; } = "";
    }
}
