/*
 * Models an electrical product variant that adds a Power dataset to GeneralElectricalVariant. It
 * exposes area type and phase count as typed properties over short-valued attributes.
 * Initialization gives an empty phase attribute the NotSet value, and Clone always produces an
 * ElectricalVariant.
 */
using eaid = RenroTo.RawInputVariant;

using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Utils;
using System.Collections.Generic;

using ContentElement = System.Xml.Linq.XElement;

namespace RenroTo.Models.Variants
{
    public class ElectricalVariant : GeneralElectricalVariant
    {
        public ElectricalVariant() : base() { }

        /// <summary>
        /// Copies the base datasets into a new dictionary and adds Power. Add throws if the base
        /// already contains that key.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var datasets = new Dictionary<Dataset, List<string>>();
                CommonUtils.ForEach(base.AvailableDatasets, x => datasets.Add(x.Key, x.Value));
                datasets.Add(Dataset.Power, PowerAttributes);

                return datasets;
            }
        }

        /// <summary>
        /// Builds a new list on every read from nine CommonUtils.GetName calls. Each call gets an
        /// anonymous object that pairs a name with a short attribute ID.
        /// </summary>
        public override List<string> PowerAttributes
        {
            get
            {
                return new List<string> {
                CommonUtils.GetName(new { EnFixedUf = (short)1524 }),
                CommonUtils.GetName(new { PrimaryVoltage = (short)1310 }),
                CommonUtils.GetName(new { Eff = (short)1376 }),
                CommonUtils.GetName(new { Voltage = (short)1158 }),
                CommonUtils.GetName(new { Q = (short)1159 }),
                CommonUtils.GetName(new { PowerFactor = (short)1333 }),
                CommonUtils.GetName(new { PhaseE = (short)1163 }),
                CommonUtils.GetName(new { FlSpd = (short)1361 }),
                CommonUtils.GetName(new { Io = (short)1362 })
            };
            }
        }

        /// <summary>
        /// Only touches the phase attribute, and only when it exists and its Value is null; it then
        /// stores ElectricalPhase.NotSet cast to short. No base initialization or Qmodel dimension
        /// update is run here.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            ProductAttribute attribute;

            if (TryGetAttribute(CommonUtils.GetName(new { PhaseE = (short)1163 }), out attribute))
            {
                if (attribute.Value == null)
                {
                    attribute.SetValue((short)ElectricalPhase.NotSet);
                }
            }
        }

        /// <summary>
        /// Casts the stored short of operAreaTypeId to AreaType and returns AreaType.None when no
        /// value is set. The setter writes only if that key exists.
        /// </summary>
        public AreaType AreaType
        {
            get
            {
                if (Attributes["operAreaTypeId"].IsValueSet)
                {
                    return (AreaType)Attributes["operAreaTypeId"].GetValue<short>();
                }

                return AreaType.None;
            }
            set
            {
                SetValueForAttributeIfKeyExist("operAreaTypeId", (short)value);
            }
        }

        public ElectricalPhase PhaseE
        {
            get
            {
                if (Attributes["countOfPhases"].IsValueSet)
                {
                    return (ElectricalPhase)Attributes["countOfPhases"].GetValue<short>();
                }

                return ElectricalPhase.NotSet;
            }

            // Ignores NotSet, so this setter cannot clear countOfPhases. Any other value is stored
            // as a short when the key exists.
            set
            {
                if (value != ElectricalPhase.NotSet)
                {
                    SetValueForAttributeIfKeyExist("countOfPhases", (short)value);
                }
            }
        }

        /// <summary>
        /// Ignores T and always clones as ElectricalVariant.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null,
            bool updateAfterRead = true)
        {
            return base.Clone<ElectricalVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
        }
    }

}
