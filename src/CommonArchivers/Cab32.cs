/*
 * Exposes the functions of the native cab32.dll archiver library to managed code and adapts them
 * to the Archiver base class. Each export is declared as a static extern P/Invoke method. Every
 * override forwards its arguments unchanged to the export with the matching name, with no checks,
 * conversions or state of its own. Archive work is handle-based: OpenArchive returns an IntPtr
 * handle, and FindFirst, FindNext, GetFileName, the size and time getters and CloseArchive all
 * take that handle. FindNext takes no pattern of its own, so it relies on whatever FindFirst was
 * given for the same handle.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonArchivers;

/// <summary>
/// Holds no fields, so one instance can stand in for any other. Several exports, such as
/// CabGetArcFileSize, CabGetMethod and CabGetCRC, have no override and can only be called as static
/// members.
/// </summary>
public class Cab32 : Archiver
{
    #region API

    /// <summary>
    /// No CharSet is given on any declaration here, so string arguments marshal as ANSI. The entry
    /// point name is taken from the method name.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern ushort CabGetVersion();

    [DllImport("cab32.dll")]
    public static extern bool CabGetRunning();

    [DllImport("cab32.dll")]
    public static extern bool CabGetBackGroundMode();

    /// <summary>
    /// A bool parameter or return value marshals by default as a 4-byte Win32 BOOL, which is the
    /// size these signatures assume.
    /// </summary>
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
    /// library, while an IntPtr lets the caller supply its own buffer or a null pointer.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern Result Cab(IntPtr hwnd, string cmdLine, System.Text.StringBuilder output, uint size);

    [DllImport("cab32.dll")]
    public static extern Result Cab(IntPtr hwnd, string cmdLine, IntPtr output, uint size);

    [DllImport("cab32.dll")]
    public static extern bool CabCheckArchive(string fileName, CheckMode mode);

    [DllImport("cab32.dll")]
    public static extern int CabGetFileCount(string arcFile);

    [DllImport("cab32.dll")]
    public static extern bool CabQueryFunctionList(IsarcFuncNo funcNo);

    /// <summary>
    /// No size argument is passed here, so the native side sees only the buffer the marshaler
    /// allocates from the StringBuilder's Capacity.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern bool CabConfigDialog(IntPtr hwnd, System.Text.StringBuilder comBuffer, ConfigMode mode);

    [DllImport("cab32.dll")]
    public static extern bool CabSetOwnerWindow(IntPtr hwnd);

    [DllImport("cab32.dll")]
    public static extern bool CabClearOwnerWindow();

    /// <summary>
    /// The ArchiverProc delegate is marshaled as a function pointer. That pointer stays valid only
    /// while the delegate object is kept alive on the managed side.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern bool CabSetOwnerWindowEx(IntPtr hwnd, ArchiverProc arcProc);

    [DllImport("cab32.dll")]
    public static extern bool CabKillOwnerWindowEx(IntPtr hwnd);

    /// <summary>
    /// The handle is returned as-is, and neither this declaration nor OpenArchive tests it for
    /// IntPtr.Zero.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern IntPtr CabOpenArchive(IntPtr hwnd, string fileName, OpenMode mode);

    [DllImport("cab32.dll")]
    public static extern int CabCloseArchive(IntPtr harc);

    /// <summary>
    /// The ref overload fills a managed IndividualInfo; the IntPtr overload expects caller-allocated
    /// memory laid out the same way.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern Result CabFindFirst(IntPtr harc, string wildName, ref IndividualInfo subInfo);

    [DllImport("cab32.dll")]
    public static extern Result CabFindFirst(IntPtr harc, string wildName, IntPtr subInfo);

    /// <summary>
    /// The ref overload copies the IndividualInfo struct into native memory and copies it back
    /// after the call.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern Result CabFindNext(IntPtr harc, ref IndividualInfo subInfo);

    [DllImport("cab32.dll")]
    public static extern Result CabFindNext(IntPtr harc, IntPtr subInfo);

    /// <summary>
    /// Buffer sizes in these getters are int, while Cab takes a uint size.
    /// </summary>
    [DllImport("cab32.dll")]
    public static extern int CabGetArcFileName(IntPtr harc, System.Text.StringBuilder buffer, int size);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcFileSize(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcOriginalSize(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcCompressedSize(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcReadSize(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetArcRatio(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetArcDate(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetArcTime(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetArcOSType(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern SFXType CabIsSFXFile(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern int CabGetFileName(IntPtr harc, System.Text.StringBuilder buffer, int size);

    [DllImport("cab32.dll")]
    public static extern int CabGetMethod(IntPtr harc, System.Text.StringBuilder buffer, int size);

    [DllImport("cab32.dll")]
    public static extern uint CabGetOriginalSize(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetCompressedSize(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetRatio(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetDate(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern ushort CabGetTime(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetWriteTime(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetAccessTime(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetCreateTime(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetCRC(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern int CabGetAttribute(IntPtr harc);

    [DllImport("cab32.dll")]
    public static extern uint CabGetOSType(IntPtr harc);
    #endregion

    /// <summary>
    /// Returns the library's raw ushort version without interpreting it.
    /// </summary>
    public override ushort GetVersion()
    {
        return CabGetVersion();
    }

    public override bool GetRunning()
    {
        return CabGetRunning();
    }

    /// <summary>
    /// Uses the IntPtr overload of Cab, so the caller owns the output buffer and size must not exceed
    /// the memory it points to.
    /// </summary>
    public override Result ExecCommand(IntPtr hwnd, string cmdLine, IntPtr output, uint size)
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
    /// Whatever handle the library returns is passed straight back, so callers must check it before
    /// using it in FindFirst or the getters.
    /// </summary>
    public override IntPtr OpenArchive(IntPtr hwnd, string fileName, OpenMode mode)
    {
        return CabOpenArchive(hwnd, fileName, mode);
    }

    public override int CloseArchive(IntPtr harc)
    {
        return CabCloseArchive(harc);
    }

    /// <summary>
    /// Uses the IntPtr overload rather than the ref IndividualInfo one, so subInfo must point to
    /// memory laid out as IndividualInfo.
    /// </summary>
    public override Result FindFirst(IntPtr harc, string wildName, IntPtr subInfo)
    {
        return CabFindFirst(harc, wildName, subInfo);
    }

    public override Result FindNext(IntPtr harc, IntPtr subInfo)
    {
        return CabFindNext(harc, subInfo);
    }

    /// <summary>
    /// The size argument is forwarded unchanged, so it should not exceed the builder's capacity.
    /// </summary>
    public override int GetFileName(IntPtr harc, System.Text.StringBuilder buffer, int size)
    {
        return CabGetFileName(harc, buffer, size);
    }

    public override uint GetOriginalSize(IntPtr harc)
    {
        return CabGetOriginalSize(harc);
    }

    /// <summary>
    /// The write, create and access times come back as uint. The date and time getters, which have
    /// no override, return ushort instead.
    /// </summary>
    public override uint GetWriteTime(IntPtr harc)
    {
        return CabGetWriteTime(harc);
    }

    public override uint GetCreateTime(IntPtr harc)
    {
        return CabGetCreateTime(harc);
    }

    public override uint GetAccessTime(IntPtr harc)
    {
        return CabGetAccessTime(harc);
    }
}
