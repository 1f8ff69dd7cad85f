using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CommonArchivers
{
	//=====
	// Unlha32.cs
	// unlha32.dllと連動するクラスファイルです.
	// このファイルによって.net frameworkで unlha32.dll の
	// 機能を利用できます。
	//
	// 2003/03/08 Unlha32.cs Ver.1.0.0
	//=====
	public class Unlha32: Archiver
	{
		//-------------------- unlha32.dllの関数定義の宣言 --------------------

		//--------------------------------
		#region unlha提供
										//    戻り値
		[DllImport("unlha32.dll")]
		public static extern ushort UnlhaGetVersion();								// ushort				UnlhaGetVersion();

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetRunning();								// bool					UnlhaGetRunning();

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetBackGroundMode();						// bool					UnlhaGetBackGroundMode();

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaSetBackGroundMode(bool backGroundMode);		// bool					UnlhaSetBackGroundMode( bool backGroundMode);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetCursorMode();							// bool					UnlhaGetCursorMode();

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaSetCursorMode(bool cursorMode);				// bool					UnlhaSetCursorMode(bool cursorMode);

		[DllImport("unlha32.dll")]
		public static extern ushort UnlhaGetCursorInterval();						// ushort				UnlhaGetCursorInterval();

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaSetCursorInterval(ushort interval);			// bool					UnlhaSetCursorInterval( ushort interval);

		/// <summary>
		/// Same ANSI marshaling and buffer-size rule as the Tar overload: size must not exceed the
		/// StringBuilder's capacity.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern Result Unlha(IntPtr hwnd,										// int					Unlha( HWND hwnd, LPCSTR cmdLine, LPSTR output, DWORD size);
			string cmdLine,
			StringBuilder output,
			uint size);

		/// <summary>
		/// Pointer overload, so the output can be IntPtr.Zero or a caller-owned unmanaged block
		/// whose length is given in size.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern Result Unlha(IntPtr hwnd,										// int					Unlha( HWND hwnd, LPCSTR cmdLine, LPSTR output, DWORD size);
			string cmdLine,
			IntPtr output,
			uint size);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaCheckArchive(string fileName,						// bool					UnlhaCheckArchive( LPCSTR fileName, int mode);
			CheckMode mode);

		[DllImport("unlha32.dll")]
		public static extern int UnlhaGetFileCount(string arcFile);						// int					UnlhaGetFileCount( LPCSTR arcFile);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaQueryFunctionList(IsarcFuncNo funcNo);				// bool					UnlhaQueryFunctionList(int funcNo);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaConfigDialog(IntPtr hwnd,							// bool					UnlhaConfigDialog( HWND hwnd, LPSTR comBuffer, int mode);
			StringBuilder comBuffer,
			ConfigMode mode);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaSetOwnerWindow(IntPtr hwnd);							// bool					UnlhaSetOwnerWindow( HWND hwnd);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaClearOwnerWindow();									// bool					UnlhaClearOwnerWindow();

		/// <summary>
		/// The delegate must stay referenced from managed code until the matching kill call,
		/// because native code keeps calling it after this call returns.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern bool UnlhaSetOwnerWindowEx(IntPtr hwnd,							// bool					UnlhaSetOwnerWindowEx( HWND hwnd, ArchiverProc arcProc);
			ArchiverProc arcProc);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaKillOwnerWindowEx(IntPtr hwnd);						// bool					UnlhaKillOwnerWindowEx( HWND hwnd);

		/// <summary>
		/// The 64 variant also receives structSize, so the library knows how large a structure the
		/// callback side expects.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern bool UnlhaSetOwnerWindowEx64(IntPtr hwnd,						// bool					UnlhaSetOwnerWindowEx64( HWND hwnd, ArchiverProc arcProc, DWORD structSize);
			ArchiverProc arcProc,
			uint structSize);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaKillOwnerWindowEx64(IntPtr hwnd);						// bool					UnlhaKillOwnerWindowEx64( HWND hwnd);

		[DllImport("unlha32.dll")]
		public static extern IntPtr UnlhaOpenArchive(IntPtr hwnd,								// HARC					UnlhaOpenArchive( HWND hwnd, LPCSTR fileName, int mode);
			string fileName,
			OpenMode mode);

		/// <summary>
		/// Same as UnlhaOpenArchive, with an extra option string, which is also marshaled as ANSI.
		/// The handle it returns is closed with UnlhaCloseArchive in the same way.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern IntPtr UnlhaOpenArchive2(IntPtr hwnd,							// HARC					UnlhaOpenArchive2( HWND hwnd, LPCSTR fileName, int mode, LPCSTR option);
			string fileName,
			OpenMode mode,
			string option);

		[DllImport("unlha32.dll")]
		public static extern int UnlhaCloseArchive(IntPtr harc);								// int					UnlhaCloseArchive( HARC harc);

		/// <summary>
		/// The ref overload needs an IndividualInfo whose layout matches the native structure. The
		/// pointer overload that follows needs zero or a block at least that large.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern Result UnlhaFindFirst(IntPtr harc,								// int					UnlhaFindFirst( HARC harc, LPCSTR wildName, INDIVIDUALINFO* subInfo);
			string wildName,
			ref IndividualInfo subInfo);

		[DllImport("unlha32.dll")]
		public static extern Result UnlhaFindFirst(IntPtr harc,								// int					UnlhaFindFirst( HARC harc, LPCSTR wildName, INDIVIDUALINFO* subInfo);
			string wildName,
			IntPtr subInfo);

		[DllImport("unlha32.dll")]
		public static extern Result UnlhaFindNext(IntPtr harc,								// int					UnlhaFindNext( HARC harc, INDIVIDUALINFO *subInfo);
			ref IndividualInfo subInfo);

		[DllImport("unlha32.dll")]
		public static extern Result UnlhaFindNext(IntPtr harc,								// int					UnlhaFindNext( HARC harc, INDIVIDUALINFO *subInfo);(オーバーロード)
			IntPtr subInfo);

		[DllImport("unlha32.dll")]
		public static extern int UnlhaGetArcFileName(IntPtr harc,							// int					UnlhaGetArcFileName( HARC harc, LPCSTR buffer, int size);
			StringBuilder buffer,
			int size);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetArcFileSize(IntPtr harc);							// DWORD				UnlhaGetArcFileSize( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetArcOriginalSize(IntPtr harc);						// DWORD				UnlhaGetArcOriginalSize( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetArcCompressedSize(IntPtr harc);					// DWORD				UnlhaGetArcCompressedSize( HARC harc);

		/// <summary>
		/// The Ex size getters report 64-bit sizes through an out ulong, so archives beyond the 4
		/// GB range of the uint getters can be measured. Their bool result reports success, and the
		/// out value should be read only when it is true.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcFileSizeEx(IntPtr harc, out ulong size);		// bool					UnlhaGetArcFileSizeEx( HARC harc, PULARGE_INTEGER size);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcOriginalSizeEx(IntPtr harc, out ulong size);	// bool					UnlhaGetArcOriginalSizeEx( HARC harc, PULARGE_INTEGER size);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcCompressedSizeEx(IntPtr harc, out ulong size);	// bool					UnlhaGetArcCompressedSizeEx( HARC harc, PULARGE_INTEGER size);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetArcReadSize(IntPtr harc);							// DWORD				UnlhaGetArcReadSize( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcReadSizeEx(IntPtr harc, out ulong size);		// bool					UnlhaGetArcReadSizeEx( HARC harc, PULARGE_INTEGER size);

		[DllImport("unlha32.dll")]
		public static extern ushort UnlhaGetArcRatio(IntPtr harc);							// WORD					UnlhaGetArcRatio( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern ushort UnlhaGetArcDate(IntPtr harc);							// WORD					UnlhaGetArcDate( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern ushort UnlhaGetArcTime(IntPtr harc);							// WORD					UnlhaGetArcTime( HARC harc);

		/// <summary>
		/// FILETIME and long overloads of the same entry point. Both are 8 bytes, so either view
		/// receives the same native value, and the caller can pick whichever form is more
		/// convenient.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcWriteTimeEx(IntPtr harc,						// bool					UnlhaGetArcWriteTimeEx( HARC harc, LONGLONG *lastWriteTime);
			out FILETIME lastWriteTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcWriteTimeEx(IntPtr harc,						// bool					UnlhaGetArcWriteTimeEx( HARC harc, LONGLONG *lastWriteTime);
			out long lastWriteTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcCreateTimeEx(IntPtr harc,						// bool					UnlhaGetArcCreateTimeEx( HARC harc, LONGLONG *creationTime);
			out FILETIME creationTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcCreateTimeEx(IntPtr harc,						// bool					UnlhaGetArcCreateTimeEx( HARC harc, LONGLONG *creationTime);
			out long creationTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcAccessTimeEx(IntPtr harc,						// bool					UnlhaGetArcAccessTimeEx( HARC harc, LONGLONG *lastAccessTime);
			out FILETIME lastAccessTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetArcAccessTimeEx(IntPtr harc,						// bool					UnlhaGetArcAccessTimeEx( HARC harc, LONGLONG *lastAccessTime);
			out long lastAccessTime);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetArcOSType(IntPtr harc);							// DWORD				UnlhaGetArcOSType( HARC harc);

		/// <summary>
		/// The int return is read directly as the SFXType enum, so the enum's values must match
		/// what the library returns.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern SFXType UnlhaIsSFXFile(IntPtr harc);							// int					UnlhaIsSFXFile( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern int UnlhaGetFileName(IntPtr harc,								// int					UnlhaGetFileName( HARC harc, LPSTR buffer, int size);
			StringBuilder buffer,
			int size);

		[DllImport("unlha32.dll")]
		public static extern int UnlhaGetMethod(IntPtr harc,									// int					UnlhaGetMethod( HARC harc, LPSTR buffer, int size);
			StringBuilder buffer,
			int size);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetOriginalSize(IntPtr harc);							// DWORD				UnlhaGetOriginalSize( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetCompressedSize(IntPtr harc);						// DWORD				UnlhaGetCompressedSize( HARC harc);

		/// <summary>
		/// 64-bit counterparts of the uint per-entry sizes, for entries that overflow 32 bits.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetOriginalSizeEx(IntPtr harc, out ulong size);		// bool					UnlhaGetOriginalSizeEx( HARC harc, PULARGE_INTEGER size);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetCompressedSizeEx(IntPtr harc, out ulong size);	// bool					UnlhaGetCompressedSizeEx( HARC harc, PULARGE_INTEGER size);

		[DllImport("unlha32.dll")]
		public static extern ushort UnlhaGetRatio(IntPtr harc);								// WORD					UnlhaGetRatio( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern ushort UnlhaGetDate(IntPtr harc);								// WORD					UnlhaGetDate( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern ushort UnlhaGetTime(IntPtr harc);								// WORD					UnlhaGetTime( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetWriteTime(IntPtr harc);							// DWORD				UnlhaGetWriteTime( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetAccessTime(IntPtr harc);							// DWORD				UnlhaGetAccessTime( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetCreateTime(IntPtr harc);							// DWORD				UnlhaGetCreateTime( HARC harc);

		/// <summary>
		/// Each time getter has a FILETIME overload and a long overload that share one 8-byte
		/// native out parameter.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetWriteTimeEx(IntPtr harc,							// bool					UnlhaGetWriteTimeEx( HARC harc, LONGLONG *lastWriteTime);
			out FILETIME lastWriteTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetWriteTimeEx(IntPtr harc,							// bool					UnlhaGetWriteTimeEx( HARC harc, LONGLONG *lastWriteTime);
			out long lastWriteTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetCreateTimeEx(IntPtr harc,							// bool					UnlhaGetCreateTimeEx( HARC harc, LONGLONG *creationTime);
			out FILETIME creationTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetCreateTimeEx(IntPtr harc,							// bool					UnlhaGetCreateTimeEx( HARC harc, LONGLONG *creationTime);
			out long creationTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetAccessTimeEx(IntPtr harc,							// bool					UnlhaGetAccessTimeEx( HARC harc, LONGLONG *lastAccessTime);
			out FILETIME lastAccessTime);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaGetAccessTimeEx(IntPtr harc,							// bool					UnlhaGetAccessTimeEx( HARC harc, LONGLONG *lastAccessTime);
			out long lastAccessTime);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetCRC(IntPtr harc);									// DWORD				UnlhaGetCRC( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern int UnlhaGetAttribute(IntPtr harc);								// int					UnlhaGetAttribute( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern uint UnlhaGetOSType(IntPtr harc);								// UINT					UnlhaGetOSType( HARC harc);

		[DllImport("unlha32.dll")]
		public static extern ushort UnlhaGetSubVersion();									// WORD					UnlhaGetSubVersion();

		[DllImport("unlha32.dll")]
		public static extern int UnlhaExtractMem(IntPtr hwndParent, string cmdLine,				// int					UnlhaExtractMem( HWND hwndParent, LPCSTR cmdLine, LPBYTE buffer, DWORD size, time_t* time, WORD* attr, DWORD* writeSize);
			[Out] byte[] buffer, uint size,
			out long time,
			out ushort attr,
			out uint writeSize);

		[DllImport("unlha32.dll")]
		public static extern int UnlhaCompressMem(IntPtr hwndParent, string cmdLine,				// int					UnlhaCompressMem( HWND hwndParent, LPCSTR cmdLine, LPBYTE buffer, DWORD size, time_t* time, WORD* attr, DWORD* writeSize);
			[In, Out] byte[] buffer, uint size,
			ref long time,
			ref ushort attr,
			out uint writeSize);

		/// <summary>
		/// The callback delegate must stay referenced until UnlhaClearEnumMembersProc is called, or
		/// the garbage collector may collect it while native code still holds it.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern bool UnlhaSetEnumMembersProc(WndEnumMembersProc enumProc);		// bool					UnlhaSetEnumMembersProc( WndEnumMembersProc enumProc);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaClearEnumMembersProc();								// bool					UnlhaClearEnumMembersProc();

		/// <summary>
		/// Note that structSize here is a 16-bit WORD, while UnlhaSetOwnerWindowEx64 takes a 32-bit
		/// DWORD.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern bool UnlhaSetEnumMembersProc64(WndEnumMembersProc enumProc,		// bool					UnlhaSetEnumMembersProc64( WndEnumMembersProc enumProc, WORD structSize);
			ushort structSize);

		[DllImport("unlha32.dll")]
		public static extern bool UnlhaClearEnumMembersProc64();							// bool					UnlhaClearEnumMembersProc64();

		/// <summary>
		/// These two calls take no arguments and return nothing, so no result can be checked.
		/// </summary>
		[DllImport("unlha32.dll")]
		public static extern void SetLangueJapanese();										// void					SetLangueJapanese();

		[DllImport("unlha32.dll")]
		public static extern void SetLangueEnglish();										// void					SetLangueEnglish();
		#endregion
		//-------------------------------------------------------------------------

		//-------------------------------------------------------------------------
		#region Override関数
		public override ushort GetVersion()
		{
			return UnlhaGetVersion();
		}

		public override bool GetRunning()
		{
			return UnlhaGetRunning();
		}

		/// <summary>
		/// Delegates to the pointer overload of Unlha, so output may be zero or an unmanaged block
		/// whose length is given in size.
		/// </summary>
		public override Result ExecCommand(IntPtr hwnd, string cmdLine,				// ExecCommand
			IntPtr output, uint size)
		{
			return Unlha(hwnd, cmdLine, output, size);
		}

		public override bool CheckArchive( string fileName, CheckMode mode )
		{
			return UnlhaCheckArchive(fileName, mode);
		}

		public override int GetFileCount( string arcFile )
		{
			return UnlhaGetFileCount(arcFile);
		}

		public override IntPtr OpenArchive( IntPtr hwnd, string fileName, OpenMode mode )
		{
			return UnlhaOpenArchive(hwnd, fileName, mode);
		}

		public override int CloseArchive( IntPtr harc )
		{
			return UnlhaCloseArchive(harc);
		}

		/// <summary>
		/// Uses the pointer overloads of FindFirst and FindNext. The caller owns the subInfo
		/// memory, which must be zero or large enough for IndividualInfo.
		/// </summary>
		public override Result FindFirst( IntPtr harc, string wildName, // FindFirst
			IntPtr subInfo)
		{
			return UnlhaFindFirst(harc, wildName, subInfo);
		}

		public override Result FindNext( IntPtr harc, IntPtr subInfo )	// FindNext
		{
			return UnlhaFindNext(harc, subInfo);
		}

		public override int GetFileName( IntPtr harc,					// GetFileName
			StringBuilder buffer, int size)
		{
			// The size passed here must not exceed buffer.Capacity.
			return UnlhaGetFileName(harc, buffer, size);
		}

		public override uint GetOriginalSize( IntPtr harc )
		{
			// Returns the 32-bit size, so an entry over 4 GB cannot be represented here. The Ex
			// getters return the full 64-bit value.
			return UnlhaGetOriginalSize(harc);
		}

		public override uint GetWriteTime( IntPtr harc )				// GetWriteTime
		{
			return UnlhaGetWriteTime(harc);
		}

		public override uint GetCreateTime( IntPtr harc )				// GetCreateTime
		{
			return UnlhaGetCreateTime(harc);
		}

		public override uint GetAccessTime( IntPtr harc )
		{
			return UnlhaGetAccessTime(harc);
		}

		#endregion
	}

}
