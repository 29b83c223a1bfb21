using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Shell32
{
    /// <summary>
    /// The Shell automation Shell object (Shell.Application), through its IShellDispatch
    /// interface. Like Folder and FolderItem it is called through IDispatch, so only the members
    /// used are declared and their DispIds must match the shell's.
    /// </summary>
    [ComImport]
    [Guid("D8F015C0-C278-11CE-A49E-444553540000")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(ShellClass))]
    public interface Shell
    {
        /// <summary>
        /// Returns the Folder for a path (or a special folder constant).
        /// </summary>
        [DispId(1610743810)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Folder NameSpace([In][MarshalAs(UnmanagedType.Struct)] object vDir);
    }

    /// <summary>
    /// The Shell.Application co-class, which `new Shell()` and `new ShellClass()` create.
    /// </summary>
    [ComImport]
    [Guid("13709620-C279-11CE-A49E-0800373A2D86")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ShellClass : Shell
    {
        [DispId(1610743810)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern Folder NameSpace([In][MarshalAs(UnmanagedType.Struct)] object vDir);
    }

    /// <summary>
    /// A COM interface called through IDispatch. Its GUID and DispIds must match the Shell
    /// automation Folder interface, or the calls bind to the wrong members.
    /// </summary>
    [Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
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

        /// <summary>
        /// Returns the item for a file name inside this folder, which is then passed to
        /// GetDetailsOf.
        /// </summary>
        [DispId(1610743813)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        FolderItem ParseName([In][MarshalAs(UnmanagedType.BStr)] string bName);

        /// <summary>
        /// Reads one detail column of an item, and the column index chooses which property comes
        /// back.
        /// </summary>
        [DispId(1610743817)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDetailsOf([In][MarshalAs(UnmanagedType.Struct)] object vItem, [In] int iColumn);
    }

    /// <summary>
    /// A COM interface called through IDispatch, whose GUID must match the Shell FolderItem
    /// interface.
    /// </summary>
    [DefaultMember("Name")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    public interface FolderItem
    {
        [DispId(0)]
        string Name
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
