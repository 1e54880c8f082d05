/*
 * Models a group node in a tree of groups and products. Fill builds it from an XML element, and
 * Validate checks it, optionally recursing through SubGroups and Products. The group's numeric id
 * is held in the base class's string ID as an eight-digit zero-padded number, while the parent's
 * id is read from the qpdOwnerGroupID attribute. Three per-type tables are built lazily once, each
 * under its own lock, and then shared by every Group instance: the mandatory attribute ids, the
 * ids needing special validation, and the id-to-element-name map.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace RenroTo.Models
{
   public class Group : BaseElement
   {
      /// <summary>
      /// Each lock guards the lazy build of the static field below it; the fields are static, so
      /// one build serves all Group objects.
      /// </summary>
      private static readonly object MandatoryAttributesLock = new object();
      private static List<short> mandatoryAttributesForTheType = null;

      private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
      private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;

      private static readonly object AIDToElemNamesLock = new object();
      private static Dictionary<short, string> aidToElemNamesForTheType = null;

      /// <summary>
      /// Both child lists start empty rather than null, so Validate(true) can iterate them without
      /// null checks.
      /// </summary>
      public Group()
          : base()
      {
         SubGroups = new List<Group>();
         Products = new List<Product>();
      }

      /// <summary>
      /// A new dictionary is built on every read, so changes made to the returned object do not
      /// persist; its only entry maps Descriptions to the base class's Descriptions list.
      /// </summary>
      public override Dictionary<Dataset, List<string>> AvailableDatasets
      {
         get
         {
            return new Dictionary<Dataset, List<string>>()
            {
               {Dataset.Descriptions, Descriptions}
            };
         }
      }

      // Identification Property - Needed because the data is encrypted in the
      // project and the true values are needed for calculating revisions.
      public long IDNumber
      {
         get
         {
            // ID is parsed as a 32-bit int, so an empty, non-numeric or out-of-int-range ID yields
            // 0, which Validate then rejects.
            int value;
            if (Int32.TryParse(ID, out value))
            {
               return value;
            }
            return 0;
         }
         set
         {
            // Zero and negatives are rejected as well as values above MaxGroupIdNumber; on success
            // ID is stored zero-padded, so 42 becomes "00000042".
            if (value > MaxGroupIdNumber || value <= 0)
            {
               throw new ArgumentException(String.Format("The group ID number is out of bounds [{0},{1}]", 0, MaxGroupIdNumber));
            }
            ID = GetIdNumberAsString(value);
         }
      }

      /// <summary>
      /// Left-pads the decimal text with zeros to eight characters, so 1234 gives "00001234"; a
      /// number with eight or more digits is returned unchanged.
      /// </summary>
      public static string GetIdNumberAsString(long idNum)
      {
         string id = idNum.ToString();
         while (id.Length < 8)
         {
            id = "0" + id;
         }
         return id;
      }

      public long ParentGroupIDNumber
      {
         get
         {
            // The value lives in the qpdOwnerGroupID attribute rather than a field, so it reflects
            // whatever Fill loaded there.
            return Attributes["qpdOwnerGroupID"].GetValue<long>();
         }
         set
         {
            Attributes["qpdOwnerGroupID"].SetValue<long>(value);
         }
      }

      // Identification Property - Needed because the data is encrypted in the
      // project and the true values are needed for calculating revisions.
      public long OldIDNumber { get; set; }

      // Identification Property - Needed because the data is encrypted in the
      // project and the true values are needed for calculating revisions.
      public string ParentGroupID
      {
         get
         {
            // Applies the same eight-digit padding as GetIdNumberAsString to the owner attribute,
            // so an owner id of 7 gives "00000007".
            string id = Attributes["qpdOwnerGroupID"].GetValue<long>().ToString();
            while (id.Length < 8)
            {
               id = "0" + id;
            }
            return id;
         }
      }

      // Identification Property for baseline comparisons
      public bool IsMarked { get; set; }

      public List<Group> SubGroups { get; set; }

      public List<Product> Products { get; set; }

      #region Protected Members

      /// <summary>
      /// A set of values of eaids that must exist and be stored in the attributes property of the type
      /// </summary>
      protected override List<short> MandatoryAttributes
      {
         get
         {
            // The null check runs inside the lock, so concurrent first readers build the list only
            // once.
            lock (MandatoryAttributesLock)
            {
               if (mandatoryAttributesForTheType == null)
               {
                  mandatoryAttributesForTheType = new List<short>();
                  // Seeds 1504 and 20005. The following check compares the first and last index of
                  // each value and throws if any value occurs twice, so listing an id twice here
                  // fails on first use.
                  mandatoryAttributesForTheType.AddRange(new short[]
                  {
                     1504,
                     20005
                  });

                  //temporary check to ensure not adding a duplicate
                  if (mandatoryAttributesForTheType.Exists(item =>
                      mandatoryAttributesForTheType.FindIndex(pred => pred == item) !=
                      mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                  {
                     throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
                  }

                  // These removals run after the duplicate check. Removing 20005 undoes its
                  // seeding, so 20005 is never mandatory for a Group, and the eaid.MATERIAL
                  // removal applies only if that constant matches a seeded value.
                  mandatoryAttributesForTheType.Remove(eaid.MATERIAL);
                  mandatoryAttributesForTheType.Remove(20005);

               }
            }
            return mandatoryAttributesForTheType;
         }
      }

      /// <summary>
      /// The set of eaids the values of which must be validated if present
      /// </summary>
      protected override List<short> MandatoryAttributesWithSpecialValidation
      {
         get
         {
            lock (MandatoryAttributesWithSpecialValidationLock)
            {
               if (mandatoryAttributesWithSpecialValidationForTheType == null)
               {
                  // Starts from a copy so the base list is not modified; the added array is empty,
                  // so the result holds the base entries, and the check throws only if the base
                  // list repeats an id.
                  mandatoryAttributesWithSpecialValidationForTheType = new List<short>(base.MandatoryAttributesWithSpecialValidation);
                  mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[]
                  {
                  });

                  //temporary check to ensure not adding a duplicate
                  if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item =>
                      mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) !=
                      mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
                  {
                     throw new Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
                  }
               }
            }
            return mandatoryAttributesWithSpecialValidationForTheType;
         }
      }

      protected override Dictionary<short, string> AIDToElemNames
      {
         get
         {
            lock (AIDToElemNamesLock)
            {
               // C# locks are reentrant, so this inner lock re-enters the monitor the outer lock
               // already holds and adds no further exclusion.
               lock (AIDToElemNamesLock)
               {
                  if (aidToElemNamesForTheType == null)
                  {
                     // The field is assigned before InitAIDToElemNames runs because that method
                     // fills the static field, not a local.
                     aidToElemNamesForTheType = new Dictionary<short, string>();
                     InitAIDToElemNames();
                  }
               }
            }

            return aidToElemNamesForTheType;
         }
      }

      private void InitAIDToElemNames()
      {
         // Base mappings are copied first; Add throws ArgumentException if the base already maps
         // any of the ids 20021 to 20026.
         foreach (var pair in base.AIDToElemNames)
         {
            aidToElemNamesForTheType.Add(pair.Key, pair.Value);
         }
         aidToElemNamesForTheType.Add(20021, "group");
         aidToElemNamesForTheType.Add(20022, "product");
         aidToElemNamesForTheType.Add(20023, "variant");
         aidToElemNamesForTheType.Add(20024, "variants");
         aidToElemNamesForTheType.Add(20025, "qmodel");
         aidToElemNamesForTheType.Add(20026, "qmodels");
      }
      #endregion

      #region Public Members

      /// <summary>
      /// Fills model of element in the resource structure to the attribute properties
      /// </summary>
      /// <param name="groupInfo">XML element containing element attribute values</param>
      public override bool Fill(System.Xml.Linq.XElement groupInfo)
      {
         if (groupInfo == null)
         {
            return false;
         }

         // Parent is read before base.Fill; when it is not a Group, for example null at the root,
         // no owner is set.
         Group parentGroup = Parent as Group;

         bool fillSucceeded = base.Fill(groupInfo);

         // Fill the owner
         if (parentGroup != null)
         {
            // The non-short-circuit | makes SetOwner run every time. Its result counts only when
            // 1200 is mandatory, and MandatoryAttributes here is built from 1504 and 20005 only,
            // so an owner failure never turns fillSucceeded false.
            fillSucceeded &= !MandatoryAttributes.Contains(1200) |
                 SetOwner(parentGroup);
         }

         return fillSucceeded;
      }

      /// <summary>
      /// Validation method for validating this element type
      /// </summary>
      public bool Validate(bool validateChildren)
      {
         // Children are visited only when this group itself passes, with subgroups checked
         // depth-first before products.
         bool validationSucceeded = Validate();

         if (validateChildren && validationSucceeded)
         {
            foreach (var child in SubGroups)
            {
               // The &= always evaluates child.Validate, so after a failing subgroup the product
               // loop still validates its first product before breaking; the overall result stays
               // false either way.
               validationSucceeded &= child.Validate(true);
               if (!validationSucceeded)
               {
                  break;
               }
            }
            foreach (var child in Products)
            {
               validationSucceeded &= child.Validate(true);
               if (!validationSucceeded)
               {
                  break;
               }
            }
         }
         return validationSucceeded;
      }

      /// <summary>
      /// Validation method for validating this element type
      /// </summary>
      public override bool Validate()
      {
         bool validationSucceeded = true;
         try
         {
            // The getter already turns bad text into 0, which fails the range test; any exception
            // raised while reading these values also counts as failure.
            long num = IDNumber;
            validationSucceeded &= num > 0 && num <= MaxGroupIdNumber;
         }
         catch (Exception)
         {
            validationSucceeded = false;
         }
         // Base validation runs even when the id check has already failed.
         validationSucceeded &= base.Validate();
         return validationSucceeded;
      }
      #endregion
   }
}
