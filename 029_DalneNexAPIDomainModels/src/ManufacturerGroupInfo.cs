/*
 * Home page and logo links for a manufacturer group, keyed by id.
 */
namespace DalneNex.API.Domain.Models
{
    public class ManufacturerGroupInfo
    {
        public long Id { get; set; }
        public string HomePageUrl { get; set; }
        public string LogoUrl { get; set; }
    }
}
