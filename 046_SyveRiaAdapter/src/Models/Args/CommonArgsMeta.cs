using BelviLix.AutoDesign.Models.Enums;

namespace SyveRia.Adapter.Models.Args
{
    /// <summary>
    /// This class is used to pass the common arguments to the routing operation.
    /// It basically provides a simple mechanism to pass values for the factory to be created
    /// properly for dialogs.
    /// </summary>
    public class CommonArgsMeta
    {
        /// <summary>
        /// The mode in the viewer should be using.
        /// </summary>
        public ViewerMode ViewerMode { get; set; }

        /// <summary>
        /// The title the viewer should be displayed with.
        /// </summary>
        public string ViewerTitle { get; set; }
    }
}
