/*
 * InstallationType pairs display text with an installation enum value. DeviceGroupArea offers a
 * fixed list of two such options, wall and island, and its constructor preselects wall.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace DalneNex.Connect.Common.Models
{
    public class InstallationType
    {
        public string Text { get; set; }

        public KitchenHood.eInstallationType InstType { get; set; }
    }

    public class DeviceGroupArea
    {
        public int Length { get; set; }

        public int Width { get; set; }

        [JsonIgnore]
        public List<InstallationType> InstallationOptions { get; set; } = new List<InstallationType>();

        /// <summary>
        /// Reads through SelectedType, so SelectedType must not be null. Because the option list
        /// and SelectedType carry JsonIgnore, JSON holds the choice only as this enum value.
        /// </summary>
        public KitchenHood.eInstallationType SelectedInstallationType => SelectedType.InstType;

        public bool SelectProducts { get; set; } = false;

        [JsonIgnore]
        public InstallationType SelectedType { get; set; }

        public DeviceGroupArea()
        {
            this.InstallationOptions.Add(new InstallationType
            {
                Text = "Wall Installation",
                InstType = KitchenHood.eInstallationType.WallInstallation
            });

            this.InstallationOptions.Add(new InstallationType
            {
                Text = "Island Installation",
                InstType = KitchenHood.eInstallationType.IslandInstallation
            });
            this.SelectedType = this.InstallationOptions.FirstOrDefault();
        }
    }
}
