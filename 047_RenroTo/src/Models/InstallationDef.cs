using System;

namespace RenroTo.Models
{
   /// <summary>
   /// Defines the installation details of a specific product.
   /// This does not include things like dimensions as those
   /// are specific to variants and are not associated with
   /// the product resource itself.
   /// </summary>
   public class InstallationDef
   {
      /// <summary>
      /// Both values start empty rather than null, so ValuesEqual can call Equals on them without a
      /// null check.
      /// </summary>
      public InstallationDef()
      {
         Location = String.Empty;
         DuctDirection = String.Empty;
      }
      /// <summary>
      /// Valid values include:
      /// None, Both, Indoor, Outdoor
      /// </summary>
      public string Location { get; set; }

      /// <summary>
      /// Valid values include:
      /// Both, Horizontal, Vertical
      /// </summary>
      public string DuctDirection { get; set; }

      /// <summary>
      /// Compares values of the two installation definitions
      /// </summary>
      /// <param name="obj">The object with which to compare</param>
      /// <returns>True on no difference, otherwise false</returns>
      public bool ValuesEqual(object obj)
      {
         // Requires the exact same runtime type, so a subclass instance never equals a base
         // instance.
         if (obj == null || obj.GetType() != GetType())
         {
            return false;
         }

         InstallationDef item = (InstallationDef)obj;

         // Ordinal, case-sensitive comparison: "Indoor" and "indoor" differ. Setting this
         // instance's Location or DuctDirection to null makes the comparison throw.
         return this.Location.Equals(item.Location) && this.DuctDirection.Equals(item.DuctDirection);
      }
   }
}
