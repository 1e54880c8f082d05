/*
 * Categories of obstacles used in routing. Each member takes its declaration index, from Wall = 0
 * to CKTForbiddenZone = 23, and there are no aliases. Inserting a member renumbers every member
 * after it.
 */
namespace SyveRia.Enums
{
    public enum ObstacleType
    {
        Wall,
        ExternalWall,
        Duct,
        Terminal,
        WaterPoint,
        Pipe,
        CableTray,
        Structural,
        Door,
        Other,
        FirePlace,
        Stairs,
        KitchenIsland,
        ReturnRoute,
        GenericObstacle,
        PipingElement,
        BoundaryObstacle,
        GuideLine,
        WallObstacle,
        DoorWayObstacle,
        StructuralElement,
        Amenity,
        INNER,
        CKTForbiddenZone,
    }
}
