/*
 * Gathers the Win32 and shell interop the application needs: flag constants, two marshalled
 * structures, P/Invoke entry points in shell32, shlwapi, user32 and kernel32, and the IShellFolder
 * and IEnumIDList COM interfaces. Shell browsing with these runs in a fixed order:
 * SHGetDesktopFolder or SHGetSpecialFolderLocation gives a folder or pidl, EnumObjects yields an
 * IEnumIDList, and Next returns one child pidl at a time. GetDisplayNameOf with StrRetToBuf,
 * together with SHGetFileInfo, then supplies names and icons. List-view column headers are handled
 * separately through SendMessage and HDITEM.
 */
using System;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;

namespace DiskAudit
{
    static class NativeMethods
    {
        #region Constants and Enumerated Types

        /// <summary>
        /// The shell structure below reserves MAX_PATH characters for display names.
        /// </summary>
        public const int MAX_PATH = 260;

        // Return Code
        public const int S_OK = 0;

        // CSIDL's
        public const int CSIDL_DESKTOP = 0;
        /// <summary>
        /// These values select a special folder for the nFolder argument of SHGetFolderPath and
        /// SHGetSpecialFolderLocation. The drives folder is virtual and has no file-system path, so
        /// it suits the pidl-returning call.
        /// </summary>
        public const int CSIDL_MYDOCUMENTS = 0x0c;
        public const int CSIDL_DRIVES = 0x11;

        // uFlags used with SHGetFileInfo
        public const uint SHGFI_ICON = 0x000000100;     // get icon
        public const uint SHGFI_DISPLAYNAME = 0x000000200;     // get display name
        public const uint SHGFI_TYPENAME = 0x000000400;     // get type name
        public const uint SHGFI_ATTRIBUTES = 0x000000800;     // get attributes
        public const uint SHGFI_ICONLOCATION = 0x000001000;     // get icon location
        public const uint SHGFI_EXETYPE = 0x000002000;     // return exe type
        public const uint SHGFI_SYSICONINDEX = 0x000004000;     // get system icon index
        public const uint SHGFI_LINKOVERLAY = 0x000008000;     // put a link overlay on icon
        public const uint SHGFI_SELECTED = 0x000010000;     // show icon in selected state
        public const uint SHGFI_ATTR_SPECIFIED = 0x000020000;     // get only specified attributes
        /// <summary>
        /// This flag is zero, so OR-ing it in changes nothing; SHGFI_ICON yields a large icon
        /// whenever SHGFI_SMALLICON is absent. For example, SHGFI_ICON | SHGFI_SMALLICON is 0x101.
        /// </summary>
        public const uint SHGFI_LARGEICON = 0x000000000;     // get large icon
        public const uint SHGFI_SMALLICON = 0x000000001;     // get small icon
        public const uint SHGFI_OPENICON = 0x000000002;     // get open icon
        public const uint SHGFI_SHELLICONSIZE = 0x000000004;     // get shell size icon
        /// <summary>
        /// Makes SHGetFileInfo read its first argument as a pidl, so it belongs with the IntPtr
        /// overload and not the string one.
        /// </summary>
        public const uint SHGFI_PIDL = 0x000000008;     // pszPath is a pidl
        /// <summary>
        /// With this flag the shell works from the dwFileAttributes argument instead of reading the
        /// item, so the path need not exist.
        /// </summary>
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;     // use passed dwFileAttribute
        public const uint SHGFI_ADDOVERLAYS = 0x000000020;     // apply the appropriate overlays
        public const uint SHGFI_OVERLAYINDEX = 0x000000040;     // Get the index of the overlay

        // IEnumIDList constants
        public const uint SHCONTF_FOLDERS = 32;
        /// <summary>
        /// These flags are OR-ed into EnumObjects' grfFlags. For example, folders, non-folders and
        /// hidden items together give 32 + 64 + 128 = 224.
        /// </summary>
        public const uint SHCONTF_NONFOLDERS = 64;
        public const uint SHCONTF_INCLUDEHIDDEN = 128;
        public const uint SHCONTF_INIT_ON_FIRST_NEXT = 256;
        public const uint SHCONTF_NETPRINTERSRCH = 512;
        public const uint SHCONTF_SHAREABLE = 1024;
        public const uint SHCONTF_STORAGE = 2048;

