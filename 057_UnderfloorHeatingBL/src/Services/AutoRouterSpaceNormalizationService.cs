/*
 * Rotates an auto-router space so the room's main direction lines up with the axes, and keeps
 * matrices for moving points between the two frames. NormalizeSpace asks the direction service for
 * the room angle, rotates a clone of the space and records both rotation matrices.
 * GetPointInOriginalSpace applies the stored back-rotation matrix, so it needs a result from
 * NormalizeSpace.
 */
using SyveRia.Models;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.BL.Models;

namespace UnderfloorHeating.BL.Services
{
    public partial class AutoRouterSpaceNormalizationService : IAutoRouterSpaceNormalizationService
    {
        private readonly IRoomMainDirectionCalculationService _mainDirectionCalculationService;

        public AutoRouterSpaceNormalizationService(IRoomMainDirectionCalculationService mainDirectionCalculationService)
        {
            _mainDirectionCalculationService = mainDirectionCalculationService;
        }
        public AutoRouterSpaceNormalizationResult NormalizeSpace(AutoRouterSpace space, AutoRouterRoom room)
        {
            double myDeg = _mainDirectionCalculationService.GetRoomAngleDegrees(room.Area);

            // The rotation goes onto the clone, and the space that was passed in is returned as
            // OriginalSpace.
            var rotated = space.Clone();
            rotated.Rotate(-myDeg);

            // The forward matrix and the rotation use the negative angle and the back matrix uses
            // the positive one, so the two matrices undo each other.
            return new AutoRouterSpaceNormalizationResult()
            {
                OriginalSpace = space,
                NormalizedSpace = rotated,
                RotationAngleDeg = myDeg,
                RotationMatrix2DFromOriginalToNormalizedSpace = Matrix2D.Rotation(Angle.FromDegrees(-myDeg)),
                RotationMatrix2DFromNormalizedToOriginalSpace = Matrix2D.Rotation(Angle.FromDegrees(myDeg))
            };
        }

        /// <summary>
        /// Rotates a point of the normalized space back into the original space.
        /// </summary>
        public Point2D GetPointInOriginalSpace(Point2D point, AutoRouterSpaceNormalizationResult normalizationResult)
        {
            return point.TransformBy(normalizationResult.RotationMatrix2DFromNormalizedToOriginalSpace);
        }
    }
}
