/*
 * Builds and maintains an in-memory DataSet that indexes the files of several folders and
 * archives, so that files with the same relative path can be compared across them. InitDataSet
 * must run first to create the three tables. AddFolder then scans a directory recursively, or
 * hands an existing file to AddArchive. Each added source gets a FolderPathTable row, each
 * distinct relative path gets one FilePathTable ID shared by all sources, and FileInfoTable joins
 * the two IDs with size and timestamps. GetFileFullNameList resolves a relative path back to real
 * files, extracting archive entries into a per-instance temp folder that Dispose deletes.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using CommonArchivers;

namespace Norvitix
{
	/// <summary>
	/// The ID counters live in this instance rather than in the DataSet, so IDs stay unique within
	/// a DataSet only while all its rows are added through one instance after InitDataSet.
	/// </summary>
	public class DiffDataManager : IDisposable
	{
		/// <summary>
		/// Stored in both FolderPathTable and FileInfoTable; GetFileFullNameList returns Normal
		/// paths directly and extracts Archive entries before returning them.
		/// </summary>
		public enum FileStoreType
		{
			Normal = 0,
			Archive = 1,
		}


		// 解凍フォルダパス
		private string m_extractFolderPath;

		// 最後に設定したFilePathID
		private int m_lastFilePathId;

		// 最後に設定したFolderPathID
		private int m_lastFolderPathId;



		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// 
		/// --------------------------------------------------------------------
		public DiffDataManager()
		{
			// Probes numbered folders under the temp path, starting at 1, until one does not
			// exist, so two running instances never share an extraction folder. For an executable
			// named Norvitix the first candidate is "<temp>\Norvitix.1".
			int i = 0;
			do
			{
				i++;
				this.m_extractFolderPath = Path.Combine(
					System.IO.Path.GetTempPath(), String.Format(
					"{0}.{1}",
					System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath),
					i.ToString()));
			} while (Directory.Exists(m_extractFolderPath));

			// Created empty here; GetFileFullNameList makes a Folder<ID> subfolder in it for each
			// archive it extracts from, and Dispose deletes the whole tree.
			Directory.CreateDirectory(m_extractFolderPath);
		}

		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// デストラクタ
		/// </summary>
		/// 
		/// --------------------------------------------------------------------
		~DiffDataManager()
		{
			// Runs the same cleanup as Dispose, so the extraction folder is also deleted when
			// Dispose is never called.
			Dispose(false);
		}

		#region "Dispose処理"
		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// オブジェクトが占有するリソースの解放
		/// </summary>
		/// 
		/// --------------------------------------------------------------------
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// オブジェクトが占有するリソースの解放
		/// </summary>
		/// <param name="disposing">明示的な破棄を行うかどうか</param>
		/// 
		/// --------------------------------------------------------------------
		protected virtual void Dispose(bool disposing)
		{
			// An empty path marks an instance that is already cleaned up, so a second call does
			// nothing.
			if (this.m_extractFolderPath.Length > 0)
			{
				Directory.Delete(this.m_extractFolderPath, true);
				this.m_extractFolderPath = "";
			}
		}
		#endregion

		#region "DataSetに対する操作"
		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// DataSetの初期化
		/// </summary>
		/// <param name="ds">対象となるデータセット</param>
		/// 
		/// --------------------------------------------------------------------
		public void InitDataSet(DataSet ds)
		{
			// パスIDのカウンタリセット
			this.m_lastFilePathId = 0;
			// Both counters hold the next ID to hand out: each use post-increments them, so IDs
			// start at 0. Only this method resets them.
			this.m_lastFolderPathId = 0;

			// テーブル初期化
			ds.Clear();

			// パステーブル作成
			DataTable filePathTable = new DataTable("FilePathTable");
			// One row per distinct relative path; its ID is shared by every folder or archive that
			// holds that path, which is how the same file is matched across sources.
			filePathTable.Columns.Add("FilePathId", typeof(int));
			filePathTable.Columns.Add("FilePath", typeof(string));
			filePathTable.PrimaryKey = new DataColumn[]
				{filePathTable.Columns["FilePathId"]};

			// フォルダテーブル作成
			DataTable folderPathTable = new DataTable("FolderPathTable");
			folderPathTable.Columns.Add("FolderPathId", typeof(int));
			folderPathTable.Columns.Add("FolderPath", typeof(string));
			folderPathTable.Columns.Add("FileStoreType", typeof(FileStoreType));
			folderPathTable.PrimaryKey = new DataColumn[]
				{folderPathTable.Columns["FolderPathId"]};

			// ファイル情報テーブル作成
			DataTable fileInfoTable = new DataTable("FileInfoTable");
			fileInfoTable.Columns.Add("FilePathId", typeof(int));
			fileInfoTable.Columns.Add("FolderPathId", typeof(int));
			fileInfoTable.Columns.Add("FileStoreType", typeof(FileStoreType));
			fileInfoTable.Columns.Add("FilePath", typeof(string));
			fileInfoTable.Columns.Add("FileSize", typeof(long));
			fileInfoTable.Columns.Add("CreationTime", typeof(DateTime));
			fileInfoTable.Columns.Add("LastWriteTime", typeof(DateTime));
			// The composite key allows one row per relative path per source; adding the same
			// folder twice gets a new FolderPathId, so its rows do not collide with the first
			// copy.
			fileInfoTable.PrimaryKey = new DataColumn[]
				{fileInfoTable.Columns["FilePathId"], fileInfoTable.Columns["FolderPathId"]};

			// データセットに追加
			ds.Tables.Add(filePathTable);
			ds.Tables.Add(folderPathTable);
			ds.Tables.Add(fileInfoTable);
		}

		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// DataSetに新規フォルダ情報を追加
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// <param name="folderPath">フォルダパス</param>
		/// 
		/// --------------------------------------------------------------------
		public bool AddFolder(DataSet ds, string folderPath)
		{
			// フォルダのチェック
			if (!Directory.Exists(folderPath))
			{
				// A path that is not a directory but is an existing file is treated as an archive;
				// anything else returns false without touching the DataSet.
				if (!File.Exists(folderPath))
				{
					return false;
				}

				// アーカイバチェック
				return this.AddArchive(ds, folderPath);
			}

			// フォルダのリストを作成
			FolderScanner scanner = new FolderScanner();
			// The full path is stored and later matched by RemoveFolder, which normalizes its
			// argument with GetFullPath in the same way.
			string fullFolderPath = Path.GetFullPath(folderPath);
			FileInfo[] fileInfoList = scanner.GetFileInfos(fullFolderPath);
			// An empty folder returns false before any row is added, so no folder row is left
			// without files.
			if (fileInfoList == null || fileInfoList.Length < 1)
			{
				return false;
			}

			// フォルダパス登録
			DataTable folderPathTable = ds.Tables["FolderPathTable"];
			DataRow newFolderRow = folderPathTable.NewRow();
			// Post-increment: the row gets the current counter value and the counter moves on,
			// e.g. first folder 0, second 1.
			newFolderRow["FolderPathId"] = this.m_lastFolderPathId++;
			newFolderRow["FolderPath"] = fullFolderPath;
			newFolderRow["FileStoreType"] = FileStoreType.Normal;
			folderPathTable.Rows.Add(newFolderRow);

			DataTable filePathTable = ds.Tables["FilePathTable"];
			DataTable fileInfoTable = ds.Tables["FileInfoTable"];
			foreach (FileInfo info in fileInfoList)
			{
				// 相対パスを取得
				StringBuilder relativePath = new StringBuilder(info.FullName.Substring(fullFolderPath.Length)).Replace('/', '\\');
				while (relativePath[0] == '\\')
				{
					relativePath.Remove(0, 1);
				}

				// ファイルパスを登録
				DataView filePathView = new DataView(
					filePathTable,
					string.Format("FilePath = '{0}'", relativePath.ToString().Replace("'", "''")),
					"FilePathId",
					DataViewRowState.CurrentRows);

				DataRow newFilePathRow;
				if (filePathView.Count > 0)
				{
					newFilePathRow = filePathView[0].Row;
				}
				else
				{
					newFilePathRow = filePathTable.NewRow();
					newFilePathRow["FilePathId"] = this.m_lastFilePathId++;
					newFilePathRow["FilePath"] = relativePath.ToString();
					filePathTable.Rows.Add(newFilePathRow);
				}

				// ファイル情報を登録
				DataRow newFileInfoRow = fileInfoTable.NewRow();
				newFileInfoRow["FilePathId"] = newFilePathRow["FilePathId"];
				newFileInfoRow["FolderPathId"] = newFolderRow["FolderPathId"];
				newFileInfoRow["FileStoreType"] = FileStoreType.Normal;
				// Normal files store their absolute path, which GetFileFullNameList returns
				// unchanged.
				newFileInfoRow["FilePath"] = info.FullName;
				newFileInfoRow["FileSize"] = info.Length;
				newFileInfoRow["CreationTime"] = info.CreationTime;
				newFileInfoRow["LastWriteTime"] = info.LastWriteTime;
				fileInfoTable.Rows.Add(newFileInfoRow);
			}

			return true;
		}

		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// DataSetに新規アーカイブ情報を追加
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// <param name="archivePath">アーカイブファイルへのパス</param>
		/// 
		/// --------------------------------------------------------------------
		private bool AddArchive(DataSet ds, string archivePath)
		{
			string fullArchivePath = Path.GetFullPath(archivePath);
			ArchiveExtractor extractor = new ArchiveExtractor(fullArchivePath);

			// アーカイバ取得
			Archiver archiver = extractor.Archiver;
			// Null means the extractor found no archiver for this file; false is returned before
			// any row is added.
			if (archiver == null)
			{
				return false;
			}

			// フォルダパス登録
			DataTable folderPathTable = ds.Tables["FolderPathTable"];
			// The folder row is added before the archive is opened and removed again if opening
			// fails.
			DataRow newFolderRow = folderPathTable.NewRow();
			newFolderRow["FolderPathId"] = this.m_lastFolderPathId++;
			newFolderRow["FolderPath"] = fullArchivePath;
			newFolderRow["FileStoreType"] = FileStoreType.Archive;
			folderPathTable.Rows.Add(newFolderRow);

			DataTable filePathTable = ds.Tables["FilePathTable"];
			DataTable fileInfoTable = ds.Tables["FileInfoTable"];

			// アーカイグ処理中なら待機
			while (archiver.GetRunning())
			{
				// Polls every 200 ms with no timeout, so this call blocks for as long as the
				// archiver reports it is running.
				Thread.Sleep(200);
			}

			// アーカイブを開く
			IntPtr handle = archiver.OpenArchive(
				IntPtr.Zero,
				fullArchivePath,
				Archiver.OpenMode.Contents);
			if (handle == IntPtr.Zero)
			{
				folderPathTable.Rows.Remove(newFolderRow);
				return false;
			}

			// FindFirst and FindNext return 0 while an entry was found; an archive with no entries
			// still returns true, leaving only its folder row.
			if (archiver.FindFirst(handle, "*.*", IntPtr.Zero) == 0)
			{
				do
				{
					// ファイル名を取得
					StringBuilder fileName = new StringBuilder(1024);
					archiver.GetFileName(handle, fileName, fileName.Capacity);
					// Archive entries may use '/' separators; converting a copy to '\\' lets them
					// match relative paths from normal folders.
					StringBuilder relativePath = new StringBuilder(fileName.ToString()).Replace('/', '\\');
					while (relativePath[0] == '\\')
					{
						relativePath.Remove(0, 1);
					}
					// A trailing separator marks a directory entry. In a do-while, continue jumps
					// to the FindNext condition, so the loop still advances to the next entry.
					if (relativePath[relativePath.Length - 1] == '\\')
					{
						// フォルダ要素はスキップ
						continue;
					}

					// ファイルパスを登録
					DataView filePathView = new DataView(
						filePathTable,
						string.Format("FilePath = '{0}'", relativePath.ToString().Replace("'", "''")),
						"FilePathId",
						DataViewRowState.CurrentRows);

					DataRow newFilePathRow;
					if (filePathView.Count > 0)
					{
						newFilePathRow = filePathView[0].Row;
					}
					else
					{
						newFilePathRow = filePathTable.NewRow();
						newFilePathRow["FilePathId"] = this.m_lastFilePathId++;
						newFilePathRow["FilePath"] = relativePath.ToString();
						filePathTable.Rows.Add(newFilePathRow);
					}

					// サイズ、日付取得
					long fileSize = archiver.GetOriginalSize(handle);
					long fileCreateTime = archiver.GetCreateTime(handle);
					long fileWriteTime = archiver.GetWriteTime(handle);

					// 世界時で作られているので現地時間に変換
					DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0);
					// Archive times are seconds since the Unix epoch in UTC; e.g. 86400 gives one
					// day after baseTime. Because baseTime has unspecified kind, ToLocalTime below
					// treats it as UTC and shifts it to the local zone.
					DateTime fileCreate = baseTime.AddSeconds(fileCreateTime);
					DateTime fileWrite = baseTime.AddSeconds(fileWriteTime);

					// ファイル情報を登録
					DataRow newFileInfoRow = fileInfoTable.NewRow();
					newFileInfoRow["FilePathId"] = newFilePathRow["FilePathId"];
					newFileInfoRow["FolderPathId"] = newFolderRow["FolderPathId"];
					newFileInfoRow["FileStoreType"] = FileStoreType.Archive;
					// Stores the entry name as the archive reports it, not the normalized relative
					// path, because GetFileFullNameList passes this value to Extract.
					newFileInfoRow["FilePath"] = fileName;
					newFileInfoRow["FileSize"] = fileSize;
					newFileInfoRow["CreationTime"] = fileCreate.ToLocalTime();
					newFileInfoRow["LastWriteTime"] = fileWrite.ToLocalTime();
					fileInfoTable.Rows.Add(newFileInfoRow);
				} while (archiver.FindNext(handle, IntPtr.Zero) == 0);
			}

			// アーカイブを閉
			archiver.CloseArchive(handle);

			return true;
		}

		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// DataSetから指定フォルダ情報を削除
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// <param name="folderPath">フォルダパス</param>
		/// 
		/// --------------------------------------------------------------------
		public bool RemoveFolder(DataSet ds, string folderPath)
		{
			string fullFolderPath = Path.GetFullPath(folderPath);
			// Folders and archives are matched the same way, since both store their GetFullPath
			// result.
			DataView folderView = new DataView(
				ds.Tables["FolderPathTable"],
				string.Format("FolderPath = '{0}'", fullFolderPath.Replace("'", "''")),
				"FolderPathId",
				DataViewRowState.CurrentRows);

			if (folderView.Count <= 0)
			{
				return false;
			}

			// With a match found and at most one folder row, that row must be the match, so all
			// three tables are cleared outright.
			if (ds.Tables["FolderPathTable"].Rows.Count <= 1)
			{
				ds.Tables["FolderPathTable"].Clear();
				ds.Tables["FilePathTable"].Clear();
				ds.Tables["FileInfoTable"].Clear();
				return true;
			}

			// 削除対象のフォルダ行
			DataRow folderRow = folderView[0].Row;

			// ファイル情報テーブル削除
			DataTable fileInfoTable = ds.Tables["FileInfoTable"];
			// Iterates backwards because Delete on a row in the Added state removes it from the
			// collection at once, which would shift the indices of later rows.
			for (int i = fileInfoTable.Rows.Count - 1; i >= 0; i--)
			{
				DataRow row = fileInfoTable.Rows[i];
				if ((int)(row["FolderPathId"]) == (int)(folderRow["FolderPathId"]))
				{
					row.Delete();
				}
			}

			// フォルダテーブル削除
			folderRow.Delete();

			// パステーブル削除
			DataTable filePathTable = ds.Tables["FilePathTable"];
			// A path row is removed only when no current FileInfo row still uses its ID;
			// CurrentRows excludes the rows just deleted, and paths shared with other sources
			// stay.
			for (int i = filePathTable.Rows.Count - 1; i >= 0; i--)
			{
				DataRow removeRow = filePathTable.Rows[i];
				DataView fileInfoView = new DataView(ds.Tables["FileInfoTable"],
					string.Format("FilePathId = {0}", removeRow["FilePathId"]),
					"FilePathId, FolderPathId",
					DataViewRowState.CurrentRows);

				if (fileInfoView.Count == 0)
				{
					removeRow.Delete();
				}
			}

			return true;
		}

		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// DataSetから全てのフォルダ情報を削除
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// 
		/// --------------------------------------------------------------------
		public bool RemoveAllFolder(DataSet ds)
		{
			// The ID counters are not reset here, so new IDs keep growing until InitDataSet runs
			// again.
			ds.Tables["FolderPathTable"].Clear();
			ds.Tables["FilePathTable"].Clear();
			ds.Tables["FileInfoTable"].Clear();
			return true;
		}

		/// --------------------------------------------------------------------
		/// 
		/// <summary>
		/// 指定のファイル名がDataSetに存在するフォルダ内のファイルのフルパスのリストを得る
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// <param name="filePath">ファイルの相対パス</param>
		/// <param name="folderList">対象とするフォルダIDのリスト(null=全て)</param>
		/// 
		/// <returns>ファイルフルパスのリスト</returns>
		/// 
		/// --------------------------------------------------------------------
		public string[] GetFileFullNameList(DataSet ds, string filePath, int[] folderList)
		{
			// Returns null when the path is unknown or has no file rows, but an empty array when
			// rows exist and all are filtered out or fail extraction.
			ArrayList resultFileList = new ArrayList();

			// ファイルパスを検索
			DataView filePathView = new DataView(
				ds.Tables["FilePathTable"],
				string.Format("FilePath = '{0}'", filePath == null ? null : filePath.Replace("'", "''")),
				"FilePath",
				DataViewRowState.CurrentRows);

			if (filePathView.Count == 0)
			{
				return null;
			}
			DataRow filePathRow = filePathView[0].Row;

			// フォルダのパスを取得
			DataView fileInfoView = new DataView(
				ds.Tables["FileInfoTable"],
				string.Format("FilePathId = {0}", filePathRow["FilePathId"]),
				"FilePathId, FolderPathId",
				DataViewRowState.CurrentRows);

			if (fileInfoView.Count == 0)
			{
				return null;
			}
			foreach (DataRowView rowView in fileInfoView)
			{
				DataRow fileInfoRow = rowView.Row;

				// 無効な行はスキップ
				if (folderList != null &&
					Array.BinarySearch(folderList, (int)(fileInfoRow["FolderPathId"])) < 0)
				{
					// Reached when folderList is given and lacks this row's folder ID.
					// BinarySearch needs folderList sorted ascending; a null list keeps every
					// folder.
					continue;
				}

				DataView folderPathView = new DataView(
					ds.Tables["FolderPathTable"],
					string.Format("FolderPathId = {0}", fileInfoRow["FolderPathId"]),
					"",
					DataViewRowState.CurrentRows);

				DataRow folderPathRow = folderPathView[0].Row;

				string result = "";
				// The stored enum is compared as int to choose between returning the path directly
				// and extracting from the archive.
				if ((int)fileInfoRow["FileStoreType"] == (int)FileStoreType.Normal)
				{
					result = fileInfoRow["FilePath"].ToString();
					resultFileList.Add(result);
				}
				else
				{
					// アーカイブから抜き出し
					ArchiveExtractor extractor = new ArchiveExtractor(folderPathRow["FolderPath"].ToString());
					// Each archive gets its own Folder<ID> subfolder, emptied before every
					// extraction, so a path returned earlier for the same archive is gone after
					// the next extraction from it.
					string extractFolderPath = Path.Combine(
						this.m_extractFolderPath, String.Format(
						"Folder{0}",
						folderPathRow["FolderPathId"]));

					if (Directory.Exists(extractFolderPath))
					{
						Directory.Delete(extractFolderPath, true);
					}
					Directory.CreateDirectory(extractFolderPath);

					// Extract receives the raw entry name stored by AddArchive; on failure the
					// subfolder is removed and this entry is left out of the result.
					if (!extractor.Extract(extractFolderPath, fileInfoRow["FilePath"].ToString()))
					{
						Directory.Delete(extractFolderPath, true);
						continue;
					}

					// The expected file is the subfolder plus only the last part of the relative
					// path; e.g. sub\x.txt in archive ID 2 gives <extract folder>\Folder2\x.txt. A
					// missing file drops the entry.
					result = Path.Combine(
						extractFolderPath,
						Path.GetFileName(filePathRow["FilePath"].ToString().Replace('\\', Path.DirectorySeparatorChar)));

					if (!File.Exists(result))
					{
						Directory.Delete(extractFolderPath, true);
						continue;
					}

					resultFileList.Add(result);
				}
			}

			return (string[])(resultFileList.ToArray(typeof(string)));
		}
		#endregion

		#region "フォルダスキャン用クラス"
		/// <summary>
		/// Collects files recursively into m_fileInfos; the list is cleared at the start of each
		/// GetFileInfos call, so results of an earlier scan are discarded.
		/// </summary>
		class FolderScanner
		{
			private ArrayList m_fileInfos = new ArrayList();


			/// --------------------------------------------------------------------
			/// 
			/// <summary>
			/// フォルダ以下にある全てのファイルを検索取得する
			/// </summary>
			/// <param name="folderPath">ファルーフパス</param>
			/// <returns>ファイル情報(null=1件もみつからなかった)</returns>
			/// 
			/// --------------------------------------------------------------------
			public FileInfo[] GetFileInfos(string folderPath)
			{
				// オブジェクトリセット
				m_fileInfos.Clear();

				ScanFolder(folderPath);

				// 数が0なら終わり
				if (m_fileInfos.Count == 0)
				{
					// Null rather than an empty array; AddFolder checks for both.
					return null;
				}

				FileInfo[] infos = new FileInfo[m_fileInfos.Count];
				for (int i = 0; i < m_fileInfos.Count; i++)
				{
					infos[i] = (FileInfo)m_fileInfos[i];
				}

				return infos;
			}

			private void ScanFolder(string folderPath)
			{
				// Depth-first: files of subfolders are added before the files of the folder
				// itself. A folder that cannot be read makes GetDirectories or GetFiles throw,
				// which ends the whole scan.
				DirectoryInfo currentFolder = new DirectoryInfo(folderPath);
				DirectoryInfo[] currentDirs = currentFolder.GetDirectories();
				FileInfo[] currentFiles = currentFolder.GetFiles();

				// 現在のフォルダの子フォルダをスキャン
				for (int i = 0; i < currentDirs.Length; i++)
				{
					this.ScanFolder(currentDirs[i].FullName);
				}

				// 現在のフォルダのファイルをスキャン
				for (int i = 0; i < currentFiles.Length; i++)
				{
					this.m_fileInfos.Add(currentFiles[i]);
				}
			}
		}
		#endregion
	}
}