        // IShellFolder GetDisplayName nomalized item name constants
        public const uint SHGNO_NORMAL = 0x0;
        /// <summary>
        /// These flags go to GetDisplayNameOf's uFlags. INFOLDER | FORPARSING = 0x8001 asks for the
        /// parsing name relative to the folder instead of a full one.
        /// </summary>
        public const uint SHGNO_INFOLDER = 0x1;
        public const uint SHGNO_FOREDITING = 0x1000;
        public const uint SHGNO_FORADDRESSBAR = 0x4000;
        public const uint SHGNO_FORPARSING = 0x8000;

        // IShellFolder GetAttributesOf file attributes flags
        public const uint SFGAO_BROWSABLE = 0x8000000;
        public const uint SFGAO_CANCOPY = 0x1;
        public const uint SFGAO_CANDELETE = 0x20;
        public const uint SFGAO_CANLINK = 0x4;
        public const uint SFGAO_CANMONIKER = 0x400000;
        public const uint SFGAO_CANMOVE = 0x2;
        public const uint SFGAO_CANRENAME = 0x10;
        /// <summary>
        /// This mask is the OR of CANCOPY, CANMOVE, CANLINK, CANRENAME, CANDELETE, HASPROPSHEET and
        /// DROPTARGET: 0x1 + 0x2 + 0x4 + 0x10 + 0x20 + 0x40 + 0x100 = 0x177.
        /// </summary>
        public const uint SFGAO_CAPABILITYMASK = 0x177;
        public const uint SFGAO_COMPRESSED = 0x4000000;
        public const uint SFGAO_CONTENTSMASK = 0x80000000;
        public const uint SFGAO_DISPLAYATTRMASK = 0xFC000;
        public const uint SFGAO_DROPTARGET = 0x100;
        public const uint SFGAO_ENCRYPTED = 0x2000;
        public const uint SFGAO_FILESYSANCESTOR = 0x10000000;
        public const uint SFGAO_FILESYSTEM = 0x40000000;
        public const uint SFGAO_FOLDER = 0x20000000;
        public const uint SFGAO_GHOSTED = 0x8000;
        public const uint SFGAO_HASPROPSHEET = 0x40;
        public const uint SFGAO_HASSTORAGE = 0x400000;
        public const uint SFGAO_HASSUBFOLDER = 0x80000000;
        public const uint SFGAO_HIDDEN = 0x80000;
        public const uint SFGAO_ISSLOW = 0x4000;
        public const uint SFGAO_LINK = 0x10000;
        public const uint SFGAO_NEWCONTENT = 0x200000;
        public const uint SFGAO_NONENUMERATED = 0x100000;
        public const uint SFGAO_READONLY = 0x40000;
        public const uint SFGAO_REMOVABLE = 0x2000000;
        public const uint SFGAO_SHARE = 0x20000;
        public const uint SFGAO_STORAGE = 0x8;
        public const uint SFGAO_STORAGEANCESTOR = 0x800000;
        public const uint SFGAO_STORAGECAPMASK = 0x70C50008;
        public const uint SFGAO_STREAM = 0x400000;
        public const uint SFGAO_VALIDATE = 0x1000000;

        // ListView Colummn Headers
        public const int HDI_FORMAT = 0x4;

        /// <summary>
        /// These are bits in HDITEM.fmt; when HDI_FORMAT is the mask, the header reads or writes
        /// only that field.
        /// </summary>
        public const int HDF_LEFT = 0;
        public const int HDF_STRING = 0x4000;
        /// <summary>
        /// fmt should hold at most one sort arrow, so clear both bits (0x600) before setting one.
        /// </summary>
        public const int HDF_SORTUP = 0x400;
        public const int HDF_SORTDOWN = 0x200;

