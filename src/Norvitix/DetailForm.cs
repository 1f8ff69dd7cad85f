/*
 * Shows, for one file path, a row for every folder in the main form's data set, with that file's
 * size and timestamps in each folder. A state image marks each copy as unchanged, missing or
 * modified relative to the copy before it. On Load the form restores its saved bounds from
 * ConfigManager and fills the list through SetFolderListView from the FilePathTable,
 * FolderPathTable and FileInfoTable. The Tools menu and the context menu start ExecuteDiff on two
 * or more selected rows; it turns the rows' folder ids into full file names and hands them to the
 * main form. Closing stores the window bounds back into ConfigManager.
 */
namespace Norvitix
{
	#region using

	using System;
	using System.IO;
	using System.Text;
	using System.Drawing;
	using System.Data;
	using System.Collections;
	using System.Windows.Forms;
	using System.Reflection;

	#endregion

	/// <summary>
	/// Summary description for DetailForm.
	/// </summary>
	public class DetailForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The owning main form supplies the data set, the data manager, the ConfigManager and the
		/// diff tool launch.
		/// </summary>
		private MainForm m_mainForm;
		private string m_filePath;

		#region member variables

		private System.Windows.Forms.MainMenu m_mainMenu;
		private System.Windows.Forms.MenuItem m_fileMenuItems;
		private System.Windows.Forms.MenuItem m_fileCloseMenuItem;
		private System.Windows.Forms.MenuItem m_editMenuItems;
		private System.Windows.Forms.MenuItem m_viewMenuItems;
		private System.Windows.Forms.MenuItem m_toolMenuItems;
		private System.Windows.Forms.MenuItem m_toolDiffMenuItem;
		private System.Windows.Forms.ContextMenu m_contextMenu;
		private System.Windows.Forms.MenuItem m_popupDiffMenuItem;
		private System.Windows.Forms.ImageList m_statusImageList;
		private System.Windows.Forms.ListView m_folderListView;
		private System.Windows.Forms.StatusBar m_statusBar;
		private System.Windows.Forms.MenuItem m_editSelAllMenuItem;
		private System.ComponentModel.IContainer components;
		#endregion

		#region コンストラクタ/デストラクタ

		public DetailForm( MainForm mainForm, string filePath )
		{
			//
			// Windows Form Designer support を使用して制御し、実行する
			//
			InitializeComponent();


			// The three bitmaps are added in order, so image indices 0, 1 and 2 line up with the
			// eCompareStatus values that are cast to int and used as StateImageIndex.
			Assembly assembly = Assembly.GetExecutingAssembly();
			System.IO.Stream strm0 = assembly.GetManifestResourceStream( "Norvitix.DiffStatus0.bmp" );
			System.IO.Stream strm1 = assembly.GetManifestResourceStream( "Norvitix.DiffStatus1.bmp" );
			System.IO.Stream strm2 = assembly.GetManifestResourceStream( "Norvitix.DiffStatus2.bmp" );

			m_statusImageList.Images.Add( new Bitmap( strm0 ) );
			m_statusImageList.Images.Add( new Bitmap( strm1 ) );
			m_statusImageList.Images.Add( new Bitmap( strm2 ) );

			m_mainForm = mainForm;
			m_filePath = filePath;
		}

		#endregion

		#region protected メソッド

