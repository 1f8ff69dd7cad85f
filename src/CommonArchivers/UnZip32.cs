/*
 * Exposes the unzip32.dll archiver library to managed code as a subclass of Archiver. Each extern
 * declaration binds one exported function by name and marshals strings as ANSI. The overrides at
 * the end forward the base-class operations to those functions, passing arguments and results
 * through unchanged. The handle returned by OpenArchive is what FindFirst, FindNext, the per-entry
 * getters and CloseArchive take. No managed field holds state, so whatever an open archive or
 * search remembers lives inside the DLL behind that handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CommonArchivers
{
	/// <summary>
	/// Has no instance fields, so instances differ only in type, and the static externs can also be
	/// called without one. Each extern binds by its method name, so renaming one changes the export
	/// looked up unless an EntryPoint is added to its attribute.
	/// </summary>
	public class Unzip32:Archiver
	{
		#region Unzip32.dll プロトタイプ宣言

		///<summary>
		///アーカイバのバージョン番号を取得する
		///</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern ushort UnZipGetVersion();

		///<summary>
		///アーカイバのステータス取得
		///</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern bool UnZipGetRunning();

		/////<summary>
		/////アーカイバが実行中にファイル操作を行うかのフラグを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern bool UnZipGetBackGroundMode();

		/////<summary>
		/////アーカイバが実行中にファイル操作を行うかのフラグを設定
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern bool UnZipSetBackGroundMode(bool backGroundMode);

		/////<summary>
		/////アーカイバ中にWaitカーソルの表示を行うかを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern bool UnZipGetCursorMode();

		/////<summary>
		/////アーカイバ中にWaitカーソルの表示を行うかを設定
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern bool UnZipSetCursorMode(bool cursorMode);

		/////<summary>
		/////カーソル間隔を取得する
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern ushort UnZipGetCursorInterval();

		/////<summary>
		/////カーソル間隔を設定する
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern bool UnZipSetCursorInterval(ushort interval);

		/////<summary>
		/////指定した圧縮ファイルを解凍する(StringBuilder版)
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern Archiver.Result UnZip(IntPtr hwnd, string cmdLine, StringBuilder output,	uint size);

		/////<summary>
		/////指定した圧縮ファイルを解凍する(IntPtr版)
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern Archiver.Result UnZip(IntPtr hwnd, string cmdLine, IntPtr output, uint size);

		/////<summary>
		/////コマンドラインのヘルプ、ＤＬＬ版
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern int UnZipCommandLine(IntPtr hWnd, IntPtr hInstance, string cmdLine, uint cmdShow);

		/////<summary>
		/////圧縮ファイルの内容をチェックする
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern bool UnZipCheckArchive(string fileName, Archiver.CheckMode mode);

		/////<summary>
		/////アーカイブないのファイル数を返す
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern int UnZipGetFileCount(string arcFile);


		///<summary>
		///ＤＬＬが対応している機能を確認する
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern bool UnZipQueryFunctionList(Archiver.IsarcFuncNo funcNo);

		///<summary>
		///ユーティリティ固有の設定を行う
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern bool UnZipConfigDialog(IntPtr hwnd, StringBuilder comBuffer, Archiver.ConfigMode mode);

		///<summary>
		///解凍進行状況を表示するウィンドウのハンドル設定する
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern bool UnZipSetOwnerWindow(IntPtr hwnd);

		///<summary>
		///UnZipSetOwnerWindowで設定したウィンドウハンドルをクリアする
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern bool UnZipClearOwnerWindow();

		///<summary>
		///解凍進行状況を表示するウィンドウのハンドルとコールバック関数のポインタを設定する
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern bool UnZipSetOwnerWindowEx(IntPtr hwnd, Archiver.ArchiverProc arcProc);

		///<summary>
		///UnZipSetOwnerWindowExで設定したウィンドウハンドルをクリアする
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern bool UnZipKillOwnerWindowEx(IntPtr hwnd);

		///<summary>
		///指定アーカイブを開く
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern IntPtr UnZipOpenArchive(IntPtr hwnd, string fileName, Archiver.OpenMode mode);

		/////<summary>
		/////指定ハンドルのアーカイブを閉じる
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern int UnZipCloseArchive(IntPtr harc);

		///<summary>
		///アーカイブ内の最初のファイルを検索
		///構造体参照版
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern Archiver.Result UnZipFindFirst(IntPtr harc, string wildName, ref Archiver.IndividualInfo subInfo);

		/////<summary>
		/////アーカイブ内の最初のファイルを検索、ポインタ版
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern Archiver.Result UnZipFindFirst(IntPtr harc, string wildName, IntPtr subInfo );

		///<summary>
		///アーカイブ内の次のファイルを検索
		///構造体参照版
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern Archiver.Result UnZipFindNext(IntPtr harc, ref Archiver.IndividualInfo subInfo);

		/////<summary>
		/////アーカイブ内の次のファイルを検索、ポインタ版
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern Archiver.Result UnZipFindNext(IntPtr harc, IntPtr subInfo);

		/////<summary>
		/////圧縮ファイル内のファイルを解凍する
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern Archiver.Result UnZipExtract(IntPtr harc, string fileName, string dirName, Archiver.OpenMode mode);

		/////<summary>
		/////圧縮ファイル内にファイルを追加する
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern Archiver.Result UnZipAdd(IntPtr harc, string fileName, Archiver.OpenMode mode);

		/////<summary>
		/////圧縮ファイルにファイルを追加し、追加元のファイルを削除する
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern Archiver.Result UnZipMove(IntPtr harc, string fileName, Archiver.OpenMode mode);

		/////<summary>
		/////圧縮ファイルからファイルを削除する
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern Archiver.Result UnZipDelete(IntPtr harc, string fileName, Archiver.OpenMode mode);

		/////<summary>
		/////アーカイブ情報：アーカイブの名前を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern int UnZipGetArcFileName(IntPtr harc, StringBuilder buffer, int size);

		/////<summary>
		/////アーカイブ情報：アーカイブのサイズを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetArcFileSize(IntPtr harc);

		/////<summary>
		/////アーカイブ情報：アーカイブ内のファイル合計の圧縮前のサイズを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetArcOriginalSize(IntPtr harc);

		/////<summary>
		/////アーカイブ情報：アーカイブ内のファイル合計の圧縮後のサイズを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetArcCompressedSize(IntPtr harc);

		/////<summary>
		/////アーカイブ情報：アーカイブの読み込まれたサイズを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetArcReadSize(IntPtr harc);

		///<summary>
		///アーカイブ情報：アーカイブの圧縮率を取得
		///</summary>
		[DllImport("unzip32.dll", CharSet = CharSet.Ansi)]
		public static extern ushort UnZipGetArcRatio(IntPtr harc);

		/////<summary>
		/////アーカイブ情報：アーカイブの更新日を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern ushort UnZipGetArcDate(IntPtr harc);

		/////<summary>
		/////アーカイブ情報：アーカイブの更新時刻を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern ushort UnZipGetArcTime(IntPtr harc);

		/////<summary>
		/////アーカイブ情報：アーカイブのOSの種類を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetArcOSType(IntPtr harc);

		/////<summary>
		/////アーカイブ情報：自己解凍書庫かを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern Archiver.SFXType UnZipIsSFXFile(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルの名前を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern int UnZipGetFileName(IntPtr harc, StringBuilder buffer, int size);

		/////<summary>
		/////アーカイブ内のファイルの圧縮方式を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern int UnZipGetMethod(IntPtr harc, StringBuilder buffer, int size);

		/////<summary>
		/////アーカイブ内のファイルの圧縮前のサイズを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetOriginalSize(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルの圧縮後のサイズを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetCompressedSize(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルの圧縮率を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern ushort UnZipGetRatio(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルの更新日を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern ushort UnZipGetDate(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルの更新時刻を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern ushort UnZipGetTime(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルの更新日時を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetWriteTime(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルのアクセス日時を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetAccessTime(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルの作成日時を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetCreateTime(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルのＣＲＣを取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetCRC(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルの属性を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern int UnZipGetAttribute(IntPtr harc);

		/////<summary>
		/////アーカイブ内のファイルのOSの種類を取得
		/////</summary>
		[DllImport("unzip32.dll", CharSet=CharSet.Ansi)]
		public static extern uint UnZipGetOSType(IntPtr harc);
		#endregion

		 #region Unzip32.dll へのインターフェイス
		/// <summary>
		/// Returns the DLL's version as a 16-bit unsigned value, unchanged; its encoding is left to
		/// the caller.
		/// </summary>
		public override ushort GetVersion()
		{
			// The DLL is loaded on the first call to any extern. A missing unzip32.dll therefore
			// surfaces as a DllNotFoundException at whichever wrapper runs first, not when the
			// object is created.
			return UnZipGetVersion();
		}

		/// <summary>
		/// The bool is marshaled from a 4-byte Win32 BOOL by default, so any nonzero value from the
		/// DLL reads as true.
		/// </summary>
		public override bool GetRunning()
		{
			return UnZipGetRunning();
		}

		/// <summary>
		/// Uses the IntPtr overload of UnZip, so output must be unmanaged memory that the caller
		/// allocates and frees. Size is the number of bytes the DLL may write there, since ANSI
		/// output is one byte per unit.
		/// </summary>
		public override Archiver.Result ExecCommand(IntPtr hwnd, string cmdLine, IntPtr output, uint size)
		{
			return UnZip(hwnd, cmdLine, output, size);
		}

		/// <summary>
		/// The file name is converted to ANSI in the current code page during marshaling.
		/// Characters with no mapping there are replaced, so such a path may not reach the DLL as
		/// written. The CheckMode value is passed as its underlying number.
		/// </summary>
		public override bool CheckArchive(string fileName, Archiver.CheckMode mode)
		{
			return UnZipCheckArchive(fileName, mode);
		}

		/// <summary>
		/// The int from the DLL is returned as is. Any error value it uses reaches the caller
		/// without translation, so check it before treating it as a count.
		/// </summary>
		public override int GetFileCount(string arcFile)
		{
			return UnZipGetFileCount(arcFile);
		}

		/// <summary>
		/// The returned IntPtr is the handle every handle-taking override below expects. Pass it to
		/// CloseArchive when done so the DLL can release what it holds for the archive.
		/// </summary>
		public override IntPtr OpenArchive(IntPtr hwnd, string fileName, Archiver.OpenMode mode)
		{
			return UnZipOpenArchive(hwnd, fileName, mode);
		}

		/// <summary>
		/// The int status is passed through. After this call, the same handle should not be given
		/// to FindFirst, FindNext or any getter.
		/// </summary>
		public override int CloseArchive(IntPtr harc)
		{
			return UnZipCloseArchive(harc);
		}

		/// <summary>
		/// Uses the IntPtr overload rather than the ref IndividualInfo one. So subInfo must point
		/// to caller-owned memory at least as large as the structure the DLL fills, for example
		/// from Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Archiver.IndividualInfo))), and read
		/// back with Marshal.PtrToStructure. The wildName pattern is handed to the DLL to select
		/// entries.
		/// </summary>
		public override Archiver.Result FindFirst(IntPtr harc, string wildName, IntPtr subInfo)
		{
			return UnZipFindFirst(harc, wildName, subInfo);
		}

		/// <summary>
		/// Takes no pattern of its own, so it relies on the search state the DLL keeps for this
		/// handle after FindFirst. The same caller-owned buffer rules as FindFirst apply to
		/// subInfo.
		/// </summary>
		public override Archiver.Result FindNext(IntPtr harc, IntPtr subInfo)
		{
			return UnZipFindNext(harc, subInfo);
		}

		/// <summary>
		/// Size tells the DLL how many characters it may write, so keep it no larger than
		/// buffer.Capacity. The marshaler allocates the native buffer from the capacity and copies
		/// the text back into the builder after the call. The int result is passed through
		/// unchanged.
		/// </summary>
		public override int GetFileName(IntPtr harc, StringBuilder buffer, int size)
		{
			return UnZipGetFileName(harc, buffer, size);
		}

		/// <summary>
		/// Like the other per-entry getters here, it takes only the handle, so which entry it
		/// describes is decided inside the DLL, not by an argument. As a uint, the result cannot
		/// exceed 4,294,967,295.
		/// </summary>
		public override uint GetOriginalSize(IntPtr harc)
		{
			return UnZipGetOriginalSize(harc);
		}

		/// <summary>
		/// The 32-bit value is returned raw with no DateTime conversion here, so callers must
		/// interpret its encoding themselves.
		/// </summary>
		public override uint GetWriteTime(IntPtr harc)
		{
			return UnZipGetWriteTime(harc);
		}

		/// <summary>
		/// Returned raw, as with GetWriteTime; the same handle and entry rules apply.
		/// </summary>
		public override uint GetCreateTime(IntPtr harc)
		{
			return UnZipGetCreateTime(harc);
		}

		/// <summary>
		/// Returned raw, as with GetWriteTime and GetCreateTime; no conversion is done here.
		/// </summary>
		public override uint GetAccessTime(IntPtr harc)
		{
			return UnZipGetAccessTime(harc);
		}

		#endregion	 
	}
}