        /// <summary>
        /// C# constants may refer to ones declared later, so this evaluates to 0x1000 + 31 =
        /// 0x101F. Likewise HDM_GETITEM is 0x120B and HDM_SETITEM is 0x120C.
        /// </summary>
        public const int LVM_GETHEADER = LVM_FIRST + 31;
        public const int LVM_FIRST = 0x1000;
        public const int HDM_GETITEM = HDM_FIRST + 11;
        public const int HDM_FIRST = 0x1200;

        public const int HDM_SETITEM = HDM_FIRST + 12;

        #endregion

        #region Structures

        // SHFILEINFO used with SHGetFileInfo
        public struct SHFILEINFO
        {
            /// <summary>
            /// C# structs marshal sequentially by default, so these fields must stay in the native
            /// order and with the native types.
            /// </summary>
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            /// <summary>
            /// A fixed MAX_PATH-character buffer is marshalled inline; a longer display name is cut off.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            /// <summary>
            /// NAMESIZE is a constant, not an instance field, so it adds nothing to the marshalled
            /// layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NAMESIZE)]
            public string szTypeName;
            public const int NAMESIZE = 80;
        }

        // HDITEM used with HDM_SETITEM
        public struct HDITEM
        {
            /// <summary>
            /// mask tells the header control which of the following fields to honour; the order
            /// matches the native structure.
            /// </summary>
            public int mask;
            public int cxy;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszText;
            public IntPtr hbm;
            public int cchTextMax;
            public int fmt;
            public int lParam;
            public int iImage;
            public int iOrder;
        };

        #endregion

        /// <summary>
        /// Both overloads reach the same export: one takes a path string, the other a pidl marked
        /// with SHGFI_PIDL. A zero return means failure.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO sfi, int cbFileInfo, uint uFlags);

        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(IntPtr ppidl, uint dwFileAttributes, ref SHFILEINFO sfi, int cbFileInfo, uint uFlags);

        /// <summary>
        /// pszPath needs a capacity of at least MAX_PATH characters; success returns S_OK.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetFolderPath")]
        public static extern int SHGetFolderPath(IntPtr hwndOwner,
                                                 int nFolder,
                                                 IntPtr hToken,
                                                 uint dwFlags,
                                                 StringBuilder pszPath);

        /// <summary>
        /// Delivers a raw interface pointer, not an IShellFolder, so it must be wrapped, for
        /// example with Marshal.GetObjectForIUnknown, before its methods can be called.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetDesktopFolder")]
        public static extern int SHGetDesktopFolder(ref IntPtr ppshf);

        /// <summary>
        /// The returned pidl is allocated by the shell and must be freed by the caller with
        /// Marshal.FreeCoTaskMem.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderLocation")]
        public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner,
                                                            int nFolder,
                                                            ref IntPtr ppidl);

        /// <summary>
        /// Converts the STRRET written by GetDisplayNameOf into text. The pidl is needed when the
        /// STRRET holds an offset into it, and cchBuf is the buffer capacity in characters.
        /// </summary>
        [DllImport("shlwapi.dll", EntryPoint = "StrRetToBuf")]
        public static extern int StrRetToBuf(IntPtr pstr,
                                             IntPtr pidl,
                                             StringBuilder pszBuf,
                                             int cchBuf);

        /// <summary>
        /// Sending LVM_GETHEADER to a list view through this overload returns its header control
        /// handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// This overload is meant for HDM_GETITEM and HDM_SETITEM. A sort-arrow change reads the
        /// item with mask HDI_FORMAT, edits fmt, then writes it back.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern IntPtr SendMessage(IntPtr Handle, int msg, IntPtr wParam, ref HDITEM lParam);

