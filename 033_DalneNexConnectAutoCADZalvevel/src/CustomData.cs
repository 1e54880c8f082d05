/*
 * Holds a product code and specification text; ToString gives its JSON form, which CopyToClipboard
 * parses back.
 */
using BelviLix.Plugins;

namespace DalneNex.Connect.AutoCAD.Zalvevel
{
   public class CustomData
   {
      public string ProductCode { get; set; }

      public string SpecificationDetails { get; set; }

      public override string ToString()
      {
         return JSonSerializeUtils.SerializeObject(this);
      }
   }
}