		/// <summary>
		/// アプリケーションで使用される全てのリソースに対し、後始末を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DetailForm));
            this.m_mainMenu = new System.Windows.Forms.MainMenu();
            this.m_fileMenuItems = new System.Windows.Forms.MenuItem();
            this.m_fileCloseMenuItem = new System.Windows.Forms.MenuItem();
            this.m_editMenuItems = new System.Windows.Forms.MenuItem();
            this.m_editSelAllMenuItem = new System.Windows.Forms.MenuItem();
            this.m_viewMenuItems = new System.Windows.Forms.MenuItem();
            this.m_toolMenuItems = new System.Windows.Forms.MenuItem();
            this.m_toolDiffMenuItem = new System.Windows.Forms.MenuItem();
            this.m_contextMenu = new System.Windows.Forms.ContextMenu();
            this.m_popupDiffMenuItem = new System.Windows.Forms.MenuItem();
            this.m_statusImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_folderListView = new System.Windows.Forms.ListView();
            this.m_statusBar = new System.Windows.Forms.StatusBar();
            this.SuspendLayout();
            // 
            // m_mainMenu
            // 
            this.m_mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.m_fileMenuItems,
                                                                                       this.m_editMenuItems,
                                                                                       this.m_viewMenuItems,
                                                                                       this.m_toolMenuItems});
            // 
            // m_fileMenuItems
            // 
            this.m_fileMenuItems.Index = 0;
            this.m_fileMenuItems.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                             this.m_fileCloseMenuItem});
            this.m_fileMenuItems.Text = "ファイル(&F)";
            // 
            // m_fileCloseMenuItem
            // 
            this.m_fileCloseMenuItem.Index = 0;
            this.m_fileCloseMenuItem.Text = "閉じる(&C)";
            this.m_fileCloseMenuItem.Click += new System.EventHandler(this.OnFileCloseMenuItemClick);
            // 
            // m_editMenuItems
            // 
            this.m_editMenuItems.Index = 1;
            this.m_editMenuItems.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                             this.m_editSelAllMenuItem});
            this.m_editMenuItems.Text = "編集(&E)";
            // 
            // m_editSelAllMenuItem
            // 
            this.m_editSelAllMenuItem.Index = 0;
            this.m_editSelAllMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
            this.m_editSelAllMenuItem.Text = "すべて選択(&A)";
            this.m_editSelAllMenuItem.Click += new System.EventHandler(this.OnEditSelAllMenuItemClick);
            // 
            // m_viewMenuItems
            // 
            this.m_viewMenuItems.Enabled = false;
            this.m_viewMenuItems.Index = 2;
            this.m_viewMenuItems.Text = "表示(&V)";
            // 
            // m_toolMenuItems
            // 
            this.m_toolMenuItems.Index = 3;
            this.m_toolMenuItems.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                             this.m_toolDiffMenuItem});
            this.m_toolMenuItems.Text = "ツール(&T)";
            this.m_toolMenuItems.Popup += new System.EventHandler(this.OnToolMenuItemPopup);
            // 
            // m_toolDiffMenuItem
            // 
            this.m_toolDiffMenuItem.Enabled = false;
            this.m_toolDiffMenuItem.Index = 0;
            this.m_toolDiffMenuItem.Text = "比較...(&R)";
            this.m_toolDiffMenuItem.Click += new System.EventHandler(this.OnToolDiffMenuItemClick);
            // 
            // m_contextMenu
            // 
            this.m_contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                           this.m_popupDiffMenuItem});
            this.m_contextMenu.Popup += new System.EventHandler(this.OnContextMenuPopup);
            // 
            // m_popupDiffMenuItem
            // 
            this.m_popupDiffMenuItem.DefaultItem = true;
            this.m_popupDiffMenuItem.Enabled = false;
            this.m_popupDiffMenuItem.Index = 0;
            this.m_popupDiffMenuItem.Text = "比較...(R)";
            this.m_popupDiffMenuItem.Click += new System.EventHandler(this.OnPopupDiffMenuItemClick);
            // 
            // m_statusImageList
            // 
            this.m_statusImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth4Bit;
            this.m_statusImageList.ImageSize = new System.Drawing.Size(14, 13);
            this.m_statusImageList.TransparentColor = System.Drawing.Color.Cyan;
            // 
            // m_folderListView
            // 
            this.m_folderListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_folderListView.ContextMenu = this.m_contextMenu;
            this.m_folderListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_folderListView.FullRowSelect = true;
            this.m_folderListView.GridLines = true;
            this.m_folderListView.Location = new System.Drawing.Point(0, 0);
            this.m_folderListView.Name = "m_folderListView";
            this.m_folderListView.Size = new System.Drawing.Size(652, 123);
            this.m_folderListView.StateImageList = this.m_statusImageList;
            this.m_folderListView.TabIndex = 0;
            this.m_folderListView.View = System.Windows.Forms.View.Details;
            this.m_folderListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnFolderListViewColumnClick);
            this.m_folderListView.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // m_statusBar
            // 
            this.m_statusBar.Location = new System.Drawing.Point(0, 123);
            this.m_statusBar.Name = "m_statusBar";
            this.m_statusBar.Size = new System.Drawing.Size(652, 22);
            this.m_statusBar.TabIndex = 1;
            this.m_statusBar.Text = "0個のフォルダ";
            // 
            // DetailForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(652, 145);
            this.Controls.Add(this.m_folderListView);
            this.Controls.Add(this.m_statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.m_mainMenu;
            this.Name = "DetailForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "- Norvitix";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnDetailFormClosing);
            this.Load += new System.EventHandler(this.OnDetailFormLoad);
            this.ResumeLayout(false);

        }
		#endregion

		#region private メソッド

		private void OnDetailFormLoad(object sender, System.EventArgs e)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( m_filePath );
			sb.Append( " - Norvitix" );
			this.Text = sb.ToString();

			ConfigManager configManager = m_mainForm.ConfigManager;
			if( configManager.DetailFormRectangle.Width > 0 && configManager.DetailFormRectangle.Height > 0 )
			{
				// Manual is needed here; with the designer's CenterParent the saved Location would
				// be ignored.
				StartPosition = FormStartPosition.Manual;
				Location = configManager.DetailFormRectangle.Location;
				Size = configManager.DetailFormRectangle.Size;
			}

			SetFolderListView( m_filePath );

			// ステータスバーを更新しよう！
			string strTmp = string.Format( "{0}個のフォルダ", m_folderListView.Items.Count );
			m_statusBar.Text = strTmp;
		}

		private void OnDetailFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// When the window is maximized or minimized, RestoreBounds gives its normal bounds, so
			// a maximized window is not saved at full-screen size.
			Rectangle rect = this.WindowState == FormWindowState.Normal ? new Rectangle( this.Location, this.Size ) : this.RestoreBounds;
			ConfigManager configManager = m_mainForm.ConfigManager;
			configManager.DetailFormRectangle = rect;
		}

		private void OnFileCloseMenuItemClick(object sender, System.EventArgs e)
		{
			Close();
		}

		private void OnEditSelAllMenuItemClick(object sender, System.EventArgs e)
		{
			m_folderListView.BeginUpdate();
			foreach( ListViewItem item in m_folderListView.Items  )
			{
				// Rows marked New have no file in their folder, so "select all" leaves them out of
				// any comparison.
				if( item.StateImageIndex == (int)eCompareStatus.New )
				{
					item.Selected = false;
				}
				else
				{
					item.Selected = true;
				}
			}
			m_folderListView.EndUpdate();
		}

		private void OnToolMenuItemPopup(object sender, System.EventArgs e)
		{
			// A comparison needs at least two files, and New rows can never stay selected (see
			// OnSelectedIndexChanged), so every selected row has a file.
			if( m_mainForm.HasDiffTool && (m_folderListView.SelectedIndices.Count > 1) )
			{
				m_toolDiffMenuItem.Enabled = true;
				return;
			}
			m_toolDiffMenuItem.Enabled = false;
		}

		private void OnToolDiffMenuItemClick(object sender, System.EventArgs e)
		{
			// The count is checked again because the Click handler can run without the Popup
			// check.
			if( m_folderListView.SelectedIndices.Count < 2 )
			{
				return;
			}
			ExecuteDiff( m_filePath );
		}
	
		private void OnContextMenuPopup(object sender, System.EventArgs e)
		{
			if( m_mainForm.HasDiffTool && (m_folderListView.SelectedIndices.Count > 1) )
			{
				m_popupDiffMenuItem.Enabled = true;
				return;
			}
			m_popupDiffMenuItem.Enabled = false;
		}
	
		private void OnPopupDiffMenuItemClick(object sender, System.EventArgs e)
		{
			if( m_folderListView.SelectedIndices.Count < 2 )
			{
				return;
			}
			ExecuteDiff( m_filePath );
		}

		private void OnFolderListViewColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// The previous sorter is passed in so that clicking the same column again reverses the
			// direction.
			m_folderListView.ListViewItemSorter = new DiffItemComparer( e.Column, m_folderListView.ListViewItemSorter );	
		}

		private void OnSelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_folderListView.BeginUpdate();
			foreach( ListViewItem item in m_folderListView.SelectedItems )
			{
				// Selecting a New row is undone at once, which keeps file-less folders out of
				// ExecuteDiff.
				if( item.StateImageIndex == (int)eCompareStatus.New )
				{
					item.Selected = false;
				}
			}
			m_folderListView.EndUpdate();
		}

		private void SetFolderListView( string filePath )
		{
			// Clear also removes the columns, so they are added again. A width of -1 sizes each
			// column to its content.
			m_folderListView.Clear();
			m_folderListView.Columns.Add( "フォルダ",	-1, HorizontalAlignment.Left );
			m_folderListView.Columns.Add( "サイズ",	-1, HorizontalAlignment.Right );
			m_folderListView.Columns.Add( "作成日",	-1, HorizontalAlignment.Left );
			m_folderListView.Columns.Add( "更新日",	-1, HorizontalAlignment.Left );

			// Single quotes are doubled for the RowFilter string literal, so O'Neil becomes
			// 'O''Neil'.
			string filterPath = filePath != null ? filePath.Replace( "'", "''" ) : filePath;
			DataView filePathView = new DataView( m_mainForm.DiffDataSet.Tables["FilePathTable"], 
												  string.Format( "FilePath = '{0}'", filterPath ),
												  "FilePathId",
												  DataViewRowState.CurrentRows );
			// With no matching file row the list stays empty, showing only the headers.
			if( filePathView.Count == 0 )
			{
				return;
			}
			DataRow filePathRow = filePathView[0].Row;

			DataView folderPathView = new DataView( m_mainForm.DiffDataSet.Tables["FolderPathTable"], 
												    "",
												    "FolderPathId",
												    DataViewRowState.CurrentRows );
			DataTable fileInfoTable = m_mainForm.DiffDataSet.Tables["FileInfoTable"];

			DataRow lastFileInfoRow = null;
			// Folders are visited in FolderPathId order, and each present copy is compared with
			// the nearest present copy above it.
			for( int i = 0; i < folderPathView.Count; ++i )
			{
				DataRow folderPathRow = folderPathView[i].Row;
				object key1 = filePathRow[ "FilePathId" ];
				object key2 = folderPathRow[ "FolderPathId" ];
				object[] keys = { key1, key2 };
				// FileInfoTable is searched by its composite key (FilePathId, FolderPathId), and
				// null means the folder has no copy of the file.
				DataRow fileInfoRow = fileInfoTable.Rows.Find( keys );
				
				int diffStatus = (int)eCompareStatus.None;
				StringBuilder sb = new StringBuilder();
				// Row text is "n: folder", numbered from 1.
				sb.AppendFormat( "{0}: ", i + 1 );
				sb.Append( folderPathRow["FolderPath"].ToString() );
				ListViewItem item = m_folderListView.Items.Add( sb.ToString() );
				// The Tag holds the FolderPathId that ExecuteDiff reads back.
				item.Tag = (int)folderPathRow["FolderPathId"];
				if( fileInfoRow == null )
				{
					item.SubItems.Add( "" );
					item.SubItems.Add( "" );
					item.SubItems.Add( "" );
					item.SubItems.Add( "" );
					diffStatus = (int)eCompareStatus.New;
					// Resetting the previous row means the next present copy counts as Modified,
					// because it has no predecessor to match.
					lastFileInfoRow = null;
				}
				else
				{
					item.SubItems.Add( fileInfoRow["FileSize"].ToString() );
					item.SubItems.Add( fileInfoRow["CreationTime"].ToString() );
					item.SubItems.Add( fileInfoRow["LastWriteTime"].ToString() );
					if( lastFileInfoRow == null )
					{
						// Only the very first row, with no earlier folder, is left as None.
						if( i > 0 )
						{
							diffStatus = (int)eCompareStatus.Modified;
						}
					}
					else
					{
						DateTime dt = (DateTime)fileInfoRow[ "LastWriteTime" ];
						DateTime last = (DateTime)lastFileInfoRow[ "LastWriteTime" ];
						TimeSpan span = dt.Subtract( last );
						// Write times within one second count as equal, and the size decides. For
						// example, 10:00:00.4 against 10:00:01.2 gives 0.8 seconds, so equal sizes
						// give None. 10:00:02 gives 1.6 seconds and is Modified.
						if( Math.Abs( span.TotalSeconds ) < 1.0 )
						{ // サイズで判定
							long lastSize = (long)lastFileInfoRow[ "FileSize" ];
							long size = (long)fileInfoRow[ "FileSize" ];
							if( size != lastSize )
							{
								diffStatus = (int)eCompareStatus.Modified;
							}
						}
						else
						{
							diffStatus = (int)eCompareStatus.Modified;
						}
					}
					lastFileInfoRow = fileInfoRow;
				}
				item.StateImageIndex = diffStatus;
			}
			for( int i = 0; i < m_folderListView.Columns.Count; ++i )
			{
				m_folderListView.Columns[i].Width = -1;
			}
			// After auto-sizing, the folder and size columns get two font heights of extra width,
			// so a 12-pixel font adds 24 pixels.
			m_folderListView.Columns[0].Width += m_folderListView.Font.Height * 2;
			m_folderListView.Columns[1].Width += m_folderListView.Font.Height * 2;
		}

		public void ExecuteDiff( string filePath )
		{
			Cursor.Current = Cursors.WaitCursor;
			m_statusBar.Text = "ファイル比較ツール 起動中...";

			ArrayList folderPathIdList = new ArrayList();
			foreach( ListViewItem item in this.m_folderListView.SelectedItems )
			{
				folderPathIdList.Add( (int)item.Tag );
			}

			// The ArrayList of boxed ids is turned into an int array for the sort and lookup.
			int[] folderPathIds = (int[])folderPathIdList.ToArray(typeof(int));
			// The selection comes in display order, which a column sort changes, while
			// GetFileFullNameList finds the ids by binary search.
			Array.Sort( folderPathIds );
			string[] fileNames = m_mainForm.DiffDataManager.GetFileFullNameList( m_mainForm.DiffDataSet, filePath, folderPathIds );
			// The main form is called only when at least one full file name comes back.
			if( fileNames != null && fileNames.Length > 0 )
			{
				m_mainForm.ExecuteDiff( filePath, fileNames );
			}

			// ステータスバーを更新しよう！
			string strTmp = string.Format( "{0}個のファイル", m_folderListView.Items.Count );
			m_statusBar.Text = strTmp;
			Cursor.Current = Cursors.Default;
		}

		#endregion

		#region private DiffItemComparer クラス

		private class DiffItemComparer : IComparer
		{
			int m_col;
			int m_dir;
			/// <summary>
			/// The direction m_dir is 1 or -1: it starts at 1 for a new column and flips the
			/// previous comparer's sign when the same column is clicked again.
			/// </summary>
			public DiffItemComparer( int col, IComparer comparer )
			{
				m_col = col;
				if( comparer is DiffItemComparer )
				{
					DiffItemComparer oldComp = (DiffItemComparer)comparer;
					if( m_col == oldComp.m_col )
					{
						m_dir = - oldComp.m_dir;
					}
					else
					{
						m_dir = 1;
					}
				}
				else
				{
					m_dir = 1;
				}
			}

			public int Compare( object x, object y )
			{
				int retVal = 0;
				string strX = ((ListViewItem)x).SubItems[m_col].Text;
				string strY = ((ListViewItem)y).SubItems[m_col].Text;

				switch( m_col )
				{
					case 1: // 数値
					{
						if( strX.Length > 0 && strY.Length > 0 )
						{
							long key1 = long.Parse( strX );
							long key2 = long.Parse( strY );
							// key2 is compared with key1, so before the direction is applied,
							// larger sizes come first: with sizes 100 and 200, 200 sorts ahead.
							// When either cell is blank, a string compare puts the empty text
							// first.
							retVal = key2.CompareTo( key1 );
						}
						else
						{
							retVal = String.Compare( strX, strY );
						}
						break;
					}

					case 0: // 文字列
					{
						// The folder column relies on the tie-break below alone.
						break;
					}

					default: // 日付
					{
						if( strX.Length > 0 && strY.Length > 0 )
						{
							// The date cells are parsed back from the text shown in the list,
							// which SetFolderListView filled through DateTime.ToString.
							DateTime key1 = DateTime.Parse( strX );
							DateTime key2 = DateTime.Parse( strY );
							retVal = DateTime.Compare( key1, key2 );
						}
						else
						{
							retVal = String.Compare( strX, strY );
						}
						break;
					}
				}

				if( retVal == 0 )
				{ // 同じだったらフォルダ名の比較
					// Ties fall back to the row text "n: folder" as a string, so "10: ..." sorts
					// before "2: ...".
					strX = ((ListViewItem)x).SubItems[0].Text;
					strY = ((ListViewItem)y).SubItems[0].Text;
					retVal = String.Compare( strX, strY );
				}

				// The direction also applies to the tie-break, so a reversed sort reverses ties as
				// well.
				retVal = retVal * m_dir;

				return retVal;
			}
		}
		#endregion
	}
}
