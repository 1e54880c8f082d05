/*
 * A point with X, Y and Z coordinates, all starting at zero.
 */
namespace BelviLix.Plugins.Models.Provision
{
#pragma warning disable 1591
	public class ProvisionLocation
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
	}
#pragma warning restore 1591
}
