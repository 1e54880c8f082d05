/*
 * Product class within one classification. Classes form a many-to-many hierarchy of parent and
 * child classes. The initializer and the constructor start all three collections empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalneNex.API.Domain.Models
{
    public class ProductClass : DalneNexEntity
    {
        public virtual ICollection<ClassProduct> ClassProducts { get; set; } = new HashSet<ClassProduct>();

        public ProductClass()
        {
            ParentClasses = new HashSet<ProductClass>();
            ChildClasses = new HashSet<ProductClass>();
        }

        public long ClassId { get; set; }
        public long ClassificationId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Attributes { get; set; }

        /// <summary>
        /// This is built on each read from ClassProducts with Status 1 into a new list, so edits to
        /// it are not kept. For example, two active links and one inactive link give two products.
        /// </summary>
        public ICollection<Product> Products => ClassProducts.Where(cp => cp.Status == 1).Select(cp => cp.Product)
            .ToList();

        public virtual ICollection<ProductClass> ParentClasses { get; set; }
        public virtual ICollection<ProductClass> ChildClasses { get; set; }
        public virtual Classification Classification { get; set; }
    }
}
