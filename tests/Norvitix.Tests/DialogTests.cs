/*
 * Drives DetailForm, ConfigForm, the about box, the main menus and the diff tool start against two
 * folders that the constructor opens in a shown MainForm. Modal dialogs are handled through
 * Support.WhenShown, whose timer sets controls and clicks buttons while the dialog's loop runs;
 * private controls are reached by reflection. The diff tool is a shell script in m_a that writes
 * down its arguments, so each test reads back what was started. Saved settings are checked by
 * closing the form and showing a new one, which loads the host config again.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Norvitix;
using Xunit;

namespace Norvitix.Tests
{
	/// <summary>
	/// Sharing this collection gives the ConfigFixture that puts the host config back after the
	/// run.
	/// </summary>
	[Collection("Norvitix")]
	public class DialogTests : TwoFolderTests
	{
		private readonly string m_tool;

		public DialogTests()
		{
			m_tool = Support.WriteTool(m_a);
			m_form.OpenFolder(m_a, m_b);
		}

		/// <summary>
		/// A null pattern leaves that list unset; patterns are case-insensitive, so "(\.TXT)$"
		/// matches "a.txt".
		/// </summary>
		private void SetTool(string supported, string notSupported)
		{
			m_form.ConfigManager.DiffToolPath = m_tool;
			m_form.ConfigManager.DiffToolOption = "-u";
			m_form.ConfigManager.DiffSupportExtension = supported != null ? new Regex(supported, RegexOptions.IgnoreCase) : null;
			m_form.ConfigManager.DiffNotSupportExtension = notSupported != null ? new Regex(notSupported, RegexOptions.IgnoreCase) : null;
		}

		private DetailForm ShowDetail(string filePath)
		{
			DetailForm detail = new DetailForm(m_form, filePath);
			detail.Show();
			// DoEvents runs the pending window messages before the test reads the form's controls.
			Application.DoEvents();
			return detail;
		}

		[Fact]
		public void DetailListsEachFolderWithItsState()
		{
			DetailForm detail = ShowDetail("newer.txt");
			ListView list = Support.Field<ListView>(detail, "m_folderListView");

			Assert.Equal("newer.txt - Norvitix", detail.Text);
			// Row 0 is folder 1: its numbered path, size 3 and time, with cell 2 left out of the
			// comparison.
			Assert.Equal(new[] { "1: " + m_a, "3", T0.ToString() }, Support.Cells(list)[0].Where((cell, i) => i != 2));
			// m_a's copy has no column to its left, so it gets None; m_b's newer copy gets
			// Modified.
			Assert.Equal(new[] { (int)eCompareStatus.None, (int)eCompareStatus.Modified }, list.Items.Cast<ListViewItem>().Select(item => item.StateImageIndex));
			Assert.Equal("2個のフォルダ", Support.Field<StatusBar>(detail, "m_statusBar").Text);

			detail.Location = new Point(30, 40);
			// The first item of the first menu is expected to store the form's location into
			// DetailFormRectangle.
			detail.Menu.MenuItems[0].MenuItems[0].PerformClick();
			Assert.Equal(new Point(30, 40), m_form.ConfigManager.DetailFormRectangle.Location);
		}

		[Fact]
		public void DetailMarksMissingCopiesAndSelectAllSkipsThem()
		{
			DetailForm detail = ShowDetail("sub\\onlyB.txt");
			ListView list = Support.Field<ListView>(detail, "m_folderListView");

			// onlyB.txt is absent from m_a, so that row is New and all four cells after the folder
			// are empty.
			Assert.Equal(new[] { (int)eCompareStatus.New, (int)eCompareStatus.Modified }, list.Items.Cast<ListViewItem>().Select(item => item.StateImageIndex));
			Assert.Equal(new[] { "", "", "", "" }, Support.Cells(list)[0].Skip(1));

			// The first item of the second menu selects every row except the one whose copy is
			// missing.
			detail.Menu.MenuItems[1].MenuItems[0].PerformClick();
			Assert.Equal(new[] { false, true }, list.Items.Cast<ListViewItem>().Select(item => item.Selected));
			detail.Close();
		}

		[Fact]
		public void DetailColumnClickSortsBySizeLargestFirst()
		{
			DetailForm detail = ShowDetail("sized.txt");
			ListView list = Support.Field<ListView>(detail, "m_folderListView");

			// Column 1 is the size: a first click puts 4 before 3, and a second click reverses it.
			Support.Raise(list, "OnColumnClick", new ColumnClickEventArgs(1));
			Assert.Equal(new[] { "4", "3" }, list.Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text));
			Support.Raise(list, "OnColumnClick", new ColumnClickEventArgs(1));
			Assert.Equal(new[] { "3", "4" }, list.Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text));
			detail.Close();
		}

		[Fact]
		public void CompareStartsTheToolWithItsOptionAndTheQuotedPaths()
		{
			SetTool(@"(\.TXT)$", null);
			Assert.True(m_form.HasDiffTool);

			m_form.ExecuteDiff("newer.txt");

			Assert.Equal(new[] { "-u", Path.Combine(m_a, "newer.txt"), Path.Combine(m_b, "newer.txt") }, Support.ToolArguments(m_tool));
		}

		[Fact]
		public void CompareFromTheDetailTakesTheSelectedFolders()
		{
			SetTool(@"(\.TXT)$", null);
			DetailForm detail = ShowDetail("older.txt");
			ListView list = Support.Field<ListView>(detail, "m_folderListView");
			// Sorting by column 3 puts m_b's older copy first, yet the tool is expected to get
			// m_a's copy before m_b's, in folder order.
			Support.Raise(list, "OnColumnClick", new ColumnClickEventArgs(3));
			foreach (ListViewItem item in list.Items) item.Selected = true;

			detail.ExecuteDiff("older.txt");

			Assert.Equal(new[] { "-u", Path.Combine(m_a, "older.txt"), Path.Combine(m_b, "older.txt") }, Support.ToolArguments(m_tool));
			detail.Close();
		}

		/// <summary>
		/// onlyA.dat matches no supported pattern; listed as unsupported or not, a confirmation box
		/// with this caption shows, and its answer decides whether the tool starts.
		/// </summary>
		[Theory]
		[InlineData(null, @"(\.DAT)$", "比較ツールの実行確認 - Norvitix", DialogResult.Cancel, false)]
		[InlineData(null, null, "比較ツールの実行確認 - Norvitix", DialogResult.OK, true)]
		public void CompareAsksFirstForExtensionsNotMarkedSupported(string supported, string notSupported, string caption, DialogResult answer, bool started)
		{
			SetTool(supported, notSupported);
			string shown = null;
			// Setting DialogResult closes the modal box with that answer.
			Support.WhenShown("MessageBoxForm", box => { shown = box.Text; box.DialogResult = answer; });

			m_form.ExecuteDiff("onlyA.dat");

			Assert.Equal(caption, shown);
			// When no start is expected, ToolArguments waits only five tries of 100 ms plus a
			// final 100 ms before reporting null.
			Assert.Equal(started, Support.ToolArguments(m_tool, started) != null);
		}

		[Fact]
		public void CompareTellsWhenTheToolIsMissing()
		{
			SetTool(@"(\.TXT)$", null);
			// A tool path that does not exist makes the start fail, reported in a box with the
			// running caption.
			m_form.ConfigManager.DiffToolPath = m_tool + ".missing";
			string shown = null;
			Support.WhenShown("MessageBoxForm", box => { shown = box.Text; box.DialogResult = DialogResult.OK; });

			m_form.ExecuteDiff("newer.txt");

			Assert.Equal("比較ツール実行中... - Norvitix", shown);
		}

		[Fact]
		public void OptionsOkAppliesToTheOpenList()
		{
			Support.WhenShown("ConfigForm", form =>
			{
				Support.Field<TextBox>(form, "m_diffToolPathTextBox").Text = m_tool;
				Support.Field<TextBox>(form, "m_diffToolOptionTextBox").Text = "-u";
				TextBox extension = Support.Field<TextBox>(form, "m_extensionTextBox");
				extension.Text = "txt";
				// Validating the extension text decides whether Add is enabled, so it is raised
				// before Add is clicked.
				Support.Raise(extension, "OnValidated", EventArgs.Empty);
				Support.Raise(Support.Field<Button>(form, "m_extensionAddButton"), "OnClick", EventArgs.Empty);
				Support.Field<RadioButton>(form, "m_viewActionRadioButton").Checked = true;
				// The label's ForeColor is what OK stores as the supported-extension colour.
				Support.Field<Label>(form, "m_diffSupportExtensionColorLabel").ForeColor = Color.Green;
				Support.Field<Button>(form, "m_okButton").PerformClick();
			});

			Menu("ツール", "オプション").PerformClick();

			ConfigManager config = m_form.ConfigManager;
			Assert.Equal(m_tool, config.DiffToolPath);
			Assert.Equal("-u", config.DiffToolOption);
			// "txt" becomes "(\.TXT)$": upper-cased, the dot escaped and the match anchored at the
			// end.
			Assert.Equal(@"(\.TXT)$", config.DiffSupportExtension.ToString());
			Assert.True(config.DiffSupportExtension.IsMatch("a.txt"));
			Assert.True(config.DefaultActionIsView);
			// OK recolours rows already listed: newer.txt matches the new pattern and turns green,
			// onlyA.dat keeps the default black.
			Assert.Equal(Color.Green, Row("newer.txt").ForeColor);
			Assert.Equal(Color.Black, Row("onlyA.dat").ForeColor);
		}

		[Fact]
		public void OptionsListTheExtensionsAndRejectBadInput()
		{
			m_form.ConfigManager.DiffSupportExtension = new Regex(@"(\.TXT)$", RegexOptions.IgnoreCase);
			m_form.ConfigManager.DiffNotSupportExtension = new Regex(@"(\.BIN|\.DAT)$", RegexOptions.IgnoreCase);
			ConfigForm form = new ConfigForm(m_form.ConfigManager);
			form.Show();
			Application.DoEvents();
			CheckedListBox list = Support.Field<CheckedListBox>(form, "m_extensionListBox");
			TextBox extension = Support.Field<TextBox>(form, "m_extensionTextBox");
			TextBox path = Support.Field<TextBox>(form, "m_diffToolPathTextBox");
			Button add = Support.Field<Button>(form, "m_extensionAddButton");

			// checked = supported
			Assert.Equal(new[] { "BIN", "DAT", "TXT" }, list.Items.Cast<string>());
			Assert.Equal(new[] { "TXT" }, list.CheckedItems.Cast<string>());

			// A dot inside an extension fails validation: Add is disabled and an error text is
			// set.
			extension.Text = "t.xt";
			Support.Raise(extension, "OnValidated", EventArgs.Empty);
			Assert.False(add.Enabled);
			Assert.NotEqual("", Support.Field<ErrorProvider>(form, "m_extensionErrorProvider").GetError(extension));

			path.Text = m_tool + ".missing";
			Support.Raise(path, "OnValidated", EventArgs.Empty);
			// A missing tool path sets this error text, and a path that exists clears it again.
			Assert.Equal("指定されたパスにファイルが見つかりません", Support.Field<ErrorProvider>(form, "m_pathErrorProvider").GetError(path));
			path.Text = m_tool;
			Support.Raise(path, "OnValidated", EventArgs.Empty);
			Assert.Equal("", Support.Field<ErrorProvider>(form, "m_pathErrorProvider").GetError(path));

			// Removing DAT rebuilds the unsupported pattern from the unchecked entries left,
			// giving "(\.BIN)$".
			list.SelectedItem = "DAT";
			Support.Raise(Support.Field<Button>(form, "m_extensionRemoveButton"), "OnClick", EventArgs.Empty);
			Support.Field<Button>(form, "m_okButton").PerformClick();
			Assert.Equal(@"(\.BIN)$", m_form.ConfigManager.DiffNotSupportExtension.ToString());
			form.Close();
		}

		[Theory]
		[InlineData("view")]
		[InlineData("diff")]
		public void DoubleClickRunsTheDefaultAction(string action)
		{
			// The form is closed, the host config edited, and a new form shown, so the new
			// settings are what it loads.
			m_form.Close();
			Support.SetConfig("DefaultAction", action);
			Support.SetConfig("DiffToolPath", m_tool);
			Support.SetConfig("DiffSupportExtension", @"(\.TXT)$");
			m_form = Support.ShowMainForm();
			m_form.OpenFolder(m_a, m_b);
			Row("newer.txt").Selected = true;
			string shown = null;
			Support.WhenShown("DetailForm", detail => { shown = detail.Text; detail.Close(); });

			// A selected row double-clicked opens its detail form with "view", or starts the tool
			// with "diff".
			Support.Raise(List, "OnDoubleClick", EventArgs.Empty);

			Assert.Equal(action == "view" ? "newer.txt - Norvitix" : null, shown);
			Assert.Equal(action == "diff", Support.ToolArguments(m_tool, action == "diff") != null);
		}

		[Fact]
		public void MenusAskForTheFoldersAndToolTheyNeed()
		{
			// Menu matches each level by text prefix, so names without the access-key suffix still
			// find the items.
			MenuItem save = Menu("ファイル", "フォルダ差分を保存"), detail = Menu("表示", "詳細"), compare = Menu("ツール", "比較");
			Action popup = () =>
			{
				// The menus' enabled states are set in OnPopup, so it is invoked on each top menu
				// before they are read.
				foreach (string menu in new[] { "ファイル", "表示", "ツール" }) Support.Call(Menu(menu), "OnPopup", EventArgs.Empty);
			};
			Row("newer.txt").Selected = true;
			popup();
			// Two folders but no tool: saving and the detail are on, compare is off.
			Assert.Equal(new[] { true, true, false }, new[] { save.Enabled, detail.Enabled, compare.Enabled });

			// With a tool set but only one folder left, saving and compare are off; reopening m_b
			// turns compare on.
			SetTool(null, null);
			m_form.CloseFolder(m_b);
			Row("newer.txt").Selected = true;
			popup();
			Assert.Equal(new[] { false, true, false }, new[] { save.Enabled, detail.Enabled, compare.Enabled });

			m_form.OpenFolder(m_b);
			popup();
			Assert.True(compare.Enabled);
		}

		[Fact]
		public void OptionsCancelChangesNothing()
		{
			Support.WhenShown("ConfigForm", form =>
			{
				Support.Field<TextBox>(form, "m_diffToolPathTextBox").Text = m_tool;
				Support.Field<RadioButton>(form, "m_viewActionRadioButton").Checked = true;
				Support.Field<Button>(form, "m_cancelButton").PerformClick();
			});

			Menu("ツール", "オプション").PerformClick();

			Assert.Null(m_form.ConfigManager.DiffToolPath);
			// Cancel leaves the tool path unset and the default action at the shipped diff.
			Assert.True(m_form.ConfigManager.DefaultActionIsDiff);
		}

		[Fact]
		public void AboutShowsProductVersionCopyrightAndOpensTheLinkInTheBrowser()
		{
			// A script named xdg-open is put first on PATH, so the link click starts it and it
			// records the address it gets; PATH is restored in finally even if the click throws.
			string browser = Support.WriteTool(m_a, "xdg-open");
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", m_a + Path.PathSeparator + path);
			string[] texts = null;
			LinkLabel link = null;
			Support.WhenShown("AboutForm", form =>
			{
				texts = new[] { Support.Field<Label>(form, "m_versionLabel").Text, Support.Field<Label>(form, "m_authorLabel").Text };
				link = Support.Field<LinkLabel>(form, "m_distLinkLabel");
				Support.Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
				form.Close();
			});

			try
			{
				Menu("ヘルプ", "バージョン情報").PerformClick();
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}

			Assert.Equal("Norvitix Version 1.0.0", texts[0]);
			Assert.Equal(((AssemblyCopyrightAttribute)typeof(MainForm).Assembly.GetCustomAttribute(typeof(AssemblyCopyrightAttribute))).Copyright, texts[1]);
			Assert.StartsWith("Copyright", texts[1]);
			Assert.True(link.LinkVisited);
			Assert.Equal(new[] { "http://downloads.example/soft/archive-tool.html" }, Support.ToolArguments(browser));
		}

		[Fact]
		public void ExitKeepsBoundsAndOptionsForTheNextStartAndRemovesTheExtractionFolder()
		{
			m_form.ConfigManager.DiffToolPath = m_tool;
			m_form.ConfigManager.DiffSupportExtensionColor = Color.FromArgb(255, 1, 2, 3);
			m_form.ConfigManager.DiffNotSupportExtension = new Regex(@"(\.DAT)$", RegexOptions.IgnoreCase);
			m_form.ConfigManager.DefaultActionIsView = true;
			m_form.Bounds = new Rectangle(20, 30, 500, 400);
			// The extraction folder exists while the form is open and must be gone after exit.
			string extractFolder = Support.Field<string>(m_form.DiffDataManager, "m_extractFolderPath");
			Assert.True(Directory.Exists(extractFolder));

			// Exit saves bounds and options into the host config, and the new MainForm below reads
			// them back.
			Menu("ファイル", "アプリケーションの終了").PerformClick();

			Assert.False(Directory.Exists(extractFolder));
			m_form = Support.ShowMainForm();
			ConfigManager config = m_form.ConfigManager;
			Assert.Equal(new Rectangle(20, 30, 500, 400), config.MainFormRectangle);
			Assert.Equal(new Point(20, 30), m_form.Location);
			Assert.Equal(m_tool, config.DiffToolPath);
			// Save writes a colour as a signed ARGB integer, read back through Color.FromArgb, so
			// the two are compared as ARGB values.
			Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), config.DiffSupportExtensionColor.ToArgb());
			Assert.Equal(Color.Black, config.DefaultColor);
			Assert.True(config.DiffNotSupportExtension.IsMatch("A.dat"));
			// Values left unset come back as their empty forms: no supported pattern, and an empty
			// DetailFormRectangle since no detail form was shown.
			Assert.Null(config.DiffSupportExtension);
			Assert.True(config.DefaultActionIsView);
			Assert.True(config.DetailFormRectangle.IsEmpty);
		}

		[Fact]
		public void AConfigManagerThatIsNotDisposedSavesNothingFromTheFinalizer()
		{
			// The host config is removed so that any write from the finalizer would recreate it;
			// its bytes go back in finally.
			byte[] saved = File.ReadAllBytes(ConfigFixture.HostConfig);
			File.Delete(ConfigFixture.HostConfig);
			try
			{
				// what the finalizer thread runs, where an exception would end the program
				Support.Call(m_form.ConfigManager, "Finalize");
				Assert.False(File.Exists(ConfigFixture.HostConfig));
			}
			finally
			{
				File.WriteAllBytes(ConfigFixture.HostConfig, saved);
			}
		}
	}
}
