/*
 * Builds an archive of a two-file folder with an external archiver, opens it beside that folder in
 * a shown MainForm, and checks the rows, the extracted members and the arguments the diff tool
 * gets. The constructor resets the host config, writes a.txt and sub/b.txt with one write time,
 * then shows the form. Dispose closes the form and deletes both temporary folders. Archives are
 * written into a separate work folder, so they are never listed as files of the compared folder.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Norvitix;
using Xunit;

namespace Norvitix.Tests
{
	/// <summary>Archives made here by Debian's zip, lha, gcab and tar from a folder's files.</summary>
	[Collection("Norvitix")]
	public class ArchiveTests : IDisposable
	{
		/// <summary>
		/// Both files get this time, and each member row is expected to show "=" with it, so the
		/// archive's copies must keep the folder's time and size.
		/// </summary>
		private static readonly DateTime T0 = new DateTime(2024, 1, 1, 10, 0, 0);
		private readonly string m_folder = Support.NewFolder();
		private readonly string m_work = Support.NewFolder();
		private readonly MainForm m_form;

		public ArchiveTests()
		{
			Support.ResetConfig();
			Support.WriteFile(m_folder, "a.txt", "alpha", T0);
			Support.WriteFile(m_folder, Path.Combine("sub", "b.txt"), "beta", T0);
			m_form = Support.ShowMainForm();
		}

		public void Dispose()
		{
			m_form.Close();
			Directory.Delete(m_folder, true);
			Directory.Delete(m_work, true);
		}

		private string MakeArchive(string kind)
		{
			// A kind not handled below falls through the switch and gives back a path where
			// nothing was written.
			string archive = Path.Combine(m_work, "folder." + kind);
			switch (kind)
			{
				// Each archiver runs in m_folder, so members keep relative names, and Run fails
				// the test on a non-zero exit code. zip also stores the sub/ directory entry, yet
				// only the two files are expected as rows.
				case "zip": Support.Run("zip", "-q " + archive + " a.txt sub/ sub/b.txt", m_folder); break;
				case "lzh": Support.Run("lha", "a " + archive + " a.txt sub/b.txt", m_folder); break;
				case "cab": Support.Run("gcab", "-c " + archive + " a.txt sub/b.txt", m_folder); break;
				case "tgz": Support.Run("tar", "czf " + archive + " a.txt sub/b.txt", m_folder); break;
			}
			return archive;
		}

		[Theory]
		[InlineData("zip")]
		[InlineData("lzh")]
		[InlineData("cab")]
		[InlineData("tgz")]
		public void AnArchiveOpensBesideAFolderAndItsMembersExtract(string kind)
		{
			string archive = MakeArchive(kind);

			m_form.OpenFolder(m_folder, archive);

			ListView list = Support.Field<ListView>(m_form, "m_diffListView");
			// Column 0 is the file name and column 1 the folder, so the archive becomes column 2,
			// titled with its number and its file name.
			Assert.Equal("2: folder." + kind, list.Columns[2].Text);
			Assert.Equal(new[] { "a.txt", "sub\\b.txt" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));
			// same size and time as the folder's copy
			Assert.All(list.Items.Cast<ListViewItem>(), item => Assert.Equal("= " + T0.ToString(), item.SubItems[2].Text));
			Assert.All(list.Items.Cast<ListViewItem>(), item => Assert.Equal(0, item.StateImageIndex));
			// the member keeps the name the archive gives it
			Assert.Contains("sub/b.txt", m_form.DiffDataSet.Tables["FileInfoTable"].Rows.Cast<DataRow>().Select(row => row["FilePath"].ToString()));

			// Index 0 is the folder's copy and index 1 the member extracted to a file of its own.
			string[] files = m_form.DiffDataManager.GetFileFullNameList(m_form.DiffDataSet, "sub\\b.txt", null);

			Assert.Equal(Path.Combine(m_folder, "sub", "b.txt"), files[0]);
			Assert.Equal("b.txt", Path.GetFileName(files[1]));
			// The extracted path holds no backslash, unlike the row name, and must contain the
			// member's text.
			Assert.DoesNotContain("\\", files[1]);
			Assert.Equal("beta", File.ReadAllText(files[1]));
		}

		[Fact]
		public void CompareStartsTheToolOnTheExtractedMember()
		{
			string tool = Support.WriteTool(m_work);
			m_form.ConfigManager.DiffToolPath = tool;
			// With .txt marked supported, a.txt needs no confirmation box, so ExecuteDiff starts
			// the tool at once.
			m_form.ConfigManager.DiffSupportExtension = new Regex(@"(\.TXT)$", RegexOptions.IgnoreCase);
			m_form.OpenFolder(m_folder, MakeArchive("zip"));

			m_form.ExecuteDiff("a.txt");

			string[] arguments = Support.ToolArguments(tool);
			Assert.Equal(Path.Combine(m_folder, "a.txt"), arguments[0]);
			// Reading "alpha" from the second argument shows the member was extracted before the
			// tool was started.
			Assert.Equal("alpha", File.ReadAllText(arguments[1]));
		}

		[Fact]
		public void AFileThatIsNoArchiveAddsNothing()
		{
			// A plain text file with a .zip name: no archiver claims it, so OpenFolder adds no
			// folder row and no column.
			string note = Support.WriteFile(m_work, "note.zip", "no archive", T0);

			m_form.OpenFolder(m_folder, note);

			Assert.Null(new ArchiveExtractor(note).Archiver);
			Assert.Equal(1, m_form.DiffDataSet.Tables["FolderPathTable"].Rows.Count);
			Assert.Equal(2, Support.Field<ListView>(m_form, "m_diffListView").Columns.Count);
		}

		[Fact]
		public void TheOpenDialogListsEachArchiverThatLoads()
		{
			// One pattern for each archiver that loaded, in this order; the dialog's filter starts
			// with them and ends in an all-files entry.
			Assert.Equal("*.zip;*.lzh;*.cab;*.tgz", ArchiveExtractor.GetDialogFilter());
			Assert.StartsWith("書庫ファイル(*.zip;*.lzh;*.cab;*.tgz)|*.zip;*.lzh;*.cab;*.tgz|すべてのファイル(*.*)|*.*",
				Support.Field<OpenFileDialog>(m_form, "m_openFileDialog").Filter);
			Assert.True(Support.Field<MenuItem>(m_form, "m_fileOpenArchiveMenuItem").Enabled);
		}
	}
}
