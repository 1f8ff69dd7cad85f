using System.Runtime.InteropServices;

namespace CommonArchivers;

/// <summary>
/// Adapter that maps the shared Archiver members onto the exports of cab32.dll; each override
/// forwards its arguments unchanged, so return values and error results come straight from the
/// native library.
/// </summary>
public class Cab32 : Archiver
{
    #region API

    [DllImport(dllName: "cab32.dll")]
    public static extern ushort CabGetVersion();

    [DllImport("cab32.dll")]
    public static extern bool CabGetRunning();

    [DllImport("cab32.dll")]
    public static extern bool CabGetBackGroundMode();

    [DllImport("cab32.dll")]
    public static extern bool CabSetBackGroundMode(bool backGroundMode);

    [DllImport("cab32.dll")]
    public static extern bool CabGetCursorMode();

    [DllImport("cab32.dll")]
    public static extern bool CabSetCursorMode(bool cursorMode);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetCursorInterval();

    [DllImport("cab32.dll")]
    public static extern bool CabSetCursorInterval(ushort interval);

    /// <summary>
    /// Overloads differ only in how output is passed: a StringBuilder receives text from the
    /// library, while an nint lets the caller supply its own buffer or a null pointer.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern Result Cab(nint hwnd, string cmdLine, System.Text.StringBuilder output, uint size);

    [DllImport("cab32.dll")]
    public static extern Result Cab(nint hwnd, string cmdLine, nint output, uint size);

    [DllImport("cab32.dll")]
    public static extern bool CabCheckArchive(string fileName, CheckMode mode);

    [DllImport("cab32.dll")]
    public static extern int CabGetFileCount(string arcFile);

    [DllImport("cab32.dll")]
    public static extern bool CabQueryFunctionList(IsarcFuncNo funcNo);

    [DllImport("cab32.dll")]
    public static extern bool CabConfigDialog(nint hwnd, System.Text.StringBuilder comBuffer, ConfigMode mode);

    [DllImport("cab32.dll")]
    public static extern bool CabSetOwnerWindow(nint hwnd);

    [DllImport("cab32.dll")]
    public static extern bool CabClearOwnerWindow();

    [DllImport("cab32.dll")]
    public static extern bool CabSetOwnerWindowEx(nint hwnd, ArchiverProc arcProc);

    [DllImport("cab32.dll")]
    public static extern bool CabKillOwnerWindowEx(nint hwnd);

    [DllImport("cab32.dll")]
    public static extern nint CabOpenArchive(nint hwnd, string fileName, OpenMode mode);

    [DllImport("cab32.dll")]
    public static extern int CabCloseArchive(nint harc);

    /// <summary>
    /// The ref overload fills a managed IndividualInfo; the nint overload expects caller-allocated
    /// memory laid out the same way.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern Result CabFindFirst(nint harc, string wildName, ref IndividualInfo subInfo);

    [DllImport("cab32.dll")]
    public static extern Result CabFindFirst(nint harc, string wildName, nint subInfo);

    [DllImport("cab32.dll")]
    public static extern Result CabFindNext(nint harc, ref IndividualInfo subInfo);

    [DllImport("cab32.dll")]
    public static extern Result CabFindNext(nint harc, nint subInfo);

    [DllImport("cab32.dll")]
    public static extern int CabGetArcFileName(nint harc, System.Text.StringBuilder buffer, int size);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcFileSize(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcOriginalSize(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcCompressedSize(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcReadSize(nint harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetArcRatio(nint harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetArcDate(nint harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetArcTime(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcOSType(nint harc);

    [DllImport("cab32.dll")]
    public static extern SFXType CabIsSFXFile(nint harc);

    [DllImport("cab32.dll")]
    public static extern int CabGetFileName(nint harc, System.Text.StringBuilder buffer, int size);

    [DllImport("cab32.dll")]
    public static extern int CabGetMethod(nint harc, System.Text.StringBuilder buffer, int size);

    [DllImport("cab32.dll")]
    public static extern uint CabGetOriginalSize(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetCompressedSize(nint harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetRatio(nint harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetDate(nint harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetTime(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetWriteTime(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetAccessTime(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetCreateTime(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetCRC(nint harc);

    [DllImport("cab32.dll")]
    public static extern int CabGetAttribute(nint harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetOSType(nint harc);
    #endregion

    public override ushort GetVersion()
    {
        return CabGetVersion();
    }

    public override bool GetRunning()
    {
        return CabGetRunning();
    }

    /// <summary>
    /// Uses the nint overload of Cab, so the caller owns the output buffer and size must not exceed
    /// the memory it points to.
    /// </summary>
    public override Result ExecCommand(nint hwnd, string cmdLine, nint output, uint size)
    {
        return Cab(hwnd, cmdLine, output, size);
    }

    public override bool CheckArchive(string fileName, CheckMode mode)
    {
        return CabCheckArchive(fileName, mode);
    }

    public override int GetFileCount(string arcFile)
    {
        return CabGetFileCount(arcFile);
    }

    /// <summary>
    /// The returned handle is the harc passed to the find and Get* members, and must be released
    /// with CloseArchive once enumeration ends.
    /// </summary>
    public override nint OpenArchive(nint hwnd, string fileName, OpenMode mode)
    {
        return CabOpenArchive(hwnd, fileName, mode);
    }

    public override int CloseArchive(nint harc)
    {
        return CabCloseArchive(harc);
    }

    /// <summary>
    /// Forwards the pointer form of CabFindFirst, so subInfo must point to memory large enough for
    /// one IndividualInfo record, or the native code writes past it.
    /// </summary>
    public override Result FindFirst(nint harc, string wildName, nint subInfo)
    {
        return CabFindFirst(harc, wildName, subInfo);
    }

    /// <summary>
    /// Only meaningful after FindFirst on the same harc; each call advances the library's search
    /// position for that handle.
    /// </summary>
    public override Result FindNext(nint harc, nint subInfo)
    {
        return CabFindNext(harc, subInfo);
    }

    /// <summary>
    /// Reports on the entry last found by FindFirst or FindNext on harc; size should match the
    /// StringBuilder's capacity so the name fits.
    /// </summary>
    public override int GetFileName(nint harc, System.Text.StringBuilder buffer, int size)
    {
        return CabGetFileName(harc, buffer, size);
    }

    /// <summary>
    /// Size comes back as uint, so entries of 4 GiB or more cannot be represented here.
    /// </summary>
    public override uint GetOriginalSize(nint harc)
    {
        return CabGetOriginalSize(harc);
    }

    /// <summary>
    /// Write, create and access times are returned as raw uint values with no conversion, so
    /// callers must decode them themselves.
    /// </summary>
    public override uint GetWriteTime(nint harc)
    {
        return CabGetWriteTime(harc);
    }

    public override uint GetCreateTime(nint harc)
    {
        return CabGetCreateTime(harc);
    }

    public override uint GetAccessTime(nint harc)
    {
        return CabGetAccessTime(harc);
    }
}
