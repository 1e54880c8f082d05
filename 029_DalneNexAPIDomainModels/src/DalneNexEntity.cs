/*
 * Base type that adds a creator name and a creation date to each entity.
 */
using System;

namespace DalneNex.API.Domain.Models
{
    public abstract class DalneNexEntity
    {
        public virtual string Creator { get; set; }
        public virtual DateTime CreationDate { get; set; }
    }
}
