/*
 * Declares a base class for wrapping an archiver library. It defines the result codes, function
 * numbers, option flags, callback delegates and fixed-layout structures that such a library
 * exchanges, plus one virtual method per operation. Every method here throws NotSupportedException
 * with an empty message, so a subclass overrides only what it can provide and callers get that
 * exception for the rest. The archive methods share an IntPtr handle: OpenArchive and OpenArchive2
 * return one, the search and getter methods take it as harc, and CloseArchive receives it last.
 * The class holds no fields, so any state lives in overrides.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CommonArchivers
{
	/// <summary>
	/// Archiver has no abstract members, so it can be instantiated directly. Such an instance
	/// answers every call with NotSupportedException, including QueryFunctionList, so it cannot
	/// even report which functions it lacks.
	/// </summary>
	public class Archiver
	{
		#region constructor
		/// <summary>
		/// Empty, so a derived constructor runs with no base setup to depend on.
		/// </summary>
		public Archiver()
		{
		}
		#endregion constructor






		#region	method : getting information of IARC

		/// <summary>
		/// Throwing rather than returning 0 keeps an unsupported call from passing for a real
		/// version number; every virtual member below follows the same pattern.
		/// </summary>
		public virtual ushort GetVersion()
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetRunning()
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetBackGroundMode()
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool SetBackGroundMode(bool backGroundMode)
		{
			// The setters report success through their bool result in an override, while the base
			// signals lack of support only by throwing.
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetCursorMode()
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool SetCursorMode(bool cursorMode)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual ushort GetCursorInterval()
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool SetCursorInterval(ushort interval)
		{
			// The interval is a ushort, so it is limited to 0 through 65535.
			throw new NotSupportedException("");
		}

		//--------

		#endregion
	
		#region method : executing the functions of IARC

		public enum Result : int
		{
			/// <summary>
			/// Result is int-backed so an int return value can be cast straight to it. Success is 0
			/// and FindEnd is the only negative member, which keeps it apart from both success and
			/// the error block.
			/// </summary>
			Success					=   0,
			FindEnd					=  -1,

			/// <summary>
			/// The error codes run without gaps from 0x8005 to 0x8048, 68 values in all. Casting
			/// any other int still yields a Result, so Enum.IsDefined is needed to tell a listed
			/// code from an unlisted one.
			/// </summary>
			ErrorDiskSpace				= 0x8005,	//32773
			ErrorReadOnly				= 0x8006,	//32774
			ErrorUserSkip				= 0x8007,	//32775
			ErrorUnknownType			= 0x8008,	//32776
			ErrorMethod				= 0x8009,	//32777
			ErrorPasswordFile			= 0x800a,	//32778
			ErrorVersion				= 0x800b,	//32779
			ErrorFileCRC				= 0x800c,	//32780
			ErrorFileOpen				= 0x800d,	//32781
			ErrorMoreFresh				= 0x800e,	//32782
			ErrorNotExist				= 0x800f,	//32783
			ErrorAlreadyExist			= 0x8010,	//32784
			ErrorTooManyFiles			= 0x8011,	//32785
			ErrorMakeDirectory			= 0x8012,	//32786
			ErrorCannotWrite			= 0x8013,	//32787
			ErrorHuffmanCode			= 0x8014,	//32788
			ErrorCommentHeader			= 0x8015,	//32789
			ErrorHeaderCRC				= 0x8016,	//32790
			ErrorHeaderBroken			= 0x8017,	//32791
			ErrorArcFileOpen			= 0x8018,	//32792
			ErrorNotArcFile				= 0x8019,	//32793
			ErrorCannotRead				= 0x801a,	//32794
			ErrorFileStyle				= 0x801b,	//32795
			ErrorCommandName			= 0x801c,	//32796
			ErrorMoreHeapMemory			= 0x801d,	//32797
			ErrorEnoughMemory			= 0x801e,	//32798
			ErrorAlreadyRunning			= 0x801f,	//32799

			ErrorUserCancel				= 0x8020,	//32800
			ErrorHarcIsNotOpened			= 0x8021,	//32801
			ErrorNotSearchMode			= 0x8022,	//32802
			ErrorNotSupport				= 0x8023,	//32803
			ErrorTimeStamp				= 0x8024,	//32804
			ErrorTmpOpen				= 0x8025,	//32805
			ErrorLongFileName			= 0x8026,	//32806
			ErrorArcReadOnly			= 0x8027,	//32807
			ErrorSameNameFile			= 0x8028,	//32808
			ErrorNotFindArcFile			= 0x8029,	//32809
			ErrorResponseRead			= 0x802a,	//32810
			ErrorNotFileName			= 0x802b,	//32811
			ErrorTmpCopy				= 0x802c,	//32812
			ErrorEOF				= 0x802d,	//32813
			ErrorAddToLarc				= 0x802e,	//32814
			ErrorTmpBackSpace			= 0x802f,	//32815
			ErrorSharing				= 0x8030,	//32816
			ErrorNotFindFile			= 0x8031,	//32817
			ErrorLogFile				= 0x8032,	//32818
			ErrorNoDevice				= 0x8033,	//32819
			ErrorGetAttributes			= 0x8034,	//32820
			ErrorSetAttributes			= 0x8035,	//32821
			ErrorGetInformation			= 0x8036,	//32822
			ErrorGetPoint				= 0x8037,	//32823
			ErrorSetPoint				= 0x8038,	//32824
			ErrorConvertTime			= 0x8039,	//32825
			ErrorGetTime				= 0x803a,	//32826
			ErrorSetTime				= 0x803b,	//32827
			ErrorCloseFile				= 0x803c,	//32828
			ErrorHeapMemory				= 0x803d,	//32829
			ErrorHandle				= 0x803e,	//32830
			ErrorTimeStampRange			= 0x803f,	//32831

			ErrorMakeArchive			= 0x8040,	//32832
			ErrorNotConfirmName			= 0x8041,	//32833
			ErrorUnexpectedEOF			= 0x8042,	//32834
			ErrorInvalidEndMark			= 0x8043,	//32835
			ErrorInvolvedLzh			= 0x8044,	//32836
			ErrorNoEndMark				= 0x8045,	//32837
			ErrorHeaderInvalidSize			= 0x8046,	//32838
			ErrorUnknownLevel			= 0x8047,	//32839
			ErrorBrokenData				= 0x8048,	//32840

		}

		//--------

		public enum IsarcFuncNo
		{
			/// <summary>
			/// These are the values QueryFunctionList takes. The numbering skips 9–15, 35–39, 54–56
			/// and 73–79, so code that walks a numeric range must step over those gaps or use
			/// Enum.GetValues instead.
			/// </summary>
			Isarc					=  0,

			IsarcGetVersion				=  1,
			IsarcGetCursorInterval			=  2,
			IsarcSetCursorInterval			=  3,
			IsarcGetBackGroundMode			=  4,
			IsarcSetBackGroundMode			=  5,
			IsarcGetCursorMode			=  6,
			IsarcSetCursorMode			=  7,
			IsarcGetRunning				=  8,

			IsarcCheckArchive			=  16,
			IsarcConfigDialog			=  17,
			IsarcGetFileCount			=  18,
			IsarcQueryFunctionList			=  19,

			IsarcHOut				=  20,
			IsarcStructOut				=  21,

			IsarcGetArcFileInfo			=  22,

			IsarcOpenArchive			=  23,
			IsarcCloseArchive			=  24,

			IsarcFindFirst				=  25,
			IsarcFindNext				=  26,

			IsarcExtract				=  27,
			IsarcAdd				=  28,
			IsarcMove				=  29,
			IsarcDelete				=  30,

			IsarcSetOwnerWindow			=  31,
			IsarcClearOwnerWindow			=  32,
			IsarcSetOwnerWindowEx			=  33,
			IsarcKillOwnerWindowEx			=  34,

			IsarcGetArcFileName			=  40,
			IsarcGetArcFileSize			=  41,
			IsarcArcOriginalSize			=  42,
			IsarcGetArcCompressedSize		=  43,
			IsarcGetArcRatio			=  44,
			IsarcGetArcDate				=  45,
			IsarcGetArcTime				=  46,
			IsarcGetArcOSType			=  47,
			IsarcGetArcIsSFXFile			=  48,
			IsarcGetArcWriteTimeEx			=  49,
			IsarcGetArcCreateTimeEx			=  50,
			IsarcGetArcAccessTimeEx			=  51,
			IsarcGetArcCreateTimeEx2		=  52,
			IsarcGetArcWriteTimeEx2			=  53,

			IsarcGetFileName			=  57,
			IsarcGetOriginalSize			=  58,
			IsarcGetCompressedSize			=  59,
			IsarcGetRatio				=  60,
			IsarcGetDate				=  61,
			IsarcGetTime				=  62,
			IsarcGetCRC				=  63,
			IsarcGetAttribute			=  64,
			IsarcGetOSType				=  65,
			IsarcGetMethod				=  66,
			IsarcGetWriteTime			=  67,
			IsarcGetCreateTime			=  68,
			IsarcGetAccessTime			=  69,
			IsarcGetWriteTimeEx			=  70,
			IsarcGetCreateTimeEx			=  71,
			IsarcGetAccessTimeEx			=  72,

			IsarcSetEnumMembersProc			=  80,
			IsarcClearEnumMembersProc		=  81,

			IsarcGetArcFileSizeEx			=  82,
			IsarcArcOriginalSizeEx			=  83,
			IsarcGetArcCompressedSizeEx		=  84,
			IsarcGetOriginalSizeEx			=  85,
			IsarcGetCompressedSizeEx		=  86,

			IsarcSetOwnerWindowEx64			=  87,
			IsarcKillOwnerWindowEx64		=  88,

			IsarcSetEnumMembersProc64		=  89,
			IsarcClearEnumMembersProc64		=  90,

			IsarcOpenArchive2			=  91,

			IsarcGetArcReadSize			=  92,
			IsarcGetArcReadSizeEx			=  93,
		}

		//--------

		[Flags]
		public enum OpenMode : uint
		{
			/// <summary>
			/// The enum is uint-backed because ExtractNamedFile is 0x80000000, above int.MaxValue
			/// (2147483647), which an int enum could not hold. Contents is zero, so
			/// HasFlag(Contents) is true for every value; it only means that no bit is set.
			/// </summary>
			Contents			= 0x0000,	// 書庫の内容を一覧するだけで、フラグなし
			InitFileUse			= 0x0001,
			RegardlessInitFile		= 0x0002,

			/// <summary>
			/// Most options come in positive and negative pairs on adjacent bits, such as
			/// InquireWrite 0x10000 and NotInquireWrite 0x20000. The enum does not stop both bits
			/// of a pair from being set at once. Bit 0x0080 is unused. For example, InitFileUse |
			/// NoBackgroundMode | ExtractNewFile gives 0x1 | 0x4 | 0x20 = 0x25.
			/// </summary>
			NoBackgroundMode		= 0x0004,
			NotUseTimeStamp			= 0x0008,

			ExtractReplaceFile		= 0x0010,
			ExtractNewFile			= 0x0020,
			ExtractUpdateFile		= 0x0040,

			CheckAllPath			= 0x0100,
			CheckFileNameOnly		= 0x0200,

			CheckDiskSize			= 0x0400,
			RegardlessDiskSize		= 0x0800,

			UseDriveLetter			= 0x1000, 
			NotUseDriveLetter		= 0x2000,

			InquireDirectory		= 0x4000,
			NotInquireDirectory		= 0x8000,

			InquireWrite			= 0x00010000,
			NotInquireWrite			= 0x00020000,

			CheckReadOnly			= 0x00040000,
			RegardlessReadOnly		= 0x00080000,

			RegardECommand			= 0x00100000,
			RegardXCommand			= 0x00200000,

			ErrorMessageOn			= 0x00400000,
			ErrorMessageOff			= 0x00800000,

			BarWindowOn			= 0x01000000,
			BarWindowOff			= 0x02000000,

			CheckPath			= 0x04000000,
			RecoveryOn			= 0x08000000,

			MakeIndexFile			= 0x10000000,
			NotMakeIndexFile		= 0x20000000,

			ExtractFoundFile		= 0x40000000, // wildName で指定したものを抜く
			ExtractNamedFile		= 0x80000000,

		}

		//--------

		[Flags]
		public enum CheckMode : int
		{
			/// <summary>
			/// Rapid is zero, so it means that none of the other bits is set rather than being a
			/// bit of its own. Basic | FullCRC gives 3.
			/// </summary>
			Rapid				= 0x0000,	// 超高速
			Basic				= 0x0001,	// 標準
			FullCRC				= 0x0002,	// 完全 (CRC)
			Recovery			= 0x0004,	// リカバリ
			SFX				= 0x0008,	// SFX チェック
			/// <summary>
			/// All is its own bit, 0x10, not the OR of Recovery, FullCRC and SFX (0x4 | 0x2 | 0x8 =
			/// 0xE). Testing for it therefore needs a check of that exact bit.
			/// </summary>
			All				= 0x0010,	// すべて(リカバリ + 完全 + SFX)
			EndData				= 0x0020,
		}

		//--------

		[Flags]
		public enum FileAttribute : int
		{
			/// <summary>
			/// Each attribute is a single bit, so GetAttribute's int result can be cast to this
			/// type and tested bit by bit. For example, 0x12 decodes to Hidden plus Directory.
			/// </summary>
			ReadOnly			= 0x0001,
			Hidden				= 0x0002,
			System				= 0x0004,
			Label				= 0x0008,
			Directory			= 0x0010,
			Archive				= 0x0020,
			Encrypted			= 0x0040,
		}

		//--------

		public enum SFXFlag : int
		{
			/// <summary>
			/// This enum has no [Flags], yet its values are distinct bits. OR-ing them still works
			/// with casts, but ToString on a combined value prints the number: Auto | CheckCRC
			/// gives 5, which prints as "5". Each enabling bit has a disabling partner eight bits
			/// higher (Auto 0x1, NoAuto 0x100; Attribute 0x10, NoAttribute 0x1000), and NoWait
			/// 0x2000 has no partner.
			/// </summary>
			Auto				= 0x0001,
			Overwrite			= 0x0002,
			CheckCRC			= 0x0004,
			CheckTime			= 0x0008,
			Attribute			= 0x0010,
			NoAuto				= 0x0100,
			NoOverwrite			= 0x0200,
			NoCheckCRC			= 0x0400,
			NoCheckTime			= 0x0800,
			NoAttribute			= 0x1000,
			NoWait				= 0x2000,
		}

		//--------

		public enum SFXType : int
		{
			/// <summary>
			/// Several names share a value (DosSmall, Dos204S and Dos213S are all 1). Converting an
			/// IsSFXFile result to a string therefore yields one of the aliases, and a switch can
			/// use only one name per value because duplicate case constants do not compile. NotSFX
			/// is 0, which is also default(SFXType).
			/// </summary>
			NotSFX					= 0,

			DosSmall				= 1,
			Dos204S					= 1,
			Dos213S					= 1,
			Dos250S					= 2,
			Dos260S					= 3,
			Dos265S					= 3,

			DosLarge				= 51,
			Dos204L					= 51,
			Dos213L					= 51,
			Dos250L					= 52,
			Dos260L					= 53,
			Dos265L					= 53,

			DosLarc					= 201,
			DosLarcS				= 201,
			DosLarcL				= 202,

			DosLharc				= 301,
			DosLharcS				= 301,
			DosLharcL				= 351,

			Win16_213				= 1001,
			Win16_213_1				= 1001,
			Win16_213_2				= 1002,
			Win16_213_3				= 1003,

			Win16_250				= 1011,
			Win16_250_1				= 1011,

			Win16_255_1				= 1021,

			Win32_213				= 2001,
			Win32_213_1				= 2001,
			Win32_213_3				= 2002,
			Win32_214_1				= 2003,

			Win32_250				= 2011,
			Win32_250_1				= 2011,
			Win32_250_6				= 2012,

			LzhSFX					= 2051,
			LzhSFX1002				= 2051,
			LzhSFX1100				= 2052,

			LzhAuto					= 2101,
			LzhAuto0002				= 2101,
			LzhAuto1000				= 2102,
			LzhAuto1002				= 2102,
			LzhAuto1100				= 2103,

			Win32Lhasa				= 3001,

			DosUnknown				= 9901,
			Win16Unknown				= 9911,
			Win32Unknown				= 9921,
		}

		//--------

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct ExtractingInfo
		{
			/// <summary>
			/// Sequential layout with Pack=1 places the fields back to back with no padding. Under
			/// the default ANSI character set, each 513-character string takes 513 bytes and its
			/// 3-byte array brings it to 516. The struct is 4 + 4 + 516 + 516 = 1040 bytes.
			/// </summary>
			public	uint				FileSize	;
			public	uint				WriteSize	;
			/// <summary>
			/// ByValTStr embeds a fixed buffer. Marshaling to native memory cuts a longer string to
			/// 512 characters plus a terminator, and marshaling back stops at the first null.
			/// </summary>
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=513 ) ]
			public	string				SourceFileName	;
			/// <summary>
			/// A non-null array of any length other than three makes the marshaler throw when it
			/// copies this struct to native memory.
			/// </summary>
			[ MarshalAs( UnmanagedType.ByValArray, SizeConst=3 ) ]
			public	byte[]				dummy1		;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=513 ) ]
			public	string				DestFileName	;
			[ MarshalAs( UnmanagedType.ByValArray, SizeConst=3 ) ]
			public	byte[]				dummy ;		
		}

		//--------

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public	struct	ExtractingInfoEx	// 標準ダイアログの Info ウィンドウ用
		{
			/// <summary>
			/// A whole ExtractingInfo is embedded first, so this layout begins with the same 1040
			/// bytes. The struct totals 1040 + 12 + 6 + 8 + 8 = 1074 bytes.
			/// </summary>
			public	ExtractingInfo		ExInfo ;
			public	uint			CompressedSize ;	///< 圧縮先のサイズ
			public	uint			CRC ;			///< 32bit CRC
			public	uint			OSType ;		///< プラットフォーム情報
			public	ushort			Ratio ;			///< 圧縮率
			public	ushort			Date ;			///< 最終更新日時
			public	ushort			Time ;
			/// <summary>
			/// SizeConst=8 leaves room for seven characters plus the terminator.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=8)]
			public	string			Attribute ;		///< 属性の文字列
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=8)]
			public	string			Mode;			/// 圧縮メソッド
		}

		//--------

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public	struct	ExtractingInfoEx32	// ExtractingInfoEx の後継
		{
			/// <summary>
			/// StructSize sits at offset 0, ahead of the embedded ExtractingInfo. With Pack=1 and
			/// ANSI strings, the struct totals 4 + 1040 + 12 + 12 + 2 + 24 + 8 + 1032 = 2134 bytes.
			/// </summary>
			public	uint				StructSize ;

			public	ExtractingInfo		ExInfo ;
			/// <summary>
			/// These FileSize and WriteSize fields are separate from the same-named fields inside
			/// ExInfo, so each value appears twice, at different offsets.
			/// </summary>
			public	uint			FileSize ;		///< original size : 元サイズ
			public	uint			CompressedSize ;	///< packed size : 圧縮先のサイズ
			public	uint			WriteSize ;		///< format size : 展開サイズ

			public	uint			Attributes ;		///< 属性
			public	uint			CRC ;			///< 32bit CRC
			public	uint			OSType ;		///< プラットフォーム情報
			public	ushort			Ratio ;			///< 圧縮率
			/// <summary>
			/// Each FILETIME is 8 bytes: a 64-bit count stored as two 32-bit halves.
			/// </summary>
			public	FILETIME		CreateTime ;		///< 作成日時
			public	FILETIME		AccessTime ;		///< 最終アクセス日時
			public	FILETIME		WriteTime ;		///< 最終更新日時

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=8)]
			public	string			Mode ;			///< 圧縮メソッド
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=513 )]
			public	string			SourceFileName ;	/// SourceFileName は ExInfo
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=3 )]
			public	byte[]			dummy1 ;		/// の後になければならない
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=513 )]
			public	string			DestFileName ;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=3 )]
			public	byte[]			dummy2 ;
		}

		//--------

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public	struct	ExtractingInfoEx64	// ExtractingInfoEx32 の派生 (file size 64bit)
		{
			/// <summary>
			/// The field order matches ExtractingInfoEx32, but the three sizes are ulong. That adds
			/// 12 bytes, for 2146 in total. From CompressedSize onward the offsets differ (1052
			/// here against 1048), so neither struct can be read through the other's layout.
			/// </summary>
			public	uint			StructSize ;
			public	ExtractingInfo		ExInfo ;
			/// <summary>
			/// The ulong sizes lift the 4294967295-byte ceiling that the uint fields of
			/// ExtractingInfoEx32 impose.
			/// </summary>
			public	ulong			FileSize ;		///< original size : 元サイズ
			public	ulong			CompressedSize ;	///< packed size : 圧縮先のサイズ
			public	ulong			WriteSize ;		///< format size : 展開サイズ
							
			public	uint			Attributes ;		///< 属性
			public	uint			CRC ;			///< 32bit CRC
			public	uint			OSType ;		///< プラットフォーム情報
			public	ushort			Ratio ;			///< 圧縮率
			public	FILETIME		CreateTime ;		///< 作成日時
			public	FILETIME		AccessTime ;		///< 最終アクセス日時
			public	FILETIME		WriteTime ;		///< 最終更新日時
						
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=8)]
			public	string			Mode ;			///< 圧縮メソッド
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=513 )]
			public	string			SourceFileName ;	/// SourceFileName は ExInfo
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=3 )]
			public	byte[]			dummy1 ;		/// の後になければならない
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=513 )]
			public	string			DestFileName ;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=3 )]
			public	byte[]			dummy2 ;
		}

		//--------

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct IndividualInfo
		{
			/// <summary>
			/// This is the layout the ref overloads of FindFirst and FindNext fill. Because it is
			/// passed by ref, the caller's copy shows what the override wrote. Five uints, three
			/// ushorts, the 516-byte name and two 8-byte strings give 558 bytes.
			/// </summary>
			public	uint				OriginalSize;
			public	uint				CompressedSize;
			public	uint				CRC;
			public	uint				Flag;
			public	uint				OSType;
			public	ushort				Ratio;
			public	ushort				Date;
			public	ushort				Time;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=513 ) ]
			public	string				FileName;
			[ MarshalAs( UnmanagedType.ByValArray, SizeConst=3 ) ]
			public	byte[]				dummy1;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=8 ) ]
			public	string				Attribute;
			[ MarshalAs( UnmanagedType.ByValTStr, SizeConst=8 ) ]
			public	string				Mode;
		}
		
		//--------

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct EnumMemberInfo
		{
			/// <summary>
			/// Seven uints (28), Ratio (2), three FILETIMEs (24) and two 516-byte names give 1086
			/// bytes. Unlike ExtractingInfoEx32, no ExtractingInfo is embedded before the names.
			/// </summary>
			public	uint				StructSize;
			public	uint				Command;
			public	uint				OriginalSize;
			public	uint				CompressedSize;
			public	uint				Attributes;
			public	uint				CRC;
			public	uint				OSType;
			public	ushort				Ratio;
			public	FILETIME			CreateTime;
			public	FILETIME			AccessTime;
			public	FILETIME			WriteTime;
			[ MarshalAs(UnmanagedType.ByValTStr, SizeConst=513 ) ]
			public	string				FileName;
			[ MarshalAs(UnmanagedType.ByValArray, SizeConst=3) ]
			public	byte[]				dummy1;
			[ MarshalAs(UnmanagedType.ByValTStr, SizeConst=513 ) ]
			public	string				AddFileName;
			[ MarshalAs(UnmanagedType.ByValArray, SizeConst=3) ]
			public	byte[]				dummy2;
		}
		
		//--------

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct EnumMemberInfo64
		{
			public	uint				StructSize;
			public	uint				Command;
			/// <summary>
			/// Widening the two sizes to ulong gives 1094 bytes, which fits in the ushort
			/// structSize parameter of SetEnumMembersProc64.
			/// </summary>
			public	ulong				OriginalSize;
			public	ulong				CompressedSize;
			public	uint				Attributes;
			public	uint				CRC;
			public	uint				OSType;
			public	ushort				Ratio;
			public	FILETIME			CreateTime;
			public	FILETIME			AccessTime;
			public	FILETIME			WriteTime;
			[ MarshalAs(UnmanagedType.ByValTStr, SizeConst=513 ) ]
			public	string				FileName;
			[ MarshalAs(UnmanagedType.ByValArray, SizeConst=3) ]
			public	byte[]				dummy1;
			[ MarshalAs(UnmanagedType.ByValTStr, SizeConst=513 ) ]
			public	string				AddFileName;
			[ MarshalAs(UnmanagedType.ByValArray, SizeConst=3) ]
			public	byte[]				dummy2;
		}
		
		//--------

		// コアの引数は符号無し int
		public enum ArcExtract
		{
			/// <summary>
			/// ArcExtract is int-backed while ArchiverProc's state parameter is uint, so a cast is
			/// needed to compare them. The values 0 through 4 convert unchanged in either
			/// direction.
			/// </summary>
			Begin		= 0 ,		///< 展開開始
			InProcess	= 1 ,		///< 展開中
			End			= 2 ,		///< 展開終了
			Open		= 3 ,		///< 出力先が開かれた
			Copy		= 4 ,		///< 抽出→出力
		} ;

		//--------

		public delegate bool ArchiverProc(IntPtr hwnd, uint msg, uint state, IntPtr eis);

		//--------

		public delegate bool WndEnumMembersProc(IntPtr info);

		//--------

		public enum ConfigMode
		{
			/// <summary>
			/// Numbering starts at 1, so default(ConfigMode), which is 0, is not a named member.
			/// </summary>
			Unpack			= 1,
			Pack			= 2,
		}

		//-----------------------------

		public virtual Result Execute(IntPtr hwnd, string cmdLine, StringBuilder output, uint size)
		{
			// Execute returns its output through a managed StringBuilder, while ExecCommand writes
			// to a raw IntPtr whose memory and size the caller owns. Both report a Result.
			throw new NotSupportedException("");
		}

		//--------

		public virtual Result ExecCommand(IntPtr hwnd, string cmdLine, IntPtr output, uint size)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool CheckArchive(string fileName, CheckMode mode)
		{
			// The mode may combine bits; for example, Basic | SFX passes 9.
			throw new NotSupportedException("");
		}

		//--------

		public virtual int GetFileCount(string arcFile)
		{
			// This method works from a file name rather than a harc handle, so it needs no
			// OpenArchive call beforehand.
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool QueryFunctionList(IsarcFuncNo funcNo)
		{
			// An override answers per IsarcFuncNo value. The base throws like every other member,
			// so a caller cannot use it to probe an Archiver that has not been extended.
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool ConfigDialog(IntPtr hwnd, StringBuilder comBuffer, ConfigMode mode)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool SetOwnerWindow(IntPtr hwnd)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool ClearOwnerWindow()
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool SetOwnerWindowEx(IntPtr hwnd, ArchiverProc arcProc)
		{
			// A delegate marshaled to native code as a callback must stay referenced on the
			// managed side for as long as it is registered; otherwise the garbage collector may
			// reclaim it. KillOwnerWindowEx is the matching release.
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool KillOwnerWindowEx(IntPtr hwnd)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool SetOwnerWindowEx64(IntPtr hwnd, ArchiverProc arcProc, uint structSize)
		{
			// Here structSize is a uint, while SetEnumMembersProc64 takes a ushort.
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool KillOwnerWindowEx64(IntPtr hwnd)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual IntPtr OpenArchive(IntPtr hwnd, string fileName, OpenMode mode)
		{
			// The returned handle is the harc that every later per-archive call takes, until
			// CloseArchive. OpenArchive2 takes the same arguments plus an option string.
			throw new NotSupportedException("");
		}

		//--------

		public virtual IntPtr OpenArchive2(IntPtr hwnd, string fileName, OpenMode mode, string option)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual int CloseArchive(IntPtr harc)
		{
			// The return type is int rather than Result, so the value needs a cast before it can
			// be compared with Result members.
			throw new NotSupportedException("");
		}

		//--------

		public virtual Result FindFirst(IntPtr harc, string wildName, ref IndividualInfo subInfo)
		{
			// FindNext takes no pattern, so in an override any search state must travel with the
			// harc handle between calls.
			throw new NotSupportedException("");
		}

		//--------

		public virtual Result FindNext(IntPtr harc, ref IndividualInfo subInfo)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual Result FindFirst(IntPtr harc, string wildName, IntPtr subInfo)
		{
			// The IntPtr overloads leave the layout and allocation of the entry buffer to the
			// caller, who must keep that memory valid for the whole call.
			throw new NotSupportedException("");
		}

		//--------

		public virtual Result FindNext(IntPtr harc, IntPtr subInfo)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual int GetArcFileName(IntPtr harc, StringBuilder buffer, int size)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual uint GetArcFileSize(IntPtr harc)
		{
			// A uint result tops out at 4294967295. The Ex forms return a ulong through an out
			// parameter and report success separately.
			throw new NotSupportedException("");
		}

		//--------

		public virtual uint GetArcOriginalSize(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual uint GetArcCompressedSize(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetArcFileSizeEx(IntPtr harc, out ulong size)
		{
			// C# requires an override to assign the out value before returning normally, even when
			// it returns false.
			throw new NotSupportedException("");
		}
		
		//--------

		public virtual bool GetArcOriginalSizeEx(IntPtr harc, out ulong size)
		{
			throw new NotSupportedException("");
		}
		
		//--------

		public virtual bool GetArcCompressedSizeEx(IntPtr harc, out ulong size)
		{
			throw new NotSupportedException("");
		}
		
		//--------

		public virtual uint GetArcReadSize(IntPtr harc)
		{
			throw new NotSupportedException("");
		}
		
		//--------

		public virtual bool GetArcReadSizeEx(IntPtr harc, out ulong size)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual ushort GetArcRatio(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual ushort GetArcDate(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual ushort GetArcTime(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetArcWriteTimeEx(IntPtr harc, out FILETIME lastWriteTime)
		{
			// Because the FILETIME and long overloads differ only in the out type, a call written
			// with "out var" is ambiguous and does not compile. The variable's type must be
			// spelled out to pick one.
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetArcWriteTimeEx(IntPtr harc, out long lastWriteTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetArcCreateTimeEx(IntPtr harc, out FILETIME creationTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetArcCreateTimeEx(IntPtr harc, out long creationTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetArcAccessTimeEx(IntPtr harc, out FILETIME lastAccessTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetArcAccessTimeEx(IntPtr harc, out long lastAccessTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual uint GetArcOSType(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual SFXType IsSFXFile(IntPtr harc)
		{
			// NotSFX is 0, so a zero-filled result reads as not self-extracting.
			throw new NotSupportedException("");
		}

		//--------

		public virtual int GetFileName(IntPtr harc, StringBuilder buffer, int size)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual int GetMethod(IntPtr harc, StringBuilder buffer, int size)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual uint GetOriginalSize(IntPtr harc)
		{
			throw new NotSupportedException("");
		}
			
		//--------

		public virtual uint GetCompressedSize(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetOriginalSizeEx(IntPtr harc, out ulong size)
		{
			throw new NotSupportedException("");
		}
			
		//--------

		public virtual bool GetCompressedSizeEx(IntPtr harc, out ulong size)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual ushort GetRatio(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual ushort GetDate(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual ushort GetTime(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual uint GetWriteTime(IntPtr harc)
		{
			throw new NotSupportedException("");
		}
	
		//--------

		public virtual uint GetAccessTime(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual uint GetCreateTime(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetWriteTimeEx(IntPtr harc, out FILETIME lastWriteTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetWriteTimeEx(IntPtr harc, out long lastWriteTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetCreateTimeEx(IntPtr harc, out FILETIME creationTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetCreateTimeEx(IntPtr harc, out long creationTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetAccessTimeEx(IntPtr harc, out FILETIME lastAccessTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual bool GetAccessTimeEx(IntPtr harc, out long lastAccessTime)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual uint GetCRC(IntPtr harc)
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual int GetAttribute(IntPtr harc)
		{
			// The int return matches FileAttribute's int backing, so the value can be cast
			// directly for bit tests.
			throw new NotSupportedException("");
		}
			
		//--------

		public virtual uint GetOSType(IntPtr harc)
		{
			throw new NotSupportedException("");
		}



		//--------

		public virtual ushort GetSubVersion()
		{
			throw new NotSupportedException("");
		}

		//--------

		public virtual int ExtractMem(IntPtr hwndParent, string cmdLine, out byte[] buffer, uint size, out long time, out ushort attr, out uint writeSize)
		{
			// Buffer, time, attr and writeSize are all out parameters, so an override must assign
			// each of them. Any values the caller held before the call are not visible inside.
			throw new NotSupportedException("");
		}
		//--------

		public virtual int CompressMem(IntPtr hwndParent, string cmdLine, ref byte[] buffer, uint size, ref long time, ref ushort attr, out uint writeSize)
		{
			// Here buffer, time and attr are ref, so they carry input into the call and can be
			// changed on return; only writeSize is out.
			throw new NotSupportedException("");
		}
		//--------

		public virtual bool SetEnumMembersProc(WndEnumMembersProc enumProc)
		{
			// WndEnumMembersProc receives only an IntPtr, so the handler must choose the layout to
			// read. Nothing in the delegate type ties it to EnumMemberInfo or EnumMemberInfo64.
			// The same lifetime rule as for SetOwnerWindowEx applies to the delegate.
			throw new NotSupportedException("");
		}
		//--------

		public virtual bool ClearEnumMembersProc()
		{
			throw new NotSupportedException("");
		}

		//--------


		public virtual bool SetEnumMembersProc64(WndEnumMembersProc enumProc, ushort structSize)
		{
			// A ushort structSize allows up to 65535 bytes, well above the 1094 bytes of
			// EnumMemberInfo64.
			throw new NotSupportedException("");
		}
		//--------

		public virtual bool ClearEnumMembersProc64()
		{
			// This clears what SetEnumMembersProc64 set, mirroring the ClearEnumMembersProc
			// pairing above.
			throw new NotSupportedException("");
		}

		//--------

		#endregion
	}
}
