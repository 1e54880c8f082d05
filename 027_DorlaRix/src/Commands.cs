using Autodesk.AutoCAD.Runtime;

namespace DorlaRix
{
    /// <summary>
    /// The drawing/project check commands: the dialog version and, with the leading hyphen, the
    /// command-line version.
    /// </summary>
    public class Commands
    {
        [CommandMethod("MAGIDWGPRJCHECK")]
        public void MagiDwgPrjCheck()
        {
            new DwgPrjChecker(0).Run();
        }

        [CommandMethod("-MAGIDWGPRJCHECK")]
        public void MagiDwgPrjCheckCommandLine()
        {
            new DwgPrjChecker(1).Run();
        }
    }
}
