/*
 * Wraps a Radiator as a routing target anchored at its center, supply or return connection, along
 * with that anchor's direction. FacingDirection2D turns the direction into an XY facing and snaps
 * a vertical-component direction to the nearest grid axis. GetNearFieldPointSet passes the
 * supply/return midpoint, this facing, a fixed 5×5 section and the grid cell size to one static
 * point-set provider. When NearFieldDisabled is set, the near field is only the location point.
 * Flatten copies the target with its location snapped through its Int2 form.
 */
using RadiatorConnections.BL.Enums;
using RadiatorConnections.BL.Interfaces.Internal;
using RadiatorConnections.BL.Services.Internal;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using System;
using System.Linq;

namespace RadiatorConnections.BL.Models
{
    /// <summary>
    /// Immutable input for the point-set provider: reference point, facing, section size and offset
    /// as Int2, an integer offset, and whether the set must leave the room.
    /// </summary>
    public struct RadiatorPointSetProperties
    {
        public RadiatorPointSetProperties(Point2D refPoint, Vector2D facingDir, Int2 secSize, Int2 secOffset, int offset, bool mustExitRoom = false)
        {
            RefPoint = refPoint;
            FacingDir = facingDir;
            SecSize = secSize;
            SecOffset = secOffset;
            Offset = offset;
            MustExitRoom = mustExitRoom;
        }

        public Point2D RefPoint { get; }
        public Vector2D FacingDir { get; }
        public Int2 SecSize { get; }
        public Int2 SecOffset { get; }
        public int Offset { get; }
        public bool MustExitRoom { get; }

    }

    public class RadiatorRoutingTarget : IRoutingTarget
    {
        /// <summary>
        /// determines the area that gets included in the "near field"
        /// </summary>
        static (double lengthExtension, double widthExtension) NearFieldExtension = (500, 200);
        static (double x, double y) NearFieldOffset = (0,100);

        /// <summary>
        /// Static, so all targets share one provider and any state it holds.
        /// </summary>
        private static IRadiatorPointSetProviderService _RadPtsetProvider = new RadiatorPointSetMarchingAntsProviderService();

        private Radiator _radiator;

        /// <summary>
        /// An isReachable of false later makes the near field demand leaving the room.
        /// </summary>
        public RadiatorRoutingTarget(Radiator rad, RadiatorPrimaryPoint primaryPoint, bool isReachable = true)
        {
            _radiator = rad;
            NearFieldDisabled = false;

            Type = RoutingTargetType.Radiator;

            IsReachable = isReachable;

            // CenterPoint takes the center position but borrows the supply connection's direction;
            // any other enum value throws ArgumentException.
            if (primaryPoint == RadiatorPrimaryPoint.CenterPoint)
            {
                this.LocationPoint = new ProxyPoint(rad.CenterPosition);
                this.PrimaryPointDirection = rad.SupplyConnection.Direction.ToVector3D();
            }
            else if (primaryPoint == RadiatorPrimaryPoint.SupplyConnection)
            {
                this.LocationPoint = new ProxyPoint(rad.SupplyConnection.Position);
                this.PrimaryPointDirection = rad.SupplyConnection.Direction.ToVector3D();
            }
            else if (primaryPoint == RadiatorPrimaryPoint.ReturnConnection)
            {
                this.LocationPoint = new ProxyPoint(rad.ReturnConnection.Position);
                this.PrimaryPointDirection = rad.ReturnConnection.Direction.ToVector3D();
            }
            else throw new ArgumentException("Primary point not supported", nameof(primaryPoint));
        }

        /// <summary>
        /// Used by Flatten; the flattened copy gets the default type rather than the source's value.
        /// </summary>
        private RadiatorRoutingTarget(Radiator rad, ProxyPoint locationPoint, Vector3D primaryPtDir)
        {
            // NearFieldDisabled and IsReachable keep their defaults, false and true, until Flatten
            // sets them in its initializer.
            _radiator = rad;
            this.LocationPoint = locationPoint;
            this.PrimaryPointDirection = primaryPtDir;
        }

        /// <summary>
        /// Gets the direction of the primary point.
        /// </summary>
        public Vector3D PrimaryPointDirection { get; }

        /// <summary>
        /// The is the direction of the primary point.
        /// </summary>
        public Vector3D? Direction => PrimaryPointDirection;

