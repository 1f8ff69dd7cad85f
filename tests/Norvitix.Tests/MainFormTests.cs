/*
 * TwoFolderTests makes two temporary folders with a file for each comparison case, resets the host
 * config and shows a MainForm; MainFormTests uses it to check the start state, opening, dropping
 * and closing folders, sorting and export. Helpers find private controls by reflection and menu
 * items by text prefix. Dispose stops any WhenShown timer still waiting before it closes the form,
 * so a handler cannot act on a later test's forms.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Norvitix;
using Xunit;

namespace Norvitix.Tests
{
	/// <summary>Two folders holding a file of each kind, and the main window shown.</summary>
	public abstract class TwoFolderTests : IDisposable
	{
		protected static readonly DateTime T0 = new DateTime(2024, 1, 1, 10, 0, 0);
		protected static readonly DateTime T1 = new DateTime(2024, 1, 2, 10, 0, 0);
		protected readonly string m_a = Support.NewFolder();
		protected readonly string m_b = Support.NewFolder();
		protected MainForm m_form;

		protected TwoFolderTests()
		{
			Support.ResetConfig();
			// a file of each kind: same, same time other size, newer, older, missing after
			// present, present after missing
			Support.WriteFile(m_a, "same.txt", "abc", T0);
			// Half a second apart, yet the list still marks the pair equal: times are compared to
			// the second.
			Support.WriteFile(m_b, "same.txt", "abc", T0.AddMilliseconds(500));
			Support.WriteFile(m_a, "sized.txt", "abc", T0);
			// Same time but another size gives the "?" marker.
			Support.WriteFile(m_b, "sized.txt", "abcd", T0);
			Support.WriteFile(m_a, "newer.txt", "abc", T0);
			Support.WriteFile(m_b, "newer.txt", "abc", T1);
			Support.WriteFile(m_a, "older.txt", "abc", T1);
			Support.WriteFile(m_b, "older.txt", "abc", T0);
			Support.WriteFile(m_a, "onlyA.dat", "abc", T0);
			// The copy sits in a subfolder, so its row is named with the folder part,
			// sub\onlyB.txt.
			Support.WriteFile(m_b, Path.Combine("sub", "onlyB.txt"), "abc", T0);
			m_form = Support.ShowMainForm();
		}

		public virtual void Dispose()
		{
			Support.StopWaiting();
			// closing a shown form disposes it
			if (!m_form.IsDisposed) m_form.Close();
			Directory.Delete(m_a, true);
			Directory.Delete(m_b, true);
		}

		protected ListView List
		{
			get { return Support.Field<ListView>(m_form, "m_diffListView"); }
		}

		protected string StatusText
		{
			get { return Support.Field<StatusBar>(m_form, "m_statusBar").Text; }
		}

		protected ListViewItem Row(string name)
		{
			// Single throws when no row, or more than one row, has this name.
			return List.Items.Cast<ListViewItem>().Single(item => item.Text == name);
		}

		protected MenuItem Menu(params string[] texts)
		{
			Menu.MenuItemCollection items = m_form.Menu.MenuItems;
			MenuItem item = null;
			foreach (string text in texts)
			{
				// A prefix match at each level, so "ファイル" finds "ファイル(&F)"; Single throws on no
				// match or several.
				item = items.Cast<MenuItem>().Single(i => i.Text.StartsWith(text));
				items = item.MenuItems;
			}
			return item;
		}
	}

	[Collection("Norvitix")]
	public class MainFormTests : TwoFolderTests
	{
		[Fact]
		public void StartShowsAnEmptyListWithItsMenusAndIcon()
		{
			Assert.Equal("0個のファイル", StatusText);
			Assert.Equal(0, List.Items.Count);
			Assert.Equal(new[] { "ファイル(&F)", "編集(&E)", "表示(&V)", "ツール(&T)", "ヘルプ(&H)" },
				m_form.Menu.MenuItems.Cast<MenuItem>().Select(item => item.Text));
			Assert.NotNull(m_form.Icon);
			// One state image for each eCompareStatus value.
			Assert.Equal(3, Support.Field<ImageList>(m_form, "m_statusImageList").Images.Count);
			// settings come from the config file: the shipped default action is diff
			Assert.True(m_form.ConfigManager.DefaultActionIsDiff);
			Assert.False(m_form.HasDiffTool);
		}

		[Fact]
		public void OpenFolderMarksEachCopyAgainstTheColumnToItsLeft()
		{
			m_form.OpenFolder(m_a, m_b);

			Assert.Equal("6個のファイル", StatusText);
			Assert.Equal(3, List.Columns.Count);
			// The column title is the folder's last path part with a trailing backslash.
			Assert.Equal("2: " + Path.GetFileName(m_b) + "\\", List.Columns[2].Text);
			// marker, then state icon: 0 same, 1 different, 2 missing
			string[,] expected = {
				{ "same.txt", "=", "0" }, { "sized.txt", "?", "1" }, { "newer.txt", "<", "1" },
				{ "older.txt", ">", "1" }, { "onlyA.dat", "-", "2" }, { "sub\\onlyB.txt", "+", "2" } };
			for (int i = 0; i < expected.GetLength(0); i++)
			{
				ListViewItem row = Row(expected[i, 0]);
				Assert.StartsWith(expected[i, 1], row.SubItems[2].Text);
				Assert.Equal(int.Parse(expected[i, 2]), row.StateImageIndex);
			}
			Assert.Equal(T0.ToString(), Row("same.txt").SubItems[1].Text);
			Assert.Equal("= " + T0.AddMilliseconds(500).ToString(), Row("same.txt").SubItems[2].Text);
			// A file missing from folder 1 leaves its cell empty, while a missing copy in a later
			// column shows just "-".
			Assert.Equal("", Row("sub\\onlyB.txt").SubItems[1].Text);
			Assert.Equal("-", Row("onlyA.dat").SubItems[2].Text);
		}

		[Fact]
		public void AnEmptyFolderOrAMissingPathAddsNothing()
		{
			string empty = Support.NewFolder();
			// An empty folder and a path that does not exist each add no folder row, leaving only
			// m_a's column.
			m_form.OpenFolder(m_a, empty, Path.Combine(empty, "none"));
			Directory.Delete(empty);

			Assert.Equal(2, List.Columns.Count);
			Assert.Equal(1, m_form.DiffDataSet.Tables["FolderPathTable"].Rows.Count);
		}

		[Fact]
		public void DroppedFoldersAreOpened()
		{
			DataObject data = new DataObject(DataFormats.FileDrop, new[] { m_a, m_b });
			Support.Raise(List, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));

			Assert.Equal(3, List.Columns.Count);
			Assert.Equal("6個のファイル", StatusText);
		}

		[Fact]
		public void CloseRemovesTheFolderAndTheRowsOnlyItHeld()
		{
			m_form.OpenFolder(m_a, m_b);
			MenuItem close = Menu("ファイル", "閉じる");
			Assert.Equal(new[] { "1: " + m_a, "2: " + m_b }, close.MenuItems.Cast<MenuItem>().Select(item => item.Text));

			// Closing folder 2 drops sub\onlyB.txt, held only there, and onlyA.dat is no longer
			// missing anywhere, so its state goes back to 0.
			close.MenuItems[1].PerformClick();

			Assert.Equal(2, List.Columns.Count);
			Assert.Equal("5個のファイル", StatusText);
			Assert.DoesNotContain(List.Items.Cast<ListViewItem>(), item => item.Text == "sub\\onlyB.txt");
			Assert.Equal(0, Row("onlyA.dat").StateImageIndex);
			Assert.Equal(new[] { "1: " + m_a }, Menu("ファイル", "閉じる").MenuItems.Cast<MenuItem>().Select(item => item.Text));

			Menu("ファイル", "すべて閉じる").PerformClick();

			Assert.Equal("0個のファイル", StatusText);
			Assert.False(Menu("ファイル", "閉じる").Enabled);
		}

		[Fact]
		public void ColumnClickSortsByTimeAndAgainReverses()
		{
			m_form.OpenFolder(m_a, m_b);

			// Column 2 is m_b's cell: onlyA.dat's "-" sorts first as text, then older.txt,
			// same.txt, sized.txt and sub\onlyB.txt, all at T0 to the second and so ordered by
			// name, then newer.txt at T1.
			Support.Raise(List, "OnColumnClick", new ColumnClickEventArgs(2));
			string[] ascending = List.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
			Support.Raise(List, "OnColumnClick", new ColumnClickEventArgs(2));
			string[] descending = List.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();

			// by the time after the marker to the second, then by name; a cell without a time
			// ("-") orders as text
			Assert.Equal(new[] { "onlyA.dat", "older.txt", "same.txt", "sized.txt", "sub\\onlyB.txt", "newer.txt" }, ascending);
			Assert.Equal(ascending.Reverse(), descending);
		}

		[Theory]
		[InlineData(".csv", "\"相違あり\",\"newer.txt\",\"{0}\",\"更新\",\"{1}\"")]
		[InlineData(".txt", "相違あり\tnewer.txt\t{0}\t更新\t{1}")]
		[InlineData(".html", "   <td>相違あり</td>")]
		public void SaveWritesTheComparisonInTheFormatOfTheExtension(string extension, string newerLine)
		{
			m_form.OpenFolder(m_a, m_b);
			string file = Path.Combine(m_a, "diff" + extension);

			// ExportDiffList is private and reached by reflection; the file is read back as
			// Shift-JIS.
			Support.Call(m_form, "ExportDiffList", file);

			string text = File.ReadAllText(file, Encoding.GetEncoding("shift-jis"));
			Assert.Contains(string.Format(newerLine, T0, T1), text);
			if (extension == ".html")
			{
				Assert.StartsWith("<html>", text);
				Assert.Contains("   <td>[→]</td>", text);
				Assert.EndsWith("</html>" + Environment.NewLine, text);
			}
		}

		[Fact]
		public void SavedLinesGiveTheStateOfEachCopy()
		{
			Support.WriteFile(m_a, "say\"hi\".txt", "abc", T0);
			m_form.OpenFolder(m_a, m_b);
			// An extension the export does not recognise gets the CSV form.
			string file = Path.Combine(m_a, "diff.unknown");

			Support.Call(m_form, "ExportDiffList", file);

			string[] lines = File.ReadAllLines(file, Encoding.GetEncoding("shift-jis"));
			string b = Path.GetFileName(m_b);
			// The header quotes each folder's last path part with a trailing backslash.
			Assert.Equal(string.Format("\"[状態]\",\"[ファイル]\",\"{0}\\\",\"[→]\",\"{1}\\\"", Path.GetFileName(m_a), b), lines[0]);
			string[] expected = {
				"\"\",\"same.txt\",\"{0}\",\"同じ\",\"{2}\"",
				"\"相違あり\",\"sized.txt\",\"{0}\",\"不明\",\"{0}\"",
				"\"相違あり\",\"older.txt\",\"{1}\",\"遡行\",\"{0}\"",
				"\"欠損あり\",\"onlyA.dat\",\"{0}\",\"削除\",\"\"",
				"\"欠損あり\",\"sub\\onlyB.txt\",\"\",\"追加\",\"{0}\"",
				// a quote inside a field is doubled
				"\"欠損あり\",\"say\"\"hi\"\".txt\",\"{0}\",\"削除\",\"\"" };
			foreach (string line in expected)
			{
				Assert.Contains(string.Format(line, T0, T1, T0.AddMilliseconds(500)), lines);
			}
			// A header plus seven files: the six shared cases and say"hi".txt.
			Assert.Equal(8, lines.Length);
		}
	}
}
