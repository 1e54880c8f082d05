// A water device product (class 4478807); it has no logic of its own beyond the base product.
namespace RenroTo.Models.Products
{
    public class WaterDeviceProduct : Product
    {
    }
}