        /// <summary>
        /// Releases the hIcon that SHGetFileInfo returns when SHGFI_ICON is requested.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "DestroyIcon")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Free bytes = sectors per cluster × bytes per sector × free clusters; for example 8 × 512
        /// × 1000 = 4,096,000. Widen the values to ulong before multiplying, since the uint product
        /// overflows above 4 GB. Failure returns false, with Marshal.GetLastWin32Error giving the
        /// error.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool GetDiskFreeSpace(
            string lpRootPathName,
            out uint lpSectorsPerCluster,
            out uint lpBytesPerSector,
            out uint lpNumberOfFreeClusters,
            out uint lpTotalNumberOfClusters);

        /// <summary>
        /// The size is split across two parts: the full size is ((ulong)high &lt;&lt; 32) | low.
        /// For example, high 1 and low 16 give 4,294,967,312 bytes.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetCompressedFileSize(
              string lpFileName,
              out uint lpFileSizeHigh);

        /// <summary>
        /// cbFileInfo: Size of the file information structure.
        /// </summary>
        public static int cbFileInfo = Marshal.SizeOf(typeof(SHFILEINFO));

        /// <summary>
        /// The GUID needed to return the IShellFolder COM interface needed to deal with shell objects
        /// </summary>
        public static Guid IID_IShellFolder = new Guid("{000214E6-0000-0000-C000-000000000046}");

        #region COM Interfaces

        /// <summary>
        /// An interface that provides helper methods for dealing with folders
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("000214E6-0000-0000-C000-000000000046")]
        public interface IShellFolder
        {
            /// <summary>
            /// PreserveSig on every member returns the HRESULT as an int instead of throwing, so
            /// each result is compared with S_OK.
            /// </summary>
            [PreserveSig]
            int ParseDisplayName(IntPtr hwnd,
                                 IntPtr pbc,
                                 [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName,
                                 ref uint pchEaten,
                                 ref IntPtr ppidl,
                                 ref uint pdwAttributes);

            /// <summary>
            /// The enumerator arrives as a raw pointer and can be null even on a non-failing
            /// return, so check it before use.
            /// </summary>
            [PreserveSig]
            int EnumObjects(IntPtr hwnd,
                            uint grfFlags,
                            ref IntPtr enumIDList);

            /// <summary>
            /// Passing IID_IShellFolder as riid binds a child pidl, relative to this folder, to its
            /// own IShellFolder.
            /// </summary>
            [PreserveSig]
            int BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, ref IntPtr ppv);

            [PreserveSig]
            int BindToStorage(IntPtr pidl, IntPtr pbc, ref Guid riid, ref IntPtr ppv);

            [PreserveSig]
            int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);

            [PreserveSig]
            int CreateViewObject(IntPtr hwndOwner, ref Guid riid, ref IntPtr ppv);

            /// <summary>
            /// On input rgfInOut names the SFGAO bits to query; on output it keeps only the ones
            /// true for every item in apidl.
            /// </summary>
            [PreserveSig]
            int GetAttributesOf(uint cidl,
                                     [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl,
                                     ref uint rgfInOut);

            [PreserveSig]
            int GetUIObjectOf(IntPtr hwndOwner,
                                   uint cidl,
                                   [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl,
                                   ref Guid riid,
                                   IntPtr rgfReserved,
                                   ref IntPtr ppv);

            /// <summary>
            /// lpName must point to caller-allocated STRRET memory, which StrRetToBuf then turns
            /// into text.
            /// </summary>
            [PreserveSig]
            int GetDisplayNameOf(IntPtr pidl, uint uFlags, IntPtr lpName);

            [PreserveSig]
            int SetNameOf(IntPtr hwnd,
                         IntPtr pidl,
                         [MarshalAs(UnmanagedType.LPWStr)] string pszName,
                         uint uFlags,
                         ref IntPtr ppidlOut);
        };

        /// <summary>
        /// An interface that turns a pidl lpItem into an ienumidlist for iterating through sub-objects
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("000214F2-0000-0000-C000-000000000046")]
        public interface IEnumIDList
        {
            /// <summary>
            /// rgelt holds one pointer, so celt must be 1. The call returns S_OK with pceltFetched
            /// set to 1, or S_FALSE (1) when the items run out; each pidl returned is the caller's
            /// to free.
            /// </summary>
            [PreserveSig]
            int Next(int celt, ref IntPtr rgelt, ref int pceltFetched);

            [PreserveSig]
            int Skip(int celt);

            [PreserveSig]
            int Reset();

            [PreserveSig]
            int Clone(ref IEnumIDList ppenum);
        };
        #endregion
    };
}
