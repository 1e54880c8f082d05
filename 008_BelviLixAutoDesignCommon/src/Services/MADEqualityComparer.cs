/*
 * Compares objects by value: each is serialised to JSON and hashed with SHA256, and equal hash
 * strings mean equal objects. Objects of different types with identical JSON therefore compare
 * equal.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Cryptography;
using BelviLix.AutoDesign.Common.Utils;

namespace BelviLix.AutoDesign.Common.Services
{
    /// <summary>
    /// Two objects are equal when their JSON forms have the same SHA256 hash.
    /// </summary>
    public class MADEqualityComparer : IMADEqualityComparer
    {
        public MADEqualityComparer(IHashCalculationService hashing)
        {
            Hashing = hashing;
        }

        private IHashCalculationService Hashing { get; }

        public new bool Equals(object x, object y)
        {
            // The same reference, or two nulls, are equal without serialising.
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return Hash(x) == Hash(y);
        }

        /// <summary>
        /// Built from the same hash string as Equals, so equal objects get equal hash codes.
        /// </summary>
        public int GetHashCode(object obj) => obj is null ? 0 : Hash(obj).GetHashCode();

        private string Hash(object obj) => Hashing.CalculateSHA256Hash(SerializationUtils.SerializeToJSON(obj));
    }
}
