/*
 * Models a qmodel element whose payload is Base64 text in the XML element body, decoded into
 * RawData when Fill runs. Fill first lets the base class load attributes, then sets attribute 1115
 * (exposed as QModelGroups) from an XML attribute, and then decodes the body. The success flags
 * are combined with &=, so one failed step makes the whole fill false. The mandatory-id,
 * special-validation and id-to-name tables are static, built once under per-table locks and shared
 * by every instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace RenroTo.Models
{
   public class Qmodel : BaseElement
   {
      /// <summary>
      /// Each lock guards the lazy build of the static field below it.
      /// </summary>
      private static readonly object MandatoryAttributesLock = new object();
      private static List<short> mandatoryAttributesForTheType = null;

      private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
      private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;

      private static readonly object AIDToElemNamesLock = new object();
      private static Dictionary<short, string> aidToElemNamesForTheType = null;

      /// <summary>
      /// Constructor
      /// </summary>
      public Qmodel()
      {
      }

      public List<short> QModelGroups
      {
         get
         {
            ProductAttribute modelGroup;
            // The attribute is looked up by the name that eaid.GetMCName gives for 1115; if it is
            // absent, the getter returns null.
            TryGetAttribute(eaid.GetMCName(1115), out modelGroup);

            if (modelGroup != null)
            {
               return modelGroup.GetValue<List<short>>();
            }
            return null;
         }
         set
         {
            ProductAttribute modelGroup;
            TryGetAttribute(eaid.GetMCName(1115), out modelGroup);

            if (modelGroup != null)
            {
               // Assignments are silently dropped when the attribute does not exist, so setting
               // QModelGroups before Fill has loaded it has no effect.
               modelGroup.SetValue<List<short>>(value);
            }
         }
      }

      public byte[] RawData { get; set; }

      /// <summary>
      /// Gives a Base64 view of RawData, with null mapping to null in both directions.
      /// </summary>
      public string Base64Data
      {
         get
         {
            if (RawData != null)
            {
               return Convert.ToBase64String(RawData);
            }
            return null;
         }
         set
         {
            if (value != null)
            {
               // Convert.FromBase64String throws FormatException on malformed text and leaves
               // RawData unchanged; FillQmodelData relies on this to report failure.
               RawData = Convert.FromBase64String(value);
            }
            else
            {
               RawData = null;
            }
         }
      }

      #region Protected Members

      /// <summary>
      /// A set of values of eaids that must exist and be stored in the attributes property of the type
      /// </summary>
      protected override List<short> MandatoryAttributes
      {
         get
         {
            lock (MandatoryAttributesLock)
            {
               if (mandatoryAttributesForTheType == null)
               {
                  mandatoryAttributesForTheType = new List<short>();
                  // Seeds 20001 and 20002; the check below throws on first use if any id here is
                  // listed twice.
                  mandatoryAttributesForTheType.AddRange(new short[]
                  {
                     20001,
                     20002
                  });

                  //temporary check to ensure not adding a duplicate
                  if (mandatoryAttributesForTheType.Exists(item =>
                      mandatoryAttributesForTheType.FindIndex(pred => pred == item) !=
                      mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                  {
                     throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
                  }

                  // 20005 is never seeded for Qmodel, so removing it has no effect; the
                  // eaid.MATERIAL removal matters only if that constant equals 20001 or 20002.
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
                  // Copies the base list so the base's own list stays unchanged; nothing is added,
                  // so the table equals the base entries unless those contain a duplicate, which
                  // throws.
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
               // Locks are reentrant, so this inner lock re-enters the monitor that is already
               // held.
               lock (AIDToElemNamesLock)
               {
                  if (aidToElemNamesForTheType == null)
                  {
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
         // Base mappings are copied before adding the mapping of 1115 to qmodel_group; Add throws
         // if the base already maps 1115.
         foreach (var pair in base.AIDToElemNames)
         {
            aidToElemNamesForTheType.Add(pair.Key, pair.Value);
         }
         aidToElemNamesForTheType.Add(1115, "qmodel_group");
      }
      #endregion

      #region Public Members

      /// <summary>
      /// Fills model of element in the resource structure to the attribute properties
      /// </summary>
      /// <param name="qmodelInfo">XML element containing element attribute values</param>
      public override bool Fill(System.Xml.Linq.XElement qmodelInfo)
      {
         if (qmodelInfo == null)
         {
            return false;
         }

         bool fillSucceeded = base.Fill(qmodelInfo);

         // Fill the data here for easier validation and direct editting of values
         foreach (var aid in new short[] { })
         {
            // The source id array is empty, so this loop body never runs.
            fillSucceeded &= !MandatoryAttributes.Contains(aid) |
                SetAttribute(qmodelInfo, typeof(XElement), aid);
         }

         // Fill the data here for easier validation and direct editting of values
         foreach (var aid in new short[] { 1115 })
         {
            // Because | does not short-circuit, SetAttribute always reads 1115 from an XML
            // attribute. Its result counts only when 1115 is mandatory, which the list built from
            // 20001 and 20002 never makes it, so a missing group attribute does not fail the fill.
            fillSucceeded &= !MandatoryAttributes.Contains(aid) |
                SetAttribute(qmodelInfo, typeof(XAttribute), aid);
         }

         // Runs even if earlier steps failed, so RawData is still decoded.
         fillSucceeded &= FillQmodelData(qmodelInfo);

         return fillSucceeded;
      }

      private bool FillQmodelData(XElement qmodelElem)
      {
         if (qmodelElem == null)
         {
            return false;
         }

         try
         {
            // XElement.Value concatenates all descendant text of the element, so the whole body
            // must be one valid Base64 string; for example, "AQID" decodes to the bytes 1, 2, 3.
            Base64Data = qmodelElem.Value;
            return true;
         }
         catch (Exception)
         {
         }
         // A decode failure is swallowed and shows up only as the false return.
         return false;
      }

      /// <summary>
      /// Validation method for validating this element type
      /// </summary>
      public override bool Validate()
      {
         // Adds no checks of its own; RawData and QModelGroups are not validated here.
         return base.Validate();
      }

      #endregion
   }
}
