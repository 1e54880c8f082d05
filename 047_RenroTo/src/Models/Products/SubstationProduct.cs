// A substation product (class 5460808); it has no logic of its own beyond the base product.
namespace RenroTo.Models.Products
{
    public class SubstationProduct : Product
    {
    }
}
