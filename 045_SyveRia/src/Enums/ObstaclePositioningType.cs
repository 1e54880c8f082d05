/*
 * Placements an obstacle can have. NearExtWall shares its value with NearExternalWall, so the two
 * compare equal.
 */
namespace SyveRia.Enums
{
    public enum ObstaclePositioningType
    {
        NearWall,
        NearExternalWall,
        Center,
        NearApartmentBorder,
        Unspecified,
        Room,
        Edge,
        Encroachment,
        Cutout,
        ExternalWall,
        NearExtWall = NearExternalWall,
    }
}
