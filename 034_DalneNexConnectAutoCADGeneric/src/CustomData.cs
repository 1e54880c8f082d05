/*
 * Holds a product code and renders itself as JSON through the BelviLix serializer in ToString.
 */
using DalneNex.Connect.Common;
using RenriRix.Data;

namespace DalneNex.Connect.AutoCAD.Generic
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
