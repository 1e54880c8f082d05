/*
 * Product request. BelviLixClass renders the numeric class as "C;" followed by the number, so a
 * ProductClass of 42 gives "C;42".
 */
namespace DalneNex.API.Domain.Models
{
    public class ProductRequest
    {
        public string ManufacturerName { get; set; }
        public int ProductClass { get; set; }
        public string ProductCode { get; set; }
        public long ManufacturerId { get; set; }
        public long ClassificationId { get; set; }
        public string BelviLixClass => $"C;{ProductClass}";
        public string Creator { get; set; }
    }
}
