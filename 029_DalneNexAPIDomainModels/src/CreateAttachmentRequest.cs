/*
 * Attachment creation request. It extends the type, hash and size lookup fields with a location, a
 * creator, manufacturer GUIDs and properties, and both lists start empty.
 */
using System;
using System.Collections.Generic;
using DalneNex.API.Domain.Models.Domain;

namespace DalneNex.API.Domain.Models
{
    public class CreateAttachmentRequest : GetAttachmentRequest
    {
        public string Uri { get; set; }        
        public string Creator { get; set; }
        public List<Guid> Manufacturers { get; set; } = new List<Guid>();
        public List<AttachmentProperty> Properties { get; set; } = new List<AttachmentProperty>();
    }
}
