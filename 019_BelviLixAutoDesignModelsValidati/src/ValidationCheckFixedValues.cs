namespace BelviLix.AutoDesign.Models.Validation;

/// <summary>
/// Fixed values used to validate common shared values
/// </summary>
internal static class ValidationCheckFixedValues
{
    public static class RadiatorConnection
    {
        /// <summary>
        /// Lower and upper bounds for the radiator pipe distance.
        /// </summary>
        public static int MinPipeDistance = 10;

        public static int MaxPipeDistance = 500;
    }
}
