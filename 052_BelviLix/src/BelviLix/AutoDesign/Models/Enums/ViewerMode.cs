/*
 * Selects the viewer's mode, read through IOptions.ViewerMode. Members serialize under their
 * identifiers and take values 0 (None) to 8 (DisplayResults) in declaration order.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    [DataContract(Name = nameof(ViewerMode), Namespace = "", IsReference = false)]
    public enum ViewerMode
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "PureViewer")] PureViewer,
        [EnumMember(Value = "ViewAndEdit")] ViewAndEdit,
        [EnumMember(Value = "Developer")] Developer,
        [EnumMember(Value = "Review")] Review,
        [EnumMember(Value = "Invisible")] Invisible,
        [EnumMember(Value = "DesignateRoutes")] DesignateRoutes,
        [EnumMember(Value = "ModifyRoutes")] ModifyRoutes,
        [EnumMember(Value = "DisplayResults")] DisplayResults,
    }
}
