// Stand-in for the add-on's type library interop (PELSAVIKLib): the server classes as the telemetry plug-in reads them.
namespace PELSAVIKLib
{
    /// <summary>The add-on's server for AutoCAD; getPartAttString reads a part or, with no handle, an application or project attribute.</summary>
    public interface BelviLix
    {
        string getPartAttString(object partHandle, string attName);
    }

    /// <summary>The add-on's server for BricsCAD, with the same attribute access.</summary>
    public interface MagiBRX
    {
        string getPartAttString(object partHandle, string attName);
    }
}
