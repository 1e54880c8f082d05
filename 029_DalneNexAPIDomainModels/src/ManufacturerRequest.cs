/*
 * Request that names a manufacturer by its name only.
 */
namespace DalneNex.API.Domain.Models
{
    public class ManufacturerRequest
    {
        public string ManufacturerName { get; set; }
    }
}
