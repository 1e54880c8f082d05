using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    [DebuggerDisplay("Position={Position}, Direction={Direction}, Size={Size}")]
    [DataContract(Name = "RoutePoint", Namespace = "", IsReference = false)]
    public class RoutePoint : IRoutePoint, IEquatable<IRoutePoint>
    {
        #region Constructors

        public RoutePoint()
        {
        }

        public RoutePoint(Vector3 position, Vector3 direction)
        {
            Position = position;
            Direction = direction;
        }

        public RoutePoint(Vector2 position, Vector2 direction, double offset = 0d)
        {
            // The height offset becomes Z, and the direction gets Z = 0, so a 2D point always
            // points horizontally. For example, position (2, 3) with offset 1.5 gives (2, 3, 1.5).
            Position = new Vector3(position.X, position.Y, offset);
            Direction = new Vector3(direction.X, direction.Y, 0);
        }

        #endregion

        #region IRoutePoint

        [DataMember(Name = "Direction", EmitDefaultValue = true, IsRequired = true)]
        public Vector3 Direction { get; set; }

        [IgnoreDataMember]
        IVector3 IRoutePoint.Direction => Direction;

        /// <summary>
        /// A default size is left out of the serialized output and may be missing on read, so a
        /// point can have no cross-section.
        /// </summary>
        [DataMember(Name = "Size", EmitDefaultValue = false, IsRequired = false)]
        public Vector2 Size { get; set; }

        [IgnoreDataMember]
        IVector2 IRoutePoint.Size => Size;

        [DataMember(Name = "Position", EmitDefaultValue = true, IsRequired = true)]
        public Vector3 Position { get; set; }

        [IgnoreDataMember]
        IVector3 IRoutePoint.Position => Position;

        #endregion

        #region IEquatable

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(IRoutePoint other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Direction.Equals(other.Direction)
                && Size.Equals(other.Size)
                && Position.Equals(other.Position);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Only an object of exactly this runtime type can match here, whereas
            // Equals(IRoutePoint) accepts any implementation.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            // The type check above makes this cast always succeed.
            return Equals((IRoutePoint)obj);
        }

        public override int GetHashCode()
        {
            // The multiplication may overflow and wrap.
            unchecked
            {
                // This hashes the same three members Equals compares. They are settable, so a
                // point must not change while it is used as a hash key.
                var hashCode = Direction.GetHashCode();
                hashCode = (hashCode * 397) ^ Size.GetHashCode();
                hashCode = (hashCode * 397) ^ Position.GetHashCode();
                return hashCode;
            }
        }

        #endregion
    }
}
