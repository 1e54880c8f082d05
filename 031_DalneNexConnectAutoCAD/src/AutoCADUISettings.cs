/*
 * Keeps the AutoCAD button list and groups it by group key, falling back to the feature key when a
 * button has no group key.
 */
using System.Collections.Generic;
using System.Linq;
using DalneNex.Connect.Common;

namespace DalneNex.Connect.AutoCAD
{
    public class AutoCADUISettings : UISettings
    {
        public AutoCADUISettings()
        {
            Buttons = new List<AutoCADButton>();
        }

        public List<AutoCADButton> Buttons { get; set; }

        public Dictionary<string, List<AutoCADButton>> GetButtonGroups()
        {
            // Distinct keeps first-appearance order, so keys A, B, A give group A with two
            // buttons, then B. A button with both keys null yields a null key, which
            // Dictionary.Add rejects with an exception.
            List<string> featureKeys = (from b in Buttons
                                        select b.FeatureGroupKey ?? b.FeatureKey).Distinct().ToList();
            Dictionary<string, List<AutoCADButton>> dictionary = new Dictionary<string, List<AutoCADButton>>();

            foreach (string key in featureKeys)
            {
                dictionary.Add(key, new List<AutoCADButton>(from b in this.Buttons
                                                            where (b.FeatureGroupKey ?? b.FeatureKey) == key
                                                            select b));
            }

            return dictionary;
        }
    }
}
