/*
 * Lets .NET code call the native tar32.dll archiver and plug it in wherever an Archiver is
 * expected. The static extern declarations bind each export by name through P/Invoke, and the
 * override region forwards each Archiver method to the matching export with the same arguments and
 * result. The handle returned by OpenArchive is what the harc-taking getters, FindFirst and
 * FindNext consume, and CloseArchive is what releases it. Strings and StringBuilder buffers use
 * the default DllImport marshaling, which on .NET Framework is ANSI, and bool results are
 * marshaled as 4-byte Win32 BOOL values.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CommonArchivers
{
	//=====
	// Tar32.cs
	// tar32.dllと連動するクラスファイルです.
	// このファイルによって.net frameworkで tar32.dll の
	// 機能を利用できます。
	//
	// 2003/03/08 Tar32.cs Ver.1.0.0
	//=====

	/// <summary>tar32.dllとの連動クラス</summary>
	public class Tar32 : Archiver
	{

		//-------------------- tar32.dllの関数定義の宣言 --------------------
		#region tar32提供関数

		// Tar32 初期化関数
		[DllImport("tar32.dll")]
		public static extern ushort TarGetVersion();							// TarGetVersion

		/// <summary>
		/// The getters and setters from here to TarSetCursorInterval take no archive handle, so
		/// they act on state held inside the DLL itself rather than on any one open archive.
		/// </summary>
		[DllImport("tar32.dll")]
		public static extern bool TarGetRunning();								// TarGetRunning

		[DllImport("tar32.dll")]
		public static extern bool TarGetBackGroundMode();						// TarGetBackGroundMode

		[DllImport("tar32.dll")]
		public static extern bool TarSetBackGroundMode(bool backGroundMode);	// TarSetBackGroundMode

		[DllImport("tar32.dll")]
		public static extern bool TarGetCursorMode();							// TarGetCursorMode

		[DllImport("tar32.dll")]
		public static extern bool TarSetCursorMode(bool cursorMode);			// TarSetCursorMode

		[DllImport("tar32.dll")]
		public static extern ushort	TarGetCursorInterval();						// TarGetCursorInterval

		[DllImport("tar32.dll")]
		public static extern bool TarSetCursorInterval(ushort interval);		// TarSetCursorInterval

		/// <summary>
		/// The DLL writes its text output into the StringBuilder, and size tells it how many
		/// characters it may write, so the builder's capacity should be at least size.
		/// </summary>
		[DllImport("tar32.dll")]
		public static extern Result	Tar(IntPtr hwnd, string cmdLine,							// Tar
			StringBuilder output, uint size);

		/// <summary>
		/// This IntPtr overload is the one ExecCommand uses, letting callers pass an unmanaged
		/// buffer they allocated themselves along with its size.
		/// </summary>
		[DllImport("tar32.dll")]
		public static extern Result	Tar(IntPtr hwnd, string cmdLine,							// Tar(オーバーロード)
			IntPtr output, uint size);
	
		[DllImport("tar32.dll")]
		public static extern bool TarCheckArchive(string fileName, CheckMode mode);				// TarCheckArchive

		[DllImport("tar32.dll")]
		public static extern int TarGetFileCount(string arcFile);								// TarGetFileCount

		[DllImport("tar32.dll")]
		public static extern bool TarQueryFunctionList(IsarcFuncNo funcNo);						// TarQueryFunctionList

		[DllImport("tar32.dll")]
		public static extern bool TarConfigDialog(IntPtr hwnd, StringBuilder comBuffer,			// TarConfigDialog
			ConfigMode mode);

		[DllImport("tar32.dll")]
		public static extern bool TarSetOwnerWindow(IntPtr hwnd);									// TarSetOwnerWindow

		[DllImport("tar32.dll")]
		public static extern bool TarClearOwnerWindow();										// TarClearOwnerWindow

		[DllImport("tar32.dll")]
		public static extern bool TarSetOwnerWindowEx(IntPtr hwnd,									// TarSetOwnerWindowEx
			ArchiverProc arcProc);

		[DllImport("tar32.dll")]
		public static extern bool TarKillOwnerWindowEx(IntPtr hwnd);								// TarKillOwnerWindowEx
	
		/// <summary>
		/// The returned IntPtr is the archive handle that every harc parameter below expects, and
		/// it stays valid until it is passed to TarCloseArchive.
		/// </summary>
		[DllImport("tar32.dll")]
		public static extern IntPtr TarOpenArchive(IntPtr hwnd,									// TarOpenArchive
			string fileName, OpenMode mode);

		[DllImport("tar32.dll")]
		public static extern int TarCloseArchive(IntPtr harc);									// TarCloseArchive

		[DllImport("tar32.dll")]
		public static extern Result	TarFindFirst(IntPtr harc, string wildName,						// TarFindFirst
			ref IndividualInfo subInfo);

		/// <summary>
		/// With this overload the caller supplies an unmanaged block laid out like IndividualInfo
		/// and reads the entry data from it after the call, which is what the FindFirst override
		/// relies on.
		/// </summary>
		[DllImport("tar32.dll")]
		public static extern Result	TarFindFirst(IntPtr harc, string wildName,						// TarFindFirst(オーバーロード)
			IntPtr subInfo);

		[DllImport("tar32.dll")]
		public static extern Result	TarFindNext(IntPtr harc, ref IndividualInfo subInfo);			// TarFindNext

		[DllImport("tar32.dll")]
		public static extern Result	TarFindNext(IntPtr harc, IntPtr subInfo);							// TarFindNext(オーバーロード)(Cでは実際は使用不可)

		/// <summary>
		/// Works like TarGetFileName and TarGetMethod below: the DLL fills the StringBuilder with
		/// up to size characters, so its capacity must cover size.
		/// </summary>
		[DllImport("tar32.dll")]
		public static extern int TarGetArcFileName(IntPtr harc,									// TarGetArcFileName
			StringBuilder buffer, int size);

		/// <summary>
		/// These uint size getters return 32-bit values, so larger sizes cannot be represented
		/// through these declarations.
		/// </summary>
		[DllImport("tar32.dll")]
		public static extern uint TarGetArcFileSize(IntPtr harc);								// TarGetArcFileSize

		[DllImport("tar32.dll")]
		public static extern uint TarGetArcOriginalSize(IntPtr harc);							// TarGetArcOriginalSize

		[DllImport("tar32.dll")]
		public static extern uint TarGetArcCompressedSize(IntPtr harc);							// TarGetArcCompressedSize

		[DllImport("tar32.dll")]
		public static extern uint TarGetArcReadSize(IntPtr harc);								// TarGetArcReadSize

		[DllImport("tar32.dll")]
		public static extern ushort TarGetArcRatio(IntPtr harc);								// TarGetArcRatio

		[DllImport("tar32.dll")]
		public static extern ushort TarGetArcDate(IntPtr harc);									// TarGetArcDate

		[DllImport("tar32.dll")]
		public static extern ushort TarGetArcTime(IntPtr harc);									// TarGetArcTime

		[DllImport("tar32.dll")]
		public static extern uint TarGetArcOSType(IntPtr harc);									// TarGetArcOSType

		[DllImport("tar32.dll")]
		public static extern SFXType TarIsSFXFile(IntPtr harc);									// TarIsSFXFile

		[DllImport("tar32.dll")]
		public static extern int TarGetFileName(IntPtr harc,										// TarGetFileName
			StringBuilder buffer, int size);

		[DllImport("tar32.dll")]
		public static extern int TarGetMethod(IntPtr harc,										// TarGetMethod
			StringBuilder buffer, int size);

		[DllImport("tar32.dll")]
		public static extern uint TarGetOriginalSize(IntPtr harc);								// TarGetOriginalSize

		[DllImport("tar32.dll")]
		public static extern uint TarGetCompressedSize(IntPtr harc);							// TarGetCompressedSize

		[DllImport("tar32.dll")]
		public static extern ushort TarGetRatio(IntPtr harc);									// TarGetRatio

		[DllImport("tar32.dll")]
		public static extern ushort TarGetDate(IntPtr harc);									// TarGetDate

		[DllImport("tar32.dll")]
		public static extern ushort TarGetTime(IntPtr harc);									// TarGetTime

		[DllImport("tar32.dll")]
		public static extern uint TarGetWriteTime(IntPtr harc);									// TarGetWriteTime

		[DllImport("tar32.dll")]
		public static extern uint TarGetAccessTime(IntPtr harc);									// TarGetAccessTime

		[DllImport("tar32.dll")]
		public static extern uint TarGetCreateTime(IntPtr harc);								// TarGetCreateTime

		[DllImport("tar32.dll")]
		public static extern uint TarGetCRC(IntPtr harc);										// TarGetCRC

		[DllImport("tar32.dll")]
		public static extern int TarGetAttribute(IntPtr harc);									// TarGetAttribute

		[DllImport("tar32.dll")]
		public static extern uint TarGetOSType(IntPtr harc);									// TarGetOSType

		#endregion

		//-------------------------------------------------------------------------
		#region Override関数
		public override ushort GetVersion()
		{
			// Each override in this region is a direct pass-through, so its return value and
			// failure codes come straight from tar32.dll without translation.
			return TarGetVersion();
		}

		public override bool GetRunning()
		{
			return TarGetRunning();
		}

		/// <summary>
		/// ExecCommand binds to the IntPtr overload of Tar because the Archiver signature takes an
		/// IntPtr output buffer, so the StringBuilder overload is reachable only by calling Tar
		/// directly.
		/// </summary>
		public override Result ExecCommand(IntPtr hwnd, string cmdLine,					// ExecCommand
			IntPtr output, uint size)
		{
			
			return Tar(hwnd, cmdLine, output, size);
		}

		public override bool CheckArchive( string fileName, CheckMode mode )
		{
			return TarCheckArchive(fileName, mode);
		}

		public override int GetFileCount( string arcFile )
		{
			return TarGetFileCount(arcFile);
		}

		public override IntPtr OpenArchive( IntPtr hwnd, string fileName, OpenMode mode )
		{
			return TarOpenArchive(hwnd, fileName, mode);
		}

		/// <summary>
		/// Passing the handle from OpenArchive here ends its use, and after this call the handle
		/// should not be given to any other harc function.
		/// </summary>
		public override int CloseArchive( IntPtr harc )
		{
			return TarCloseArchive(harc);
		}

		public override Result FindFirst( IntPtr harc, string wildName,	 // FindFirst
			IntPtr subInfo)
		{
			return TarFindFirst(harc, wildName, subInfo);
		}

		/// <summary>
		/// Uses the IntPtr overload of TarFindNext, so subInfo must point to unmanaged memory large
		/// enough for the entry data the DLL writes there.
		/// </summary>
		public override Result FindNext( IntPtr harc, IntPtr subInfo )		 	// FindNext
		{
			return TarFindNext(harc, subInfo);
		}

		public override int GetFileName( IntPtr harc, // GetFileName
			StringBuilder buffer, int size)
		{
			return TarGetFileName(harc, buffer, size);
		}

		public override uint GetOriginalSize( IntPtr harc )
		{
			return TarGetOriginalSize(harc);
		}

		/// <summary>
		/// The three time overrides pass through the uint write, create and access times of the
		/// current entry exactly as the DLL returns them, with no conversion to DateTime.
		/// </summary>
		public override uint GetWriteTime( IntPtr harc )						// GetWriteTime
		{
			return TarGetWriteTime(harc);
		}

		public override uint GetCreateTime( IntPtr harc )						// GetCreateTime
		{
			return TarGetCreateTime(harc);
		}

		public override uint GetAccessTime( IntPtr harc )
		{
			return TarGetAccessTime(harc);
		}
		#endregion

	}

}
