/*
 * Main window of a folder comparison tool. The user opens several folders or archive files, and
 * DiffDataManager records their listings in one shared DataSet. The list view shows one row per
 * relative file path and one column per opened folder. Opening and closing, whether from the menus
 * or by drag and drop, first change the DataSet and then rebuild the list view and the Close
 * submenu, so both always follow the current tables. Each cell compares a folder's timestamp and
 * size with the previous folder that has the file, and ExportDiffList writes the same comparison
 * through DiffExporter. ConfigManager and DiffDataManager are created in the Load handler, so
 * nothing that uses them may run before the form loads.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

namespace Norvitix
{
	/// <summary>
	/// メインフォーム
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds the diff tool path and options, the extension patterns and their colors, the
		/// default double-click action and the saved window bounds. It is created in
		/// OnMainFormLoad.
		/// </summary>
		private ConfigManager m_configManager = null;
		/// <summary>
		/// Created in OnMainFormLoad. It adds and removes folders in m_diffDataSet and resolves
		/// full paths for the diff tool.
		/// </summary>
		private DiffDataManager m_diffDataManager = null;
		/// <summary>
		/// Created by the designer code and prepared by DiffDataManager.InitDataSet. Its tables
		/// FilePathTable, FolderPathTable and FileInfoTable are read here by name, and
		/// FileInfoTable is searched by the key pair (FilePathId, FolderPathId).
		/// </summary>
		private DataSet m_diffDataSet = null;

		// 画面構成
		private System.Windows.Forms.MainMenu m_mainMenu = null;
		private System.Windows.Forms.MenuItem m_fileMenuItems = null;
		private System.Windows.Forms.MenuItem m_fileOpenMenuItem = null;
		private System.Windows.Forms.MenuItem m_fileOpenFolderMenuItem = null;
		private System.Windows.Forms.MenuItem m_fileOpenArchiveMenuItem = null;
		private System.Windows.Forms.MenuItem m_fileCloseMenuItem = null;
		private System.Windows.Forms.MenuItem m_fileCloseAllMenuItem = null;
		private System.Windows.Forms.MenuItem m_fileDelimiterMenuItem1 = null;
		private System.Windows.Forms.MenuItem m_fileSaveAsMenuItem = null;
		private System.Windows.Forms.MenuItem m_fileDelimiterMenuItem2 = null;
		private System.Windows.Forms.MenuItem m_fileExitMenuItem = null;
		private System.Windows.Forms.MenuItem m_editMenuItems = null;
		private System.Windows.Forms.MenuItem m_viewMenuItems = null;
		private System.Windows.Forms.MenuItem m_viewDetailMenuItem = null;
		private System.Windows.Forms.MenuItem m_toolMenuItems = null;
		private System.Windows.Forms.MenuItem m_toolDiffMenuItem = null;
		private System.Windows.Forms.MenuItem m_toolDelimiterMenuItem1 = null;
		private System.Windows.Forms.MenuItem m_toolOptionMenuItem = null;
		private System.Windows.Forms.MenuItem m_helpMenuItems = null;
		private System.Windows.Forms.MenuItem m_helpAboutMenuItem = null;
		private System.Windows.Forms.ContextMenu m_contextMenu = null;
		private System.Windows.Forms.MenuItem m_popupDetailMenuItem = null;
		private System.Windows.Forms.MenuItem m_popupDiffMenuItem = null;
		private System.Windows.Forms.ImageList m_statusImageList;
		private System.Windows.Forms.ListView m_diffListView;
		private System.Windows.Forms.StatusBar m_statusBar;
		private System.Windows.Forms.FolderBrowserDialog m_folderBrowserDialog;
		private System.Windows.Forms.OpenFileDialog m_openFileDialog;
		private System.Windows.Forms.SaveFileDialog m_saveFileDialog;
		
		// 動的に生成したファイルを閉じるメニューの配列を保持する
		private System.Windows.Forms.MenuItem[] m_fileCloseListMenuItem = null;

		/// <summary>
		/// メインフォームのコンストラクタ
		/// </summary>
		public MainForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// ステータスイメージの読み込み
			System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
			// The bitmaps are added in this order so that image indexes 0, 1 and 2 match the
			// diffStatus values that SetDiffListView stores in StateImageIndex.
			Stream resourcesStream0 = asm.GetManifestResourceStream("Norvitix.DiffStatus0.bmp");
			Stream resourcesStream1 = asm.GetManifestResourceStream("Norvitix.DiffStatus1.bmp");
			Stream resourcesStream2 = asm.GetManifestResourceStream("Norvitix.DiffStatus2.bmp");
			m_statusImageList.Images.Add(new Bitmap(resourcesStream0));
			m_statusImageList.Images.Add(new Bitmap(resourcesStream1));
			m_statusImageList.Images.Add(new Bitmap(resourcesStream2));
		}

		/// <summary>
		/// アプリケーションのメインエントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Visual styles are turned on before the first form is created so they apply to its
			// controls.
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}

		/// <summary>
		/// リソースの後始末を行います。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}

				m_configManager.Dispose();

				m_diffDataManager.Dispose();
			
				if(m_fileCloseListMenuItem != null)
				{
					for(int i = 0; i < m_fileCloseListMenuItem.Length; i++)
					{
						m_fileCloseListMenuItem[i].Dispose();
					}
				}

			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// 設定情報管理クラスをプロパティとして取得します。
		/// </summary>
		public ConfigManager ConfigManager
		{
			get
			{
				return m_configManager;
			}
		}

		/// <summary>
		/// フォルダ差分管理クラスをプロパティとして取得します。
		/// </summary>
		public DiffDataManager DiffDataManager
		{
			get
			{
				return m_diffDataManager;
			}
		}
		
		/// <summary>
		/// フォルダ差分データセットをプロパティとして取得します。
		/// </summary>
		public DataSet DiffDataSet
		{
			get
			{
				return m_diffDataSet;
			}
		}
		
		/// <summary>
		/// 比較ツールが設定されている場合は真を返します。
		/// それ以外は偽を返します。
		/// </summary>
		public bool HasDiffTool
		{
			get
			{
				// Only checks that a path is configured. ExecuteDiff separately checks that the
				// file exists.
				return (m_configManager.DiffToolPath != null);
			}
		}

		/// <summary>
		/// フォルダ/書庫ファイルを開きます。
		/// </summary>
		public void OpenFolder(params string[] folderPaths)
		{
			// The wait cursor is set because the whole open runs synchronously on the UI thread.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			m_statusBar.Text = "フォルダ/書庫ファイル オープン中...";
			
			// Every path is added to the DataSet first. The list and the Close submenu are then
			// rebuilt once, so opening three folders costs one rebuild.
			foreach(string folderPath in folderPaths)
			{
				m_diffDataManager.AddFolder(m_diffDataSet, folderPath);
			}
		
			SetDiffListView();
			SetMenuItem();

			string message = string.Format("{0}個のファイル", m_diffListView.Items.Count);
			m_statusBar.Text = message;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// フォルダ/書庫ファイルを閉じます。
		/// </summary>
		public void CloseFolder(params string[] folderPaths)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			m_statusBar.Text = "フォルダ/書庫ファイル クローズ中...";
			
			foreach(string folderPath in folderPaths)
			{
				// The path must equal a stored FolderPath value. OnFileCloseMenuItemClick recovers
				// that value from the menu text that SetMenuItem builds.
				m_diffDataManager.RemoveFolder(m_diffDataSet, folderPath);
			}
		
			SetDiffListView();
			SetMenuItem();

			string message = string.Format("{0}個のファイル", m_diffListView.Items.Count);
			m_statusBar.Text = message;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// フォルダ/書庫ファイルを全て閉じます。
		/// </summary>
		public void CloseAllFolder()
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			m_statusBar.Text = "フォルダ/書庫ファイル クローズ中...";
			
			// Removes every folder. The rebuild that follows then takes the empty branch and shows
			// the empty grey view.
			m_diffDataManager.RemoveAllFolder(m_diffDataSet);
			SetDiffListView();
			SetMenuItem();

			string message = string.Format("{0}個のファイル", m_diffListView.Items.Count);
			m_statusBar.Text = message;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// ファイルの詳細情報を表示します。
		/// </summary>
		public void ViewFileDetail(string filePath)
		{
			// Opens the detail window as a modal dialog, so the call returns only after it closes.
			DetailForm detailForm = new DetailForm(this, filePath);
			detailForm.ShowDialog();
		}

		/// <summary>
		/// ファイル比較ツールを実行します。
		/// </summary>
		public void ExecuteDiff(string filePath)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			m_statusBar.Text = "ファイル比較ツール 起動中...";

			// Collects the full names of this relative path across the opened folders. The tool is
			// launched only when at least one name comes back.
			string[] fileFullNameList = m_diffDataManager.GetFileFullNameList(m_diffDataSet, filePath, null);
			if(fileFullNameList != null && fileFullNameList.Length > 0)
			{
				ExecuteDiff(filePath, fileFullNameList);
			}
	
			string message = string.Format("{0}個のファイル", m_diffListView.Items.Count);
			m_statusBar.Text = message;
		}

		/// <summary>
		/// ファイル比較ツールを実行します。
		/// </summary>
		public void ExecuteDiff(string filePath, string[] folderList)
		{
			// The configured tool must exist on disk, not just be set. HasDiffTool alone does not
			// check this.
			if(m_configManager.DiffToolPath == null || File.Exists(m_configManager.DiffToolPath) == false)
			{
				MessageBox.Show(
					this,
					"ファイル比較ツールが設定されていないか見つかりません。",
					"比較ツール実行中... - Norvitix",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}

			// The supported pattern is checked first, so a file matching both patterns runs
			// without a prompt. A file matching only the unsupported pattern gets a warning
			// prompt, and any other file gets a question prompt. Any answer other than OK stops
			// the launch.
			if(m_configManager.DiffSupportExtension != null && m_configManager.DiffSupportExtension.IsMatch(filePath))
			{
				// 対応拡張子有り
			}
			else if(m_configManager.DiffNotSupportExtension != null && m_configManager.DiffNotSupportExtension.IsMatch(filePath))
			{
				DialogResult result = MessageBox.Show(this, "このファイルはファイル比較ツールで表示できません。\n実行してもよろしいですか ?", "比較ツールの実行確認 - Norvitix", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
				if(result != System.Windows.Forms.DialogResult.OK) return;
			}
			else
			{
				DialogResult result = MessageBox.Show(this, "このファイルはファイル比較ツールで表示できないかもしれません。\n実行してもよろしいですか ?", "比較ツールの実行確認 - Norvitix", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if(result != System.Windows.Forms.DialogResult.OK) return;
			}

			// Builds the command line: the configured option first, then each non-empty path
			// wrapped in double quotes and separated by spaces. With option /x and the list
			// {"C:\a\f.txt", "", "D:\b\f.txt"}, the arguments become /x "C:\a\f.txt" "D:\b\f.txt".
			StringBuilder args = new StringBuilder();
			if(m_configManager.DiffToolOption != null)
			{
				args.Append(m_configManager.DiffToolOption);
			}
			foreach(string folder in folderList)
			{
				if(folder.Length >= 1)
				{
					if(args.Length > 0) args.Append(" ");
					args.Append("\"");
					args.Append(folder);
					args.Append("\"");
				}
			}

			// Process.Start can return null when no new process was started; that case shows the
			// same error dialog. Otherwise the handle is released at once, and the tool keeps
			// running without being waited on.
			Process ps = Process.Start(m_configManager.DiffToolPath, args.ToString());
			if(ps == null)
			{
				MessageBox.Show(
					this,
					"ファイル比較ツールが設定されていないか見つかりません。",
					"比較ツール実行中... - Norvitix",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			else
			{
				ps.Dispose();
			}
		}

		/// <summary>
		/// ファイル差分一覧のリストビューを更新します。
		/// </summary>
		private void SetDiffListView()
		{
			// Remembers the position of the selected row, not the file it holds. After the
			// rebuild, the row at that index is selected again if it still exists. With no
			// previous selection, index 0 is selected whenever there are rows.
			int selectedIndex = 0;
			if(m_diffListView.SelectedIndices.Count > 0)
			{
				selectedIndex = m_diffListView.SelectedIndices[0];
				m_diffListView.Items[selectedIndex].Selected = false;
			}

			// The sorter is dropped so rows stay in the DataView's FilePath order as they are
			// added. The next header click therefore starts a fresh ascending sort.
			m_diffListView.ListViewItemSorter = null;
			m_diffListView.Clear();

			// Files are ordered by FilePath and folders by FolderPathId, and the folder order
			// decides the column order. Clear also removed the columns, so they are added again
			// below.
			DataView filePathTable = new DataView(m_diffDataSet.Tables["FilePathTable"], "", "FilePath", DataViewRowState.CurrentRows);
			DataView folderPathTable = new DataView(m_diffDataSet.Tables["FolderPathTable"], "", "FolderPathId", DataViewRowState.CurrentRows);
			// With no files or no folders, the view switches to the large-icon, grey-background
			// empty look and gets no columns.
			if(filePathTable.Count < 1 || folderPathTable.Count < 1)
			{
				m_diffListView.View = View.LargeIcon;
				m_diffListView.BackColor = System.Drawing.SystemColors.AppWorkspace;
				return;
			}
			m_diffListView.View = View.Details;
			m_diffListView.BackColor = System.Drawing.SystemColors.Window;
			// Column 0 holds the relative path. Each folder column is labelled with its number and
			// last path element, and plain folders get a trailing backslash: the third folder
			// C:\work\src becomes "3: src\".
			m_diffListView.Columns.Add("名前", -1, HorizontalAlignment.Left);

			for(int i = 0; i < folderPathTable.Count; i++)
			{
				DataRowView folderPathRow = folderPathTable[i];
				StringBuilder folderPath = new StringBuilder();
				folderPath.AppendFormat("{0}: ", i + 1);
				string basePath = folderPathRow["FolderPath"].ToString();
				folderPath.Append(Path.GetFileName(basePath));
				switch((DiffDataManager.FileStoreType)folderPathRow["FileStoreType"])
				{
					case DiffDataManager.FileStoreType.Normal:
						folderPath.Append("\\");
						break;
					case DiffDataManager.FileStoreType.Archive:
						// nothing
						break;
				}

				m_diffListView.Columns.Add(folderPath.ToString(), -1, HorizontalAlignment.Left);
			}

			DataTable fileInfoTable = m_diffDataSet.Tables["FileInfoTable"];

			foreach(DataRowView filePathRow in filePathTable)
			{
				string filePath = filePathRow["FilePath"].ToString();

				ListViewItem item = m_diffListView.Items.Add(filePath);

				// The supported pattern is tested first, so a path matching both patterns gets the
				// supported color.
				if(m_configManager.DiffSupportExtension != null && m_configManager.DiffSupportExtension.IsMatch(filePath))
				{
					item.ForeColor = m_configManager.DiffSupportExtensionColor;
				}
				else if(m_configManager.DiffNotSupportExtension != null && m_configManager.DiffNotSupportExtension.IsMatch(filePath))
				{
					item.ForeColor = m_configManager.DiffNotSupportExtensionColor;
				}
				else
				{
					item.ForeColor = m_configManager.DefaultColor;
				}

				// Once the state is New it stays New. It only becomes Modified while it is still None.
				// A missing copy therefore outranks a timestamp or size difference anywhere in the row.
				int diffStatus = (int)eCompareStatus.None; // 差分状態(0:なし 1:相違 2:欠損)
				// This is the previous folder's row for this file, or null when that folder lacks
				// the file or no folder has been visited yet. Each folder is compared only with
				// its immediate predecessor.
				DataRow prevFileInfoRow = null;
				for(int j = 0; j < folderPathTable.Count; j++)
				{
					DataRowView folderPathRow = folderPathTable[j];

					object[] findPath = {filePathRow["FilePathId"], folderPathRow["FolderPathId"]};
					DataRow fileInfoRow = fileInfoTable.Rows.Find(findPath);

					StringBuilder state = new StringBuilder();
					// A missing copy shows "-" only when the previous folder had the file, and is
					// blank otherwise, including in the first folder.
					if(fileInfoRow == null)
					{
						if(prevFileInfoRow == null)
						{
							state.Append("");
						}
						else
						{
							state.Append("-");
						}
						diffStatus = (int)eCompareStatus.New;
						prevFileInfoRow = null;
					}
					else
					{
						// The first folder shows only the bare timestamp. Later folders show a
						// one-character marker, a space, and the timestamp. DiffItemComparer
						// depends on this exact layout.
						DateTime ti = (DateTime)fileInfoRow["LastWriteTime"];

						if(j < 1)
						{
							state.Append(ti.ToString());
						}
						else
						{
							if(prevFileInfoRow == null)
							{
								// The file reappears after a folder that lacked it, so this cell
								// shows "+" and the row counts as missing.
								state.Append("+");
								diffStatus = (int)eCompareStatus.New;
							}
							else
							{
								DateTime prevTi = (DateTime)prevFileInfoRow["LastWriteTime"];

								TimeSpan diffTi = ti.Subtract(prevTi);
								// Times less than one second apart count as equal, and then the
								// sizes decide between "=" and "?". With 10:00:00.0 and
								// 10:00:00.6, both 100 bytes, the cell shows "=". A later time
								// shows "<", meaning this copy is newer than the previous one, and
								// an earlier time shows ">".
								if(Math.Abs(diffTi.TotalSeconds) < 1)
								{
									if((long)prevFileInfoRow["FileSize"] == (long)fileInfoRow["FileSize"])
									{
										state.Append("=");
									}
									else
									{
										state.Append("?");
										if(diffStatus == (int)eCompareStatus.None) diffStatus = (int)eCompareStatus.Modified;
									}
								}
								else if(diffTi.TotalSeconds > 0)
								{
									state.Append("<");
									if(diffStatus == (int)eCompareStatus.None) diffStatus = (int)eCompareStatus.Modified;
								}
								else
								{
									state.Append(">");
									if(diffStatus == (int)eCompareStatus.None) diffStatus = (int)eCompareStatus.Modified;
								}
							}

							state.Append(" ");
							state.Append(ti.ToString());
						}

						prevFileInfoRow = fileInfoRow;
					}

					item.SubItems.Add(state.ToString());
				}

				// Indexes into m_statusImageList, which was loaded in the same 0, 1, 2 order.
				item.StateImageIndex = diffStatus;
			}

			// A width of -1 fits each column to its widest item. Column 0 also draws the state
			// image, so it gets two font heights extra: a 12-pixel font adds 24 pixels.
			for(int i = 0; i < m_diffListView.Columns.Count; i++)
			{
				m_diffListView.Columns[i].Width = -1;
			}
			m_diffListView.Columns[0].Width += m_diffListView.Font.Height * 2;

			// The rebuilt list may have fewer rows, so the old index is reused only when it is
			// still in range.
			if(selectedIndex < m_diffListView.Items.Count)
			{
				m_diffListView.Items[selectedIndex].Selected = true;
			}
		}

		/// <summary>
		/// メニューを更新します。
		/// </summary>
		private void SetMenuItem()
		{
			// Rebuilds the Close submenu from FolderPathTable. Each entry reads "n: full path",
			// and all entries share OnFileCloseMenuItemClick.
			m_fileCloseMenuItem.MenuItems.Clear();

			DataView folderPathTable = new DataView(m_diffDataSet.Tables["FolderPathTable"], "", "FolderPathId", DataViewRowState.CurrentRows);
			// Close and Close All are enabled only while at least one folder is open.
			if(folderPathTable.Count < 1)
			{
				m_fileCloseMenuItem.Enabled = false;
				m_fileCloseAllMenuItem.Enabled = false;
				return;
			}
			m_fileCloseMenuItem.Enabled = true;
			for(int i = 0; i < folderPathTable.Count; i++)
			{
				DataRowView folderPathRow = folderPathTable[i];
				StringBuilder folderPath = new StringBuilder();
				folderPath.AppendFormat("{0}: ", i + 1);
				folderPath.Append(folderPathRow["FolderPath"].ToString());

				MenuItem item = new MenuItem(folderPath.ToString(), new EventHandler(this.OnFileCloseMenuItemClick));
				m_fileCloseMenuItem.MenuItems.Add(item);
			}
			m_fileCloseAllMenuItem.Enabled = true;
		}

		/// <summary>
		/// 差分情報をファイルに出力します。
		/// </summary>
		private void ExportDiffList(string exportFile)
		{
			// Returns before the wait cursor is set when the name is empty or there is nothing to
			// export, so nothing is written.
			if(exportFile.Length < 1) return;

			DataView filePathTable = new DataView(m_diffDataSet.Tables["FilePathTable"], "", "FilePath", DataViewRowState.CurrentRows);
			DataView folderPathTable = new DataView(m_diffDataSet.Tables["FolderPathTable"], "", "FolderPathId", DataViewRowState.CurrentRows);
			if(filePathTable.Count < 1 || folderPathTable.Count < 1)
				return;
	
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			m_statusBar.Text = "差分ファイル 保存中...";

			// The exporter is chosen from the file name. The calls must follow this order:
			// OpenFile, then OpenLine, SetField and CloseLine for each line, then CloseFile.
			DiffExporter diffExporter = DiffExporter.CreateDiffExporter(exportFile);
			diffExporter.OpenFile(exportFile);
			// Each line has a status field, a file field, one timestamp field per folder, and a
			// comparison field between each pair of adjacent folders. For three folders that is
			// 3*2-1+2 = 7 fields: 0 status, 1 file, 2 folder 1, 3 state, 4 folder 2, 5 state, 6
			// folder 3.
			diffExporter.OpenLine(folderPathTable.Count * 2 - 1 + 2);
			
			diffExporter.SetField(0, "[状態]");
			diffExporter.SetField(1, "[ファイル]");
			for(int i = 0; i < folderPathTable.Count; i++)
			{
				DataRowView folderPathRow = folderPathTable[i];
				StringBuilder folderPath = new StringBuilder();
				string basePath = folderPathRow["FolderPath"].ToString();
				folderPath.Append(Path.GetFileName(basePath));
				switch((DiffDataManager.FileStoreType)folderPathRow["FileStoreType"])
				{
					case DiffDataManager.FileStoreType.Normal:
						folderPath.Append("\\");
						break;
					case DiffDataManager.FileStoreType.Archive:
						// nothing
						break;
				}
				
				// Folder i's name goes to field 2i+2, and the arrow header for the comparison
				// before it goes to field 2i+1. The first folder has no comparison field.
				if(i > 0) diffExporter.SetField(i * 2 - 1 + 2, "[→]");
				diffExporter.SetField(i * 2 - 1 + 3, folderPath.ToString());
			}
			diffExporter.CloseLine();
			
			DataTable fileInfoTable = m_diffDataSet.Tables["FileInfoTable"];

			foreach(DataRowView filePathRow in filePathTable)
			{
				string filePath = filePathRow["FilePath"].ToString();

				diffExporter.OpenLine(folderPathTable.Count * 2 - 1 + 2);
				diffExporter.SetField(1, filePath);
				
				// Follows the same precedence as the list view. A missing copy anywhere sets 欠損あり,
				// which overrides 相違あり; 相違あり is set only while the summary is still empty. It is
				// written to field 0 after all folders are seen.
				string diffSummary = "";	// 状態(欠損あり 相違あり)
				DataRow prevFileInfoRow = null;
				for(int j = 0; j < folderPathTable.Count; j++)
				{
					DataRowView folderPathRow = folderPathTable[j];

					object[] findPath = {filePathRow["FilePathId"], folderPathRow["FolderPathId"]};
					DataRow fileInfoRow = fileInfoTable.Rows.Find(findPath);

					string state = ""; // 差分状態(追加 削除 同じ 不明 更新 遡行)
					string ti = ""; // タイムスタンプ
					if(fileInfoRow == null)
					{
						if(prevFileInfoRow == null)
						{
							state = "";
						}
						else
						{
							// 削除 appears only when the previous folder had the file. A missing
							// copy leaves its own timestamp field empty.
							state = "削除";
						}
						diffSummary = "欠損あり";
						prevFileInfoRow = null;
					}
					else
					{
						DateTime dt = (DateTime)fileInfoRow["LastWriteTime"];

						if(j < 1)
						{
							state = "追加";
							ti = dt.ToString();
						}
						else 
						{
							if(prevFileInfoRow == null)
							{
								state = "追加";
								diffSummary = "欠損あり";
							}
							else
							{
								DateTime prevDt = (DateTime)prevFileInfoRow["LastWriteTime"];

								TimeSpan diffDt = dt.Subtract(prevDt);
								// Uses the same one-second and size rules as the list view. 同じ,
								// 不明, 更新 and 遡行 correspond to "=", "?", "<" and ">".
								if(Math.Abs(diffDt.TotalSeconds) < 1)
								{
									if((long)prevFileInfoRow["FileSize"] == (long)fileInfoRow["FileSize"])
									{
										state = "同じ";
									}
									else
									{
										state = "不明";
										if(diffSummary == "") diffSummary = "相違あり";
									}
								}
								else if(diffDt.TotalSeconds > 0)
								{
									state = "更新";
									if(diffSummary == "") diffSummary = "相違あり";
								}
								else
								{
									state = "遡行";
									if(diffSummary == "") diffSummary = "相違あり";
								}
							}
							ti = dt.ToString();
						}

						prevFileInfoRow = fileInfoRow;
					}

					// The first folder has no comparison field, so only its timestamp is written.
					if(j > 0)
					{
						diffExporter.SetField(j * 2 - 1 + 2, state);
					}
					diffExporter.SetField(j * 2 - 1 + 3, ti);
				}

				diffExporter.SetField(0, diffSummary);
				diffExporter.CloseLine();
			}
			
			diffExporter.CloseFile();

			string message = string.Format("{0}個のファイル", m_diffListView.Items.Count);
			m_statusBar.Text = message;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}
		
		#region ListViewItemのソート

		/// <summary>
		/// Sorts list rows by one column. A new instance is created on every header click from the
		/// previous sorter: clicking the same column again flips the direction, and clicking a
		/// different column, or having no previous comparer, starts ascending.
		/// </summary>
		private class DiffItemComparer : System.Collections.IComparer
		{
			private int m_col;
			private int m_dir;

			public DiffItemComparer(int col, System.Collections.IComparer comparer)
			{
				m_col = col;
				if(comparer is DiffItemComparer)
				{
					DiffItemComparer comp = (DiffItemComparer)comparer;
					if(m_col == comp.m_col)
						m_dir = -comp.m_dir;
					else
						m_dir = 1;
				}
				else
				{
					m_dir = 1;
				}
			}

			public int Compare(object x, object y)
			{
				int ret = 0;
				
				// Reads the cell text that SetDiffListView wrote, so the parsing below must follow
				// any change to that format.
				string h1 = ((ListViewItem)x).SubItems[m_col].Text;
				string h2 = ((ListViewItem)y).SubItems[m_col].Text;
			
				switch(m_col)
				{
					// The first folder column holds a bare timestamp, parsed with the current
					// culture, the same culture ToString used to write it. An empty cell falls
					// back to a plain string comparison.
					case 1:
						if(h1.Length > 0 && h2.Length > 0)
						{
							DateTime dt1 = DateTime.Parse(h1);
							DateTime dt2 = DateTime.Parse(h2);
							ret = DateTime.Compare(dt1, dt2);
						}
						else
						{
							ret = string.Compare(h1, h2);
						}
						break;
					// The name column compares nothing here and relies on the file-name tie-break
					// below.
					case 0:
						break;
					default:
						// Later folder columns begin with a two-character marker such as "= ",
						// which Substring(2) skips. A missing cell ("" or "-") is too short to
						// parse and is compared as a string.
						if(h1.Length > 2 && h2.Length > 2)
						{
							DateTime dt1 = DateTime.Parse(h1.Substring(2));
							DateTime dt2 = DateTime.Parse(h2.Substring(2));
							ret = DateTime.Compare(dt1, dt2);
						}
						else
						{
							ret = string.Compare(h1, h2);
						}
						break;
				}

				// Ties fall back to the file name. The direction is applied afterwards, so tied
				// rows also reverse on a descending sort.
				if(ret == 0)
				{
					h1 = ((ListViewItem)x).SubItems[0].Text;
					h2 = ((ListViewItem)y).SubItems[0].Text;
					ret = string.Compare(h1, h2);
				}
				
				ret *= m_dir;
				return ret;
			}
		}

		#endregion
		
		#region Windows フォーム デザイナで生成されたコード 

		/// <summary>
		/// The container that owns the image list, which the form's Dispose releases through
		/// components.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.m_mainMenu = new System.Windows.Forms.MainMenu();
			this.m_diffDataSet = new System.Data.DataSet();
			this.m_fileMenuItems = new System.Windows.Forms.MenuItem();
			this.m_fileOpenMenuItem = new System.Windows.Forms.MenuItem();
			this.m_fileOpenFolderMenuItem = new System.Windows.Forms.MenuItem();
			this.m_fileOpenArchiveMenuItem = new System.Windows.Forms.MenuItem();
			this.m_fileCloseMenuItem = new System.Windows.Forms.MenuItem();
			this.m_fileCloseAllMenuItem = new System.Windows.Forms.MenuItem();
			this.m_fileDelimiterMenuItem1 = new System.Windows.Forms.MenuItem();
			this.m_fileSaveAsMenuItem = new System.Windows.Forms.MenuItem();
			this.m_fileDelimiterMenuItem2 = new System.Windows.Forms.MenuItem();
			this.m_fileExitMenuItem = new System.Windows.Forms.MenuItem();
			this.m_editMenuItems = new System.Windows.Forms.MenuItem();
			this.m_viewMenuItems = new System.Windows.Forms.MenuItem();
			this.m_viewDetailMenuItem = new System.Windows.Forms.MenuItem();
			this.m_toolMenuItems = new System.Windows.Forms.MenuItem();
			this.m_toolDiffMenuItem = new System.Windows.Forms.MenuItem();
			this.m_toolDelimiterMenuItem1 = new System.Windows.Forms.MenuItem();
			this.m_toolOptionMenuItem = new System.Windows.Forms.MenuItem();
			this.m_helpMenuItems = new System.Windows.Forms.MenuItem();
			this.m_helpAboutMenuItem = new System.Windows.Forms.MenuItem();
			this.m_contextMenu = new System.Windows.Forms.ContextMenu();
			this.m_popupDetailMenuItem = new System.Windows.Forms.MenuItem();
			this.m_popupDiffMenuItem = new System.Windows.Forms.MenuItem();
			this.m_statusImageList = new System.Windows.Forms.ImageList(this.components);
			this.m_diffListView = new System.Windows.Forms.ListView();
			this.m_statusBar = new System.Windows.Forms.StatusBar();
			this.m_folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.m_saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.m_diffDataSet)).BeginInit();
			this.SuspendLayout();
			// 
			// m_diffDataSet
			// 
			this.m_diffDataSet.DataSetName = "DiffData";
			this.m_diffDataSet.Locale = new System.Globalization.CultureInfo("ja-JP");
			// 
			// m_mainMenu
			// 
			this.m_mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.m_fileMenuItems,
																					   this.m_editMenuItems,
																					   this.m_viewMenuItems,
																					   this.m_toolMenuItems,
																					   this.m_helpMenuItems});
			// 
			// m_fileMenuItems
			// 
			this.m_fileMenuItems.Index = 0;
			this.m_fileMenuItems.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.m_fileOpenMenuItem,
																							this.m_fileCloseMenuItem,
																							this.m_fileCloseAllMenuItem,
																							this.m_fileDelimiterMenuItem1,
																							this.m_fileSaveAsMenuItem,
																							this.m_fileDelimiterMenuItem2,
																							this.m_fileExitMenuItem});
			this.m_fileMenuItems.Text = "ファイル(&F)";
			this.m_fileMenuItems.Popup += new System.EventHandler(this.OnFileMenuItemsPopup);
			// 
			// m_fileOpenMenuItem
			// 
			this.m_fileOpenMenuItem.Index = 0;
			this.m_fileOpenMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							   this.m_fileOpenFolderMenuItem,
																							   this.m_fileOpenArchiveMenuItem});
			this.m_fileOpenMenuItem.Text = "開く(&O)";
			// 
			// m_fileOpenFolderMenuItem
			//
			this.m_fileOpenFolderMenuItem.Index = 0;
			this.m_fileOpenFolderMenuItem.Text = "フォルダ(&F)...";
			this.m_fileOpenFolderMenuItem.Click += new System.EventHandler(this.OnFileOpenFolderMenuItemClick);
			// 
			// m_fileOpenArchiveMenuItem
			// 
			this.m_fileOpenArchiveMenuItem.Enabled = false;
			this.m_fileOpenArchiveMenuItem.Index = 1;
			this.m_fileOpenArchiveMenuItem.Text = "書庫ファイル(&A)...";
			this.m_fileOpenArchiveMenuItem.Click += new System.EventHandler(this.OnFileOpenArchiveMenuItemClick);
			// 
			// m_fileCloseMenuItem
			//
			this.m_fileCloseMenuItem.Enabled = false;
			this.m_fileCloseMenuItem.Index = 1;
			this.m_fileCloseMenuItem.Text = "閉じる(&C)";
			this.m_fileCloseMenuItem.Click += new System.EventHandler(this.OnFileCloseMenuItemClick);
			// 
			// m_fileCloseAllMenuItem
			//
			this.m_fileCloseAllMenuItem.Enabled = false;
			this.m_fileCloseAllMenuItem.Index = 2;
			this.m_fileCloseAllMenuItem.Text = "すべて閉じる(&A)";
			this.m_fileCloseAllMenuItem.Click += new System.EventHandler(this.OnFileCloseAllMenuItemClick);
			// 
			// m_fileDelimiterMenuItem1
			// 
			this.m_fileDelimiterMenuItem1.Index = 3;
			this.m_fileDelimiterMenuItem1.Text = "-";
			// 
			// m_fileSaveAsMenuItem
			// 
			this.m_fileSaveAsMenuItem.Enabled = false;
			this.m_fileSaveAsMenuItem.Index = 4;
			this.m_fileSaveAsMenuItem.Text = "フォルダ差分を保存(&S)...";
			this.m_fileSaveAsMenuItem.Click += new System.EventHandler(this.OnFileSaveAsMenuItemClick);
			// 
			// m_fileDelimiterMenuItem2
			//
			this.m_fileDelimiterMenuItem2.Index = 5;
			this.m_fileDelimiterMenuItem2.Text = "-";
			// 
			// m_fileExitMenuItem
			// 
			this.m_fileExitMenuItem.Index = 6;
			this.m_fileExitMenuItem.Text = "アプリケーションの終了(&X)";
			this.m_fileExitMenuItem.Click += new System.EventHandler(this.OnFileExitMenuItemClick);
			// 
			// m_editMenuItems
			//
			this.m_editMenuItems.Enabled = false;
			this.m_editMenuItems.Index = 1;
			this.m_editMenuItems.Text = "編集(&E)";
			// 
			// m_viewMenuItems
			// 
			this.m_viewMenuItems.Index = 2;
			this.m_viewMenuItems.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.m_viewDetailMenuItem});
			this.m_viewMenuItems.Text = "表示(&V)";
			this.m_viewMenuItems.Popup += new System.EventHandler(this.OnViewMenuItemsPopup);
			// 
			// m_viewDetailMenuItem
			// 
			this.m_viewDetailMenuItem.Enabled = false;
			this.m_viewDetailMenuItem.Index = 0;
			this.m_viewDetailMenuItem.Text = "詳細...(&D)";
			this.m_viewDetailMenuItem.Click += new System.EventHandler(this.OnViewDetailMenuItemClick);
			// 
			// m_toolMenuItems
			// 
			this.m_toolMenuItems.Index = 3;
			this.m_toolMenuItems.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.m_toolDiffMenuItem,
																							this.m_toolDelimiterMenuItem1,
																							this.m_toolOptionMenuItem});
			this.m_toolMenuItems.Text = "ツール(&T)";
			this.m_toolMenuItems.Popup += new System.EventHandler(this.OnToolMenuItemsPopup);
			// 
			// m_toolDiffMenuItem
			// 
			this.m_toolDiffMenuItem.Enabled = false;
			this.m_toolDiffMenuItem.Index = 0;
			this.m_toolDiffMenuItem.Text = "比較...(&R)";
			this.m_toolDiffMenuItem.Click += new System.EventHandler(this.OnToolDiffMenuItemClick);
			// 
			// m_toolDelimiterMenuItem1
			// 
			this.m_toolDelimiterMenuItem1.Index = 1;
			this.m_toolDelimiterMenuItem1.Text = "-";
			// 
			// m_toolOptionMenuItem
			// 
			this.m_toolOptionMenuItem.Index = 2;
			this.m_toolOptionMenuItem.Text = "オプション(&O)...";
			this.m_toolOptionMenuItem.Click += new System.EventHandler(this.OnToolOptionMenuItemClick);
			// 
			// m_helpMenuItems
			//
			this.m_helpMenuItems.Index = 4;
			this.m_helpMenuItems.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.m_helpAboutMenuItem});
			this.m_helpMenuItems.Text = "ヘルプ(&H)";
			// 
			// m_helpAboutMenuItem
			// 
			this.m_helpAboutMenuItem.Index = 0;
			this.m_helpAboutMenuItem.Text = "バージョン情報(&A)...";
			this.m_helpAboutMenuItem.Click += new System.EventHandler(this.OnHelpAboutMenuItemClick);
			// 
			// m_contextMenu
			// 
			this.m_contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.m_popupDetailMenuItem,
																						  this.m_popupDiffMenuItem});
			this.m_contextMenu.Popup += new System.EventHandler(this.OnContextMenuPopup);
			// 
			// m_popupDetailMenuItem
			// 
			this.m_popupDetailMenuItem.Enabled = false;
			this.m_popupDetailMenuItem.Index = 0;
			this.m_popupDetailMenuItem.Text = "詳細...(&D)";
			this.m_popupDetailMenuItem.Click += new System.EventHandler(this.OnPopupDetailMenuItemClick);
			// 
			// m_popupDiffMenuItem
			// 
			this.m_popupDiffMenuItem.DefaultItem = true;
			this.m_popupDiffMenuItem.Enabled = false;
			this.m_popupDiffMenuItem.Index = 1;
			this.m_popupDiffMenuItem.Text = "比較...(R)";
			this.m_popupDiffMenuItem.Click += new System.EventHandler(this.OnPopupDiffMenuItemClick);
			// 
			// m_statusImageList
			// 
			this.m_statusImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth4Bit;
			this.m_statusImageList.ImageSize = new System.Drawing.Size(14, 13);
			this.m_statusImageList.TransparentColor = System.Drawing.Color.Cyan;
			// 
			// m_diffListView
			// 
			this.m_diffListView.AllowDrop = true;
			this.m_diffListView.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.m_diffListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_diffListView.ContextMenu = this.m_contextMenu;
			this.m_diffListView.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.m_diffListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_diffListView.FullRowSelect = true;
			this.m_diffListView.GridLines = true;
			this.m_diffListView.HideSelection = false;
			this.m_diffListView.Location = new System.Drawing.Point(0, 0);
			this.m_diffListView.MultiSelect = false;
			this.m_diffListView.Name = "m_diffListView";
			this.m_diffListView.Size = new System.Drawing.Size(692, 423);
			this.m_diffListView.StateImageList = this.m_statusImageList;
			this.m_diffListView.TabIndex = 0;
			this.m_diffListView.DoubleClick += new System.EventHandler(this.OnDiffListViewDoubleClick);
			this.m_diffListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			this.m_diffListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			this.m_diffListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnDiffListViewColumnClick);
			// 
			// m_statusBar
			// 
			this.m_statusBar.Location = new System.Drawing.Point(0, 423);
			this.m_statusBar.Name = "m_statusBar";
			this.m_statusBar.Size = new System.Drawing.Size(692, 22);
			this.m_statusBar.TabIndex = 1;
			this.m_statusBar.Text = "0個のファイル";
			// 
			// m_folderBrowserDialog
			// 
			this.m_folderBrowserDialog.Description = "比較するフォルダを選択してください。";
			this.m_folderBrowserDialog.ShowNewFolderButton = false;
			// 
			// m_openFileDialog
			// 
			this.m_openFileDialog.Filter = "すべてのファイル(*.*)|*.*";
			this.m_openFileDialog.Multiselect = true;
			this.m_openFileDialog.Title = "比較する書庫ファイルを選択してください。";
			// 
			// m_saveFileDialog
			// 
			this.m_saveFileDialog.Filter = "すべてのファイル(*.*)|*.*|カンマ区切りテキスト(*.csv)|*.csv|タブ区切りテキスト(*.txt)|*.txt|HTMLフ" +
				"ァイル(*.htm;*.html)|*.htm;*.html";
			this.m_saveFileDialog.Title = "フォルダ差分の保存先ファイルを指定または入力してください。";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(692, 445);
			this.Controls.Add(this.m_diffListView);
			this.Controls.Add(this.m_statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.m_mainMenu;
			this.Name = "MainForm";
			this.Text = "Norvitix";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnMainFormClosing);
			this.Load += new System.EventHandler(this.OnMainFormLoad);
			((System.ComponentModel.ISupportInitialize)(this.m_diffDataSet)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Windows フォーム コントロールのイベント処理

		/// <summary>
		/// フォームロード時のイベント処理
		/// </summary>
		private void OnMainFormLoad(object sender, System.EventArgs e)
		{
			// The managers are created here rather than in the constructor. Everything that reads
			// them runs after this handler.
			m_configManager = new ConfigManager();

			// When the archive extractor offers a filter pattern P, the dialog filter becomes
			// "書庫ファイル(P)|P|" followed by the existing all-files entry. The archive menu item,
			// disabled by the designer, is enabled only then.
			String filter = ArchiveExtractor.GetDialogFilter();
			if(filter.Length > 0)
			{
				StringBuilder builder = new StringBuilder();
				builder.Append("書庫ファイル(");
				builder.Append(filter);
				builder.Append(")|");
				builder.Append(filter);
				builder.Append("|");
				builder.Append(m_openFileDialog.Filter);

				m_openFileDialog.Filter = builder.ToString();
				m_fileOpenArchiveMenuItem.Enabled = true;
			}

			string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			m_openFileDialog.InitialDirectory = folder;
			m_saveFileDialog.InitialDirectory = folder;

			// DefaultItem shows the bold context-menu entry and also decides what a double-click
			// does.
			m_popupDetailMenuItem.DefaultItem = m_configManager.DefaultActionIsView;
			m_popupDiffMenuItem.DefaultItem = m_configManager.DefaultActionIsDiff;

			// Saved bounds are applied only when both their width and height are positive.
			// Otherwise the designer's default placement stays.
			if(m_configManager.MainFormRectangle.Width > 0 && m_configManager.MainFormRectangle.Height > 0)
			{
				this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
				this.Location = m_configManager.MainFormRectangle.Location;
				this.Size = m_configManager.MainFormRectangle.Size;
			}

			// The data manager prepares the DataSet's tables before any folder can be opened.
			m_diffDataManager = new DiffDataManager();
			m_diffDataManager.InitDataSet(m_diffDataSet);
		}

		/// <summary>
		/// アプリケーション終了時のイベント処理
		/// </summary>
		private void OnMainFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A minimized or maximized window keeps its normal bounds in RestoreBounds.
			Rectangle rec = this.WindowState == FormWindowState.Normal ? new Rectangle(this.Location, this.Size) : this.RestoreBounds;
			// Stored in ConfigManager as the value that OnMainFormLoad checks for a positive size.
			m_configManager.MainFormRectangle = rec;
		}

		/// <summary>
		/// ファイルメニューのフォルダを開くメニューが選択された時のイベント処理
		/// </summary>
		private void OnFileOpenFolderMenuItemClick(object sender, System.EventArgs e)
		{
			DialogResult result = m_folderBrowserDialog.ShowDialog();
			if(result != System.Windows.Forms.DialogResult.OK) return;

			// The folder dialog yields exactly one path.
			string[] folderPaths = { m_folderBrowserDialog.SelectedPath };
			OpenFolder(folderPaths);
		}
		
		/// <summary>
		/// ファイルを開くメニューが選択された時のイベント処理
		/// </summary>
		private void OnFileOpenArchiveMenuItemClick(object sender, System.EventArgs e)
		{
			DialogResult result = m_openFileDialog.ShowDialog();
			if(result != System.Windows.Forms.DialogResult.OK) return;

			// The file dialog allows multi-select, and every chosen file is opened in turn.
			OpenFolder(m_openFileDialog.FileNames);
		}

		/// <summary>
		/// フォルダ差分を保存メニューが選択された時のイベント処理
		/// </summary>
		private void OnFileSaveAsMenuItemClick(object sender, System.EventArgs e)
		{
			DialogResult result = m_saveFileDialog.ShowDialog();
			if(result != System.Windows.Forms.DialogResult.OK) return;

			ExportDiffList(m_saveFileDialog.FileName);
		}

		/// <summary>
		/// ファイルを閉じる メニューが選択された時のイベント処理
		/// </summary>
		private void OnFileCloseMenuItemClick(object sender, System.EventArgs e)
		{
			// The handler is also attached to the parent Close item, so clicks on the parent
			// itself are ignored.
			if(sender == m_fileCloseMenuItem) return;

			string folder = ((MenuItem)sender).Text;
			// Removes the "n: " prefix that SetMenuItem added, so "2: C:\work\src" becomes
			// "C:\work\src".
			Regex pattern = new Regex("^[0-9]+: +");
			string folderPath = pattern.Replace(folder, "");

			string[] folderPaths = { folderPath };
			CloseFolder(folderPaths);
		}

		/// <summary>
		/// すべて閉じる メニューが選択された時のイベント処理
		/// </summary>
		private void OnFileCloseAllMenuItemClick(object sender, System.EventArgs e)
		{
			CloseAllFolder();
		}

		/// <summary>
		/// アプリケーションを終了メニューが選択された時のイベント処理
		/// </summary>
		private void OnFileExitMenuItemClick(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// ファイル メニューが開かれた時のイベント処理
		/// </summary>
		private void OnFileMenuItemsPopup(object sender, System.EventArgs e)
		{
			// Column 0 is the name column, so more than two columns means at least two folders are
			// open to compare.
			if(this.m_diffListView.Columns.Count > 2)
			{
				m_fileSaveAsMenuItem.Enabled = true;
			}
			else
			{
				m_fileSaveAsMenuItem.Enabled = false;
			}
		}

		/// <summary>
		/// 表示メニューが開かれた時のイベント処理
		/// </summary>
		private void OnViewMenuItemsPopup(object sender, System.EventArgs e)
		{
			// More than one column means at least one folder is open.
			if(this.m_diffListView.SelectedIndices.Count > 0 && this.m_diffListView.Columns.Count > 1)
			{
				m_viewDetailMenuItem.Enabled = true;
			}
			else
			{
				m_viewDetailMenuItem.Enabled = false;
			}
		}

		/// <summary>
		/// 詳細メニューが選択された時のイベント処理
		/// </summary>
		private void OnViewDetailMenuItemClick(object sender, System.EventArgs e)
		{
			if(m_diffListView.SelectedIndices.Count == 0) return;

			string filePath = m_diffListView.SelectedItems[0].Text;
			ViewFileDetail(filePath);
		}
		
		/// <summary>
		/// ツールメニューが開かれた時のイベント処理
		/// </summary>
		private void OnToolMenuItemsPopup(object sender, System.EventArgs e)
		{
			// The diff tool needs a configured path, a selected row and at least two folders.
			if(HasDiffTool && this.m_diffListView.SelectedIndices.Count > 0 && this.m_diffListView.Columns.Count > 2)
			{
				m_toolDiffMenuItem.Enabled = true;
			}
			else
			{
				m_toolDiffMenuItem.Enabled = false;
			}
		}
		
		/// <summary>
		/// 比較メニューが選択された時のイベント処理
		/// </summary>
		private void OnToolDiffMenuItemClick(object sender, System.EventArgs e)
		{
			if(m_diffListView.SelectedIndices.Count == 0) return;

			string filePath = m_diffListView.SelectedItems[0].Text;
			ExecuteDiff(filePath);
		}

		/// <summary>
		/// オプションメニューが選択された時のイベント処理
		/// </summary>
		private void OnToolOptionMenuItemClick(object sender, System.EventArgs e)
		{
			// The form edits the same ConfigManager instance that the main form holds. The list is
			// rebuilt afterwards so that changed extension patterns and colors are applied to
			// existing rows.
			// フォームを生成
			ConfigForm configForm = new ConfigForm(m_configManager);
			DialogResult result = configForm.ShowDialog();
			if(result != System.Windows.Forms.DialogResult.OK) return;

			// コンフィグのデータを更新
			m_popupDetailMenuItem.DefaultItem = m_configManager.DefaultActionIsView;
			m_popupDiffMenuItem.DefaultItem = m_configManager.DefaultActionIsDiff;
			SetDiffListView();
		}

		/// <summary>
		/// バージョン情報メニューが選択された時のイベント処理
		/// </summary>
		private void OnHelpAboutMenuItemClick(object sender, System.EventArgs e)
		{
			AboutForm aboutForm = new AboutForm(this);
			aboutForm.ShowDialog();
		}

		/// <summary>
		/// ポップアップメニューが開かれる時のイベント処理
		/// </summary>
		private void OnContextMenuPopup(object sender, System.EventArgs e)
		{
			// Applies the same rules as the View and Tool menus to the context menu entries.
			if(this.m_diffListView.SelectedIndices.Count > 0)
			{
				if(this.m_diffListView.Columns.Count > 1)
				{
					m_popupDetailMenuItem.Enabled = true;
				}
				else
				{
					m_popupDetailMenuItem.Enabled = false;
				}

				if(HasDiffTool && this.m_diffListView.Columns.Count > 2)
				{
					m_popupDiffMenuItem.Enabled = true;
				}
				else
				{
					m_popupDiffMenuItem.Enabled = false;
				}
			}
			else
			{
				m_popupDetailMenuItem.Enabled = false;
				m_popupDiffMenuItem.Enabled = false;
			}
		}

		/// <summary>
		/// ポップアップメニューの詳細が選択された時のイベント処理
		/// </summary>
		private void OnPopupDetailMenuItemClick(object sender, System.EventArgs e)
		{
			if(m_diffListView.SelectedIndices.Count == 0) return;

			string filePath = m_diffListView.SelectedItems[0].Text;
			ViewFileDetail(filePath);
		}

		/// <summary>
		/// ポップアップメニューの比較が選択された時のイベント処理
		/// </summary>
		private void OnPopupDiffMenuItemClick(object sender, System.EventArgs e)
		{
			if(m_diffListView.SelectedIndices.Count == 0) return;

			string filePath = m_diffListView.SelectedItems[0].Text;
			ExecuteDiff(filePath);
		}

		/// <summary>
		/// ドラッグ中にマウスカーソルがウィンドウに入った時のイベント処理
		/// </summary>
		private void OnDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only file-drop data is accepted, and it is shown as a copy.
			if(e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// ドラッグアンドドロップ時のイベント処理
		/// </summary>
		private void OnDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
			
			// Dropped items may be folders or files, and all of them go through the same open
			// path.
			string[] folderPaths = (string[]) e.Data.GetData(DataFormats.FileDrop);
			OpenFolder(folderPaths);

			this.Activate();	// 最前面に起きてこない
		}

		/// <summary>
		/// リストビュー ヘッダクリック時のイベント処理
		/// </summary>
		private void OnDiffListViewColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Assigning a new sorter makes the list view sort immediately with it.
			this.m_diffListView.ListViewItemSorter = new DiffItemComparer(e.Column, m_diffListView.ListViewItemSorter);
		}

		/// <summary>
		/// リストビュー ダブルクリック時のイベント処理
		/// </summary>
		private void OnDiffListViewDoubleClick(object sender, System.EventArgs e)
		{
			if(m_diffListView.SelectedIndices.Count == 0) return;

			string filePath = m_diffListView.SelectedItems[0].Text;
			// The detail action wins when it is the default. The diff runs only when a tool path
			// is set and diff is the default; otherwise a double-click does nothing.
			if(m_popupDetailMenuItem.DefaultItem)
			{
				ViewFileDetail(filePath);
			}
			else if(HasDiffTool && m_popupDiffMenuItem.DefaultItem)
			{
				ExecuteDiff(filePath);
			}
		}

		#endregion
	}
}
