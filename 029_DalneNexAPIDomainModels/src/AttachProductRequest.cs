/*
 * Request body that pairs a product with a group by their numeric IDs.
 */
namespace DalneNex.API.Domain.Models
{
    public class AttachProductRequest
    {
        public long ProductId { get; set; }
        public long GroupId { get; set; }
    }
}
