/*
 * Link row between a product and a product class. Product and ProductClass expose only the links
 * whose Status is 1.
 */
namespace DalneNex.API.Domain.Models
{
    public class ClassProduct : DalneNexEntity
    {
        public long ClassId { get; set; }
        public long ProductId { get; set; }


        public virtual int Status { get; set; }

        public virtual Product Product { get; set; }
        public virtual ProductClass ProductClass { get; set; }
    }
}
