/*
 * Carries a product code and turns itself into JSON text through the plugin serializer.
 */
namespace DalneNex.Connect.AutoCAD.Bratevel
{
    public class CustomData
    {
        public string ProductCode { get; set; }

        public override string ToString()
        {
            return BelviLix.Plugins.JSonSerializeUtils.SerializeObject(this);
        }
    }
}
