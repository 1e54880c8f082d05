/*
 * Declares the 202107 COM interface, which adds only the base64 product stream getter.
 */
using System.Runtime.InteropServices;

namespace PelsaVik
{
    [ComImport]
    [Guid("c5e58016-6122-43c0-bbda-5864c8c1b9bb")]
    public interface IBelviLix202107
    {
        [DispId(23)]
        int getProductQpdStreamAsBase64([MarshalAs(UnmanagedType.BStr)] out string productQpdStreamAsBase64);
    }
}
