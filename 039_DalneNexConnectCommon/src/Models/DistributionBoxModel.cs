/*
 * View model for a product whose height comes from its product data. The constructor stores the
 * data, takes the first project system if any is given, then derives the height and the starting
 * levels from a "qmodelparams" attribute. TopLevel and BottomLevel are kept exactly height apart,
 * so setting either one moves the other.
 */
using System;
using System.Linq;
using BelviLix.Plugins;
using DalneNex.Connect.Common.Enums;
using Welvidor.WPFAPI.ViewModels;
using RenriRix.Data;

namespace DalneNex.Connect.Common.Models
{
    public class DistributionBoxModel : VMBase
    {
        private readonly PluginPlatform platform;

        public BelviLixProjectSystem BelviLixSystem { get; set; }

        public ProductData Data { get; private set; }

        public bool Status { get; set; }

        /// <summary>
        /// Setting TopLevel recomputes BottomLevel as TopLevel minus height; for example, a height
        /// of 450 and a TopLevel of 2000 give a BottomLevel of 1550.
        /// </summary>
        public int TopLevel
        {
            get { return topLevel; }
            set
            {
                topLevel = value;
                bottomLevel = topLevel - height;
                NotifyPropertyChanged(nameof(BottomLevel));
            }
        }

        private int bottomLevel;
        private int topLevel;
        private int height;

        /// <summary>
        /// Inverse of TopLevel: setting BottomLevel makes TopLevel equal to BottomLevel plus
        /// height.
        /// </summary>
        public int BottomLevel
        {
            get => bottomLevel;
            set
            {
                bottomLevel = value;
                topLevel = bottomLevel + height;
                NotifyPropertyChanged(nameof(TopLevel));
            }
        }

        public int Height => height;

        public DistributionBoxModel(ProductData distBoxData, PluginPlatform platform, 
            System.Collections.Generic.List<BelviLixProjectSystem> systems)
        {
            this.Data = distBoxData;
            this.platform = platform;
            this.Status = true;

            // A null or empty list leaves BelviLixSystem null; otherwise the first system is used.
            if (systems != null && systems.Count() > 0)
            {
                BelviLixSystem = systems.FirstOrDefault();
            }

            // Must run after Data is assigned, because it reads Data.Modifications.
            InitializeHeightLevel();
        }

        private void InitializeHeightLevel()
        {
            this.height = 0;
            // Searches the attributes of every modification, matches the name regardless of case,
            // and takes the first match.
            var attr = this.Data.Modifications.SelectMany(a => a.ProductAttributes).FirstOrDefault(d => d.Name.ToLower() == "qmodelparams");
            if (attr != null)
            {
                string qmodelParam = System.Convert.ToString(attr.Value);
                if (!string.IsNullOrWhiteSpace(qmodelParam))
                {
                    string[] paramArray = qmodelParam.Split(';');
                    if (paramArray.Any())
                    {
                        string heightParam = paramArray.ToList().FirstOrDefault(p => p.StartsWith("BH="));
                        if (!string.IsNullOrWhiteSpace(heightParam))
                        {
                            // Keeps the text after the first '='; if that text is not an integer,
                            // TryParse leaves height at 0. For example, "W=600;BH=450" yields 450.
                            heightParam = heightParam.Substring(heightParam.IndexOf("=", StringComparison.Ordinal) + 1);
                            Int32.TryParse(heightParam, out this.height);
                        }
                    }
                }
            }

            // With a parsed height, the levels start at bottom 0 and top equal to height;
            // otherwise both stay 0.
            if (this.height != 0)
            {
                this.topLevel = this.height;
            }
        }
    }
}
