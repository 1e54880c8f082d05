namespace SyveRia.Enums
{
    public enum WallType
    {
        All,
        Internal,
        External,
    }
}