        /// <summary>
        /// Any direction whose Z part exceeds 1e-5 is replaced by the axis nearest to the line from
        /// the radiator center to the location point, taken at the location's height. Otherwise the
        /// direction's XY part is normalized.
        /// </summary>
        public Vector2D FacingDirection2D
        {
            get
            {
                if (Math.Abs(this.PrimaryPointDirection.Z) > 1e-5)
                {
                    var centerPointZ = new Point3D(_radiator.CenterPosition.X, _radiator.CenterPosition.Y, this.LocationPoint.Point.Z);
                    if (this.LocationPoint.Point.DistanceTo(centerPointZ) > 0.001)
                    {
                        var facing = this.LocationPoint.Point - centerPointZ;
                        facing.Normalize();
                        bool isXpos = facing.X > 0;
                        bool isYpos = facing.Y > 0;
                        double angleToRight = new Vector3D(1, 0, 0).AngleTo(facing).Degrees;
                        double angleToLeft = new Vector3D(-1, 0, 0).AngleTo(facing).Degrees;
                        double angleToBottom = new Vector3D(0, 1, 0).AngleTo(facing).Degrees;
                        double angleToTop = new Vector3D(0, -1, 0).AngleTo(facing).Degrees;

                        // Example: facing (0.8, −0.6) is 36.9° from +X and 53.1° from −Y, so X
                        // wins and the result is (1, 0). An exact diagonal tie falls to the Y
                        // branch.
                        if (Math.Min(angleToRight, angleToLeft) < Math.Min(angleToBottom, angleToTop))
                        {
                            return new Vector2D(isXpos ? 1 : -1, 0);
                        }
                        else
                        {
                            return new Vector2D(0, isYpos ? 1 : -1);
                        }
                    }
                    else
                    {
                        // The location lies on the center axis within 0.001, so the radiator's
                        // longer side picks the axis, and equal sides give Y.
                        return _radiator.Size.X > _radiator.Size.Y ? new Vector2D(1, 0) : new Vector2D(0, 1);
                    }
                }
                else
                {
                    return new Vector2D(this.PrimaryPointDirection.X, this.PrimaryPointDirection.Y).Normalize();
                }
            }
        }

        /// <summary>
        /// The public constructor overwrites this initial value from isReachable.
        /// </summary>
        public bool IsReachable { get; set; } = true;

        public ProxyPoint LocationPoint { get; }

        public RoutingTargetType Type { get; set; } = RoutingTargetType.Radiator;

        public bool NearFieldDisabled { get; set; }

        /// <summary>
        /// roomFinder is passed through to the provider as given, and it may be null.
        /// </summary>
        public PointSet GetNearFieldPointSet(double gridCellSize, IRoomFinder roomFinder = null)
        {
            if (NearFieldDisabled) return new PointSet(this.LocationPoint);

            // Truncates the cell size, so 99.9 becomes an offset of 99.
            int offsetI = (int)gridCellSize;

            // Section size and offset stay the same whatever the radiator's size.
            Int2 _secSize = new Int2(5, 5);

            Int2 _secOffset = new Int2(0, 0);

            // Uses the XY midpoint of supply and return, not LocationPoint, so the reference is
            // the same for every primary point of one radiator.
            var p = new Point2D( ((_radiator.SupplyConnection.Position.X + _radiator.ReturnConnection.Position.X)/2), ((_radiator.SupplyConnection.Position.Y + _radiator.ReturnConnection.Position.Y)/2) );
            // An unreachable target asks for a point set that must exit the room.
            var rp = new RadiatorPointSetProperties(p, this.FacingDirection2D, _secSize, _secOffset, offsetI, mustExitRoom: !IsReachable);
            return _RadPtsetProvider.AreaPointSetByRadiator(rp, roomFinder);
        }

        public IRoutingTarget Flatten()
        {
            // The location point is snapped through its Int2 form; NearFieldDisabled and IsReachable
            // are the settings kept.
            return new RadiatorRoutingTarget(_radiator, new ProxyPoint(this.LocationPoint.Int2), this.PrimaryPointDirection) { NearFieldDisabled  = this.NearFieldDisabled, IsReachable = this.IsReachable};
        }

        private Int2 GetNearFieldAreaSize(double gridSize)
        {
            if (NearFieldDisabled) return new Int2(0, 0);

            var gs = gridSize / 2;

            var wid = Math.Min(_radiator.Size.X, _radiator.Size.Y) + gs;
            var len = Math.Max(_radiator.Size.X, _radiator.Size.Y) + gs;

            var x = (int)Math.Round((wid + NearFieldExtension.lengthExtension) / gridSize, 0, MidpointRounding.AwayFromZero);
            var y = (int)Math.Round((len + NearFieldExtension.widthExtension) / gridSize, 0, MidpointRounding.AwayFromZero);

            return new Int2(x, y);
        }

        private static Int2 GetNearFieldOffset(double gridSize)
        {
            var x = (int)Math.Round(NearFieldOffset.x / gridSize, 0, MidpointRounding.AwayFromZero);
            var y = (int)Math.Round(NearFieldOffset.y / gridSize, 0, MidpointRounding.AwayFromZero);

            return new Int2(x, y);
        }
    }
}
