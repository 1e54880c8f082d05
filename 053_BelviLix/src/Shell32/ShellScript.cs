/*
 * Declares COM interop views of the Windows Shell Folder and FolderItems objects, used to copy
 * files out of zip folders. Folder gives a title, its item collection and CopyHere. FolderItems is
 * enumerated with foreach. The _VtblGap methods hold vtable slots so that each declared member
 * binds to its matching COM slot.
 */
namespace Shell32
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Runtime.InteropServices.ComTypes;

  /// <summary>
  /// Used in zip folder file copy.
  /// </summary>
  [Guid("744129E0-CBE5-11CE-8350-444553540000")]
  [ComImport]
  [TypeIdentifier]
  public interface FolderItems : IEnumerable
  {
    void _VtblGap1_4();

    /// <summary>
    /// DISPID -4 is the standard new-enum id, and the custom marshaler turns the returned
    /// IEnumVARIANT into a .NET IEnumerator.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DispId(-4)]
    new IEnumerator GetEnumerator();
  }

  // https://stackoverflow.com/questions/7646553/unzip-a-file-with-shell32-zip-libary
  [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
  [ComImport]
  [TypeIdentifier]
  [DefaultMember("Title")]
  public interface Folder
  {
    [DispId(0)]
    string Title
    {
      [DispId(0)]
      [MethodImpl(MethodImplOptions.InternalCall)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    void _VtblGap1_3();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    [DispId(1610743812)]
    FolderItems Items();

    void _VtblGap2_3();

    /// <summary>
    /// Both arguments cross as VARIANTs, so vItem may be a path string or a shell item object.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610743816)]
    void CopyHere(
        [In]
        [MarshalAs(UnmanagedType.Struct)]
        object vItem,
        [In]
        [MarshalAs(UnmanagedType.Struct)]
        [Optional]
        object vOptions);
  }

}
