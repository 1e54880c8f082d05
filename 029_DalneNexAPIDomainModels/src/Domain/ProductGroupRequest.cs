/*
 * Input describing a manufacturer product group. It names the manufacturer by GUID and the parent
 * group by name rather than by id, and its properties start as an empty list.
 */
using System;
using System.Collections.Generic;

namespace DalneNex.API.Domain.Models.Domain
{
    public class ProductGroupRequest
    {
        public Guid ManufacturerReference { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Attributes { get; set; }
        public string Creator { get; set; }
        public string ParentGroupName { get; set; }
        public ICollection<ManufacturerProductGroupProperty> Properties { get; set; }
            = new List<ManufacturerProductGroupProperty>();
    }
}
