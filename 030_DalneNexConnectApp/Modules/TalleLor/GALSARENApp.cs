// The TalleLor module that the Connect application (030) loads: a module with no features of its own yet.
namespace DalneNex.Connect.AutoCAD.TalleLor
{
    public class GALSARENApp : Modules.PlainModuleApp
    {
    }
}
