/*
 * Manufacturer display details: name, logo, website, a page flag and a GUID. It also carries an
 * optional variant GUID and a flag telling whether a search should run.
 */
using System;

namespace DalneNex.API.Domain.Models
{
    public class ManufacturerInfo
    {
        public string ManufacturerName { get; set; }
        public string LogoURL { get; set; }
        public Guid ManufacturerReference { get; set; }
        public bool HasManufacturerPage { get; set; }
        public string ManufacturerWebsite { get; set; }

        public Guid? VariantReference { get; set; }
        public bool ShouldPerformSearch { get; set; }
    }
}
