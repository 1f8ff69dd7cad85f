/*
 * Picks an archiver for an archive file and extracts files through it. A static table lists, for
 * each format, its extension, the name of an Archiver class and a command template. Those classes
 * are created by name through reflection from the executing assembly. The constructor keeps the
 * first archiver whose rapid check accepts the file, together with its template. GetDialogFilter
 * builds a file-dialog pattern from the extensions of archivers that report a positive version.
 * Extract fills the template, waits while the archiver reports that it is running, and then
 * executes the command.
 */
using System;
using System.Text;
using System.Reflection;
using CommonArchivers;

namespace Norvitix
{
	/// <summary>
	/// アーカイブ解凍ツール クラス
	/// </summary>
	public class ArchiveExtractor
	{
		/// <summary>
		/// [static] 静的コンストラクタ
		/// </summary>
		/// <remarks>
		/// アーカイバの定義テーブル：
		///  - ファイルの拡張子（".zip" の書式）
		///  - アーカイバのクラス名
		///  - コマンド文字列（{0}=書庫ファイル名,{1}=解凍先フォルダ名,{2}=抽出ファイル名）
		/// </remarks>
		static ArchiveExtractor()
		{
			// Columns are indexed 0 = extension, 1 = class name, 2 = template, and the row order
			// sets which archiver the constructor tries first.
			m_archiverList = new string[4, 3] {
				{ ".zip", "CommonArchivers.Unzip32", "-x \"{0}\" \"{1}\\\" \"{2}\" --i -j -o" },
				{ ".lzh", "CommonArchivers.Unlha32", "e \"{0}\" \"{1}\\\" \"{2}\" -p -y -n -gm0" },
				{ ".cab", "CommonArchivers.Cab32", "-x -i -j -o \"{0}\" \"{1}\\\" \"{2}\"" },
				{ ".tgz", "CommonArchivers.Tar32", "-x --use-directory=0 --display-dialog=0 \"{0}\" \"{1}\\\" \"{2}\"" },
			};
		}

		/// <summary>
		/// [static] ファイルダイアログに表示するフィルタ引数の文字列を返す
		/// </summary>
		public static string GetDialogFilter()
		{
			StringBuilder filter = new StringBuilder();		// "*.zip;*.lzh;*.cab;*.tgz"
			Assembly asm = Assembly.GetExecutingAssembly();
			for(int i=0; i<m_archiverList.GetLength(0); i++)
			{
				// The "as" cast gives null when the type is not an Archiver, and that row is then
				// skipped.
				Archiver archiver = asm.CreateInstance(m_archiverList[i,1]) as Archiver;
				if(archiver != null)
				{
					try{
						// If only the zip and cab archivers report a version, the result is
						// "*.zip;*.cab"; if none do, it is an empty string. An exception just
						// leaves that extension out.
						if(archiver.GetVersion() > 0)
						{
							if(filter.Length > 0){
								filter.Append(";");
							}
							filter.Append("*");
							filter.Append(m_archiverList[i,0]);
						}
					} catch {}
				}
			}
			return filter.ToString();
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <remarks>
		/// アーカイブファイルの形式に合わせて適切なアーカイバのインスタンスと
		/// コマンド文字列を保持する
		/// </remarks>
		public ArchiveExtractor(string archiveFileName)
		{
			m_archiveFileName = archiveFileName;
			Assembly asm = Assembly.GetExecutingAssembly();
			for(int i=0; i<m_archiverList.GetLength(0); i++)
			{
				m_archiver = asm.CreateInstance(m_archiverList[i,1]) as Archiver;
				if(m_archiver != null)
				{
					try{
						// Polls every 200 ms, with no timeout, until the archiver is idle.
						while(m_archiver.GetRunning()){
							System.Threading.Thread.Sleep(200);
						}
						if(m_archiver.CheckArchive(
							archiveFileName, Archiver.CheckMode.Rapid))
						{
							m_archiverCommand = m_archiverList[i,2];
							// The first accepting row wins, and the later rows are not tried.
							return;
						}
					} catch {}
				}
			}
			// With no match the Archiver property returns null, which tells callers that no format
			// was recognised.
			m_archiver = null;
			m_archiverCommand = "";
		}

		/// <summary>
		/// アーカイバのプロパティ
		/// </summary>
		public Archiver Archiver
		{
			get { return m_archiver; }
		}

		/// <summary>
		/// 指定されたファイルを解凍する
		/// </summary>
		public bool Extract(string extractFolder, string extractFile)
		{
			// For the zip row, with "a.zip", "C:\out" and "x.txt", this gives -x "a.zip" "C:\out\"
			// "x.txt" --i -j -o; the template adds the trailing backslash to the folder.
			string command = string.Format(m_archiverCommand,
				m_archiveFileName, extractFolder, extractFile);
			while(m_archiver.GetRunning()){
				System.Threading.Thread.Sleep(200);
			}
			Archiver.Result result = m_archiver.ExecCommand(
				IntPtr.Zero, command, IntPtr.Zero, 0);
			// Any result other than Success is reported as false.
			if(result != Archiver.Result.Success){
				return false;
			}
			return true;
		}

		#region アーカイブ解凍ツール クラス データ

		/// <summary>[static] アーカイバの定義テーブル</summary>
		private static string[,] m_archiverList;

		/// <summary>書庫ファイルの名前</summary>
		private string m_archiveFileName;

		/// <summary>アーカイバ</summary>
		private Archiver m_archiver;

		/// <summary>アーカイバに渡すコマンド文字列</summary>
		private string m_archiverCommand;

		#endregion
	}
}
