/*
 * A settings dialog that loads values from the shared ConfigManager into four tabs when the form
 * loads, lets the user edit them, and writes them back only when OK is clicked. The tabs hold the
 * compare tool's path and options, three list-view text colours, the extension list and the
 * double-click action. Extension sets live in the config as regular expressions shaped like
 * "(\.A|\.B)$". The load handler takes that pattern apart into checked and unchecked list items,
 * and the OK handler rebuilds it in the same shape. Validation handlers only show ErrorProvider
 * icons and switch the Add button on or off.
 */
namespace Norvitix {

using System;
using System.Windows.Forms;
using System.Drawing;

public class ConfigForm : Form {

    /// <summary>
    /// Read in OnConfigFormLoad and written only in OnOkClick, so closing with Cancel leaves it
    /// untouched.
    /// </summary>
    private ConfigManager m_config;

    // ツール:コントロール郡
    private TabControl m_groupTabControl;
    private TabPage m_toolTabPage;
    private TabPage m_extensionTabPage;
    private TabPage m_colorTabPage;
    private TabPage m_actionTabPage;
    private Button m_okButton;
    private Button m_cancelButton;

    private Label m_toolLabel;
    private Label m_diffToolPathLabel;
    private TextBox m_diffToolPathTextBox;
    private Label m_diffToolOptionLabel;
    private TextBox m_diffToolOptionTextBox;

    private Label m_diffSupportExtensionColorLabel;
    private Label m_diffNonSupportExtensionColorLabel;
    private Label m_defaultColorLabel;
    private Label m_colorHelpLabel;

    private TextBox m_extensionTextBox;
    private Button m_extensionAddButton;
    private Button m_extensionRemoveButton;
    private Label m_diffExtensionHelpLabel;

    private Label m_defaultActionLabel;
    private Panel m_actionGroupPanel;
    private RadioButton m_viewActionRadioButton;
    private RadioButton m_diffActionRadioButton;

    /// <summary>
    /// There are two providers so the path box and the extension box can show or clear their error
    /// icons independently.
    /// </summary>
    private ErrorProvider m_pathErrorProvider;
    private ErrorProvider m_extensionErrorProvider;

    /// <summary>
    /// The list is sorted. A checked item means the tool supports that extension, and an unchecked
    /// item means it does not.
    /// </summary>
    private CheckedListBox m_extensionListBox;

    /// <summary>
    /// One dialog serves all three colour labels. Each click handler first loads it with that
    /// label's current colour.
    /// </summary>
    private ColorDialog m_colorDialog;

	// 必要なデザイナ変数です。
	private System.ComponentModel.Container components = null;

	/// <summary>
	/// Settings are copied into the controls in the Load event, not here, so config must not be
	/// null by the time the form is shown.
	/// </summary>
	public ConfigForm(ConfigManager config)
	{
		InitializeComponent();
        m_config = config;
	}

	/// <summary>
	/// 使用されているすべてのリソースをクリーンアップします。
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	#region Windows フォーム デザイナ生成コード
	/// <summary>
	/// デザイナ サポートに必要なメソッドです。
	/// このメソッドの内容をコード エディタで変更しないでください。
	/// </summary>
	private void InitializeComponent()
	{
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConfigForm));
	  this.m_groupTabControl = new System.Windows.Forms.TabControl();
      this.m_toolTabPage = new System.Windows.Forms.TabPage();
	  this.m_diffToolOptionLabel = new System.Windows.Forms.Label();
	  this.m_diffToolPathLabel = new System.Windows.Forms.Label();
	  this.m_toolLabel = new System.Windows.Forms.Label();
	  this.m_diffToolOptionTextBox = new System.Windows.Forms.TextBox();
	  this.m_diffToolPathTextBox = new System.Windows.Forms.TextBox();
      this.m_colorTabPage = new System.Windows.Forms.TabPage();
      this.m_colorHelpLabel = new System.Windows.Forms.Label();
      this.m_defaultColorLabel = new System.Windows.Forms.Label();
      this.m_diffNonSupportExtensionColorLabel = new System.Windows.Forms.Label();
	  this.m_diffSupportExtensionColorLabel = new System.Windows.Forms.Label();
	  this.m_extensionTabPage = new System.Windows.Forms.TabPage();
      this.m_diffExtensionHelpLabel = new System.Windows.Forms.Label();
      this.m_extensionListBox = new System.Windows.Forms.CheckedListBox();
      this.m_extensionRemoveButton = new System.Windows.Forms.Button();
      this.m_extensionAddButton = new System.Windows.Forms.Button();
      this.m_extensionTextBox = new System.Windows.Forms.TextBox();
      this.m_actionTabPage = new System.Windows.Forms.TabPage();
      this.m_actionGroupPanel = new System.Windows.Forms.Panel();
      this.m_diffActionRadioButton = new System.Windows.Forms.RadioButton();
      this.m_viewActionRadioButton = new System.Windows.Forms.RadioButton();
      this.m_defaultActionLabel = new System.Windows.Forms.Label();
      this.m_okButton = new System.Windows.Forms.Button();
      this.m_cancelButton = new System.Windows.Forms.Button();
      this.m_pathErrorProvider = new System.Windows.Forms.ErrorProvider();
      this.m_extensionErrorProvider = new System.Windows.Forms.ErrorProvider();
      this.m_colorDialog = new System.Windows.Forms.ColorDialog();
      this.m_groupTabControl.SuspendLayout();
      this.m_toolTabPage.SuspendLayout();
      this.m_colorTabPage.SuspendLayout();
      this.m_extensionTabPage.SuspendLayout();
      this.m_actionTabPage.SuspendLayout();
      this.m_actionGroupPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_groupTabControl
      // 
      this.m_groupTabControl.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right | AnchorStyles.Bottom;
      this.m_groupTabControl.Controls.Add(this.m_toolTabPage);
      this.m_groupTabControl.Controls.Add(this.m_extensionTabPage);
      this.m_groupTabControl.Controls.Add(this.m_colorTabPage);
      this.m_groupTabControl.Controls.Add(this.m_actionTabPage);
      this.m_groupTabControl.Location = new System.Drawing.Point(8, 8);
      this.m_groupTabControl.Name = "m_groupTabControl";
      this.m_groupTabControl.SelectedIndex = 0;
      this.m_groupTabControl.Size = new System.Drawing.Size(374, 218);
      this.m_groupTabControl.TabIndex = 0;
      // 
      // m_toolTabPage
      // 
      this.m_toolTabPage.Controls.Add(this.m_diffToolOptionLabel);
	  this.m_toolTabPage.Controls.Add(this.m_diffToolPathLabel);
	  this.m_toolTabPage.Controls.Add(this.m_toolLabel);
	  this.m_toolTabPage.Controls.Add(this.m_diffToolOptionTextBox);
	  this.m_toolTabPage.Controls.Add(this.m_diffToolPathTextBox);
	  this.m_toolTabPage.Location = new System.Drawing.Point(4, 21);
	  this.m_toolTabPage.Name = "m_toolTabPage";
	  this.m_toolTabPage.Size = new System.Drawing.Size(366, 193);
	  this.m_toolTabPage.TabIndex = 0;
	  this.m_toolTabPage.Text = "ツール";
	  // 
	  // m_diffToolOptionLabel
	  // 
	  this.m_diffToolOptionLabel.Location = new System.Drawing.Point(16, 64);
	  this.m_diffToolOptionLabel.Name = "m_diffToolOptionLabel";
	  this.m_diffToolOptionLabel.Size = new System.Drawing.Size(64, 16);
	  this.m_diffToolOptionLabel.TabIndex = 3;
	  this.m_diffToolOptionLabel.Text = "オプション";
	  this.m_diffToolOptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	  // 
	  // m_diffToolPathLabel
	  // 
	  this.m_diffToolPathLabel.Location = new System.Drawing.Point(16, 40);
	  this.m_diffToolPathLabel.Name = "m_diffToolPathLabel";
	  this.m_diffToolPathLabel.Size = new System.Drawing.Size(64, 16);
	  this.m_diffToolPathLabel.TabIndex = 1;
	  this.m_diffToolPathLabel.Text = "パス";
	  this.m_diffToolPathLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
	  // 
	  // m_toolLabel
	  // 
	  this.m_toolLabel.Location = new System.Drawing.Point(16, 16);
	  this.m_toolLabel.Name = "m_toolLabel";
	  this.m_toolLabel.Size = new System.Drawing.Size(100, 16);
	  this.m_toolLabel.TabIndex = 0;
	  this.m_toolLabel.Text = "ファイル比較ツール";
	  this.m_toolLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	  // 
	  // m_diffToolOptionTextBox
	  // 
      this.m_diffToolOptionTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
	  this.m_diffToolOptionTextBox.Location = new System.Drawing.Point(88, 64);
	  this.m_diffToolOptionTextBox.Name = "m_diffToolOptionTextBox";
	  this.m_diffToolOptionTextBox.Size = new System.Drawing.Size(222, 19);
	  this.m_diffToolOptionTextBox.TabIndex = 4;
	  this.m_diffToolOptionTextBox.Text = "";
	  // 
	  // m_diffToolPathTextBox
	  // 
      this.m_diffToolPathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
	  this.m_pathErrorProvider.SetIconPadding(this.m_diffToolPathTextBox, 4);
	  this.m_diffToolPathTextBox.Location = new System.Drawing.Point(88, 40);
	  this.m_diffToolPathTextBox.Name = "m_diffToolPathTextBox";
	  this.m_diffToolPathTextBox.Size = new System.Drawing.Size(222, 19);
	  this.m_diffToolPathTextBox.TabIndex = 2;
	  this.m_diffToolPathTextBox.Text = "";
      this.m_diffToolPathTextBox.Validated += new EventHandler(this.OnDiffToolPathTextBoxValidated);
	  // 
	  // m_colorTabPage
	  // 
      this.m_colorTabPage.Controls.Add(this.m_colorHelpLabel);
      this.m_colorTabPage.Controls.Add(this.m_defaultColorLabel);
      this.m_colorTabPage.Controls.Add(this.m_diffNonSupportExtensionColorLabel);
	  this.m_colorTabPage.Controls.Add(this.m_diffSupportExtensionColorLabel);
	  this.m_colorTabPage.Location = new System.Drawing.Point(4, 21);
	  this.m_colorTabPage.Name = "m_colorTabPage";
	  this.m_colorTabPage.Size = new System.Drawing.Size(366, 193);
	  this.m_colorTabPage.TabIndex = 2;
	  this.m_colorTabPage.Text = "色";
	  // 
	  // m_colorHelpLabel
	  // 
	  this.m_colorHelpLabel.Location = new System.Drawing.Point(32, 160);
	  this.m_colorHelpLabel.Name = "m_colorHelpLabel";
	  this.m_colorHelpLabel.Size = new System.Drawing.Size(320, 16);
	  this.m_colorHelpLabel.TabIndex = 3;
	  this.m_colorHelpLabel.Text = "上の文字をクリックすると、リストビューの文字色を変更できます。";
	  // 
	  // m_defaultColorLabel
	  // 
	  this.m_defaultColorLabel.BackColor = System.Drawing.SystemColors.Window;
	  this.m_defaultColorLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	  this.m_defaultColorLabel.Cursor = System.Windows.Forms.Cursors.Hand;
	  this.m_defaultColorLabel.Location = new System.Drawing.Point(32, 104);
	  this.m_defaultColorLabel.Name = "m_defaultColorLabel";
	  this.m_defaultColorLabel.Size = new System.Drawing.Size(216, 32);
	  this.m_defaultColorLabel.TabIndex = 2;
	  this.m_defaultColorLabel.Text = "ツールがサポートしてるか不明な拡張子";
	  this.m_defaultColorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	  this.m_defaultColorLabel.Click += new System.EventHandler(this.OnDefaultColorLabelClick);
	  // 
	  // m_diffNonSupportExtensionColorLabel
	  // 
	  this.m_diffNonSupportExtensionColorLabel.BackColor = System.Drawing.SystemColors.Window;
	  this.m_diffNonSupportExtensionColorLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	  this.m_diffNonSupportExtensionColorLabel.Cursor = System.Windows.Forms.Cursors.Hand;
	  this.m_diffNonSupportExtensionColorLabel.Location = new System.Drawing.Point(32, 64);
	  this.m_diffNonSupportExtensionColorLabel.Name = "m_diffNonSupportExtensionColorLabel";
	  this.m_diffNonSupportExtensionColorLabel.Size = new System.Drawing.Size(216, 32);
	  this.m_diffNonSupportExtensionColorLabel.TabIndex = 1;
	  this.m_diffNonSupportExtensionColorLabel.Text = "ツールがサポートしていない拡張子";
	  this.m_diffNonSupportExtensionColorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	  this.m_diffNonSupportExtensionColorLabel.Click += new System.EventHandler(this.OnDiffNonSupportExtensionColorLabelClick);
	  // 
	  // m_diffSupportExtensionColorLabel
	  // 
	  this.m_diffSupportExtensionColorLabel.BackColor = System.Drawing.SystemColors.Window;
	  this.m_diffSupportExtensionColorLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	  this.m_diffSupportExtensionColorLabel.Cursor = System.Windows.Forms.Cursors.Hand;
	  this.m_diffSupportExtensionColorLabel.Location = new System.Drawing.Point(32, 24);
	  this.m_diffSupportExtensionColorLabel.Name = "m_diffSupportExtensionColorLabel";
	  this.m_diffSupportExtensionColorLabel.Size = new System.Drawing.Size(216, 32);
	  this.m_diffSupportExtensionColorLabel.TabIndex = 0;
	  this.m_diffSupportExtensionColorLabel.Text = "ツールがサポートしている拡張子";
	  this.m_diffSupportExtensionColorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	  this.m_diffSupportExtensionColorLabel.Click += new System.EventHandler(this.OnDiffSupportExtensionColorLabelClick);
	  // 
	  // m_extensionTabPage
	  // 
      this.m_extensionTabPage.Controls.Add(this.m_diffExtensionHelpLabel);
      this.m_extensionTabPage.Controls.Add(this.m_extensionListBox);
      this.m_extensionTabPage.Controls.Add(this.m_extensionRemoveButton);
      this.m_extensionTabPage.Controls.Add(this.m_extensionAddButton);
      this.m_extensionTabPage.Controls.Add(this.m_extensionTextBox);
	  this.m_extensionTabPage.Location = new System.Drawing.Point(4, 21);
	  this.m_extensionTabPage.Name = "m_extensionTabPage";
	  this.m_extensionTabPage.Size = new System.Drawing.Size(366, 193);
	  this.m_extensionTabPage.TabIndex = 1;
	  this.m_extensionTabPage.Text = "拡張子";
	  // 
	  // m_diffExtensionHelpLabel
	  // 
      this.m_diffExtensionHelpLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right | AnchorStyles.Bottom;
	  this.m_diffExtensionHelpLabel.Location = new System.Drawing.Point(160, 96);
	  this.m_diffExtensionHelpLabel.Name = "m_diffExtensionHelpLabel";
	  this.m_diffExtensionHelpLabel.Size = new System.Drawing.Size(176, 72);
	  this.m_diffExtensionHelpLabel.TabIndex = 4;
	  this.m_diffExtensionHelpLabel.Text = "入力した拡張子を拡張子リストに追加して、リストの項目をチェックすると、ツールで対応している意味になります。チェックをはずすとツールで対応していない意味になります。";
	  // 
	  // m_extensionListBox
	  // 
      this.m_extensionListBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left;
	  this.m_extensionListBox.IntegralHeight = false;
	  this.m_extensionListBox.Location = new System.Drawing.Point(32, 48);
	  this.m_extensionListBox.Name = "m_extensionListBox";
	  this.m_extensionListBox.ScrollAlwaysVisible = true;
	  this.m_extensionListBox.Size = new System.Drawing.Size(112, 120);
	  this.m_extensionListBox.Sorted = true;
	  this.m_extensionListBox.TabIndex = 1;
	  // 
	  // m_extensionRemoveButton
	  // 
	  this.m_extensionRemoveButton.Enabled = false;
	  this.m_extensionRemoveButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
	  this.m_extensionRemoveButton.Location = new System.Drawing.Point(152, 56);
	  this.m_extensionRemoveButton.Name = "m_extensionRemoveButton";
	  this.m_extensionRemoveButton.Size = new System.Drawing.Size(75, 24);
	  this.m_extensionRemoveButton.TabIndex = 3;
	  this.m_extensionRemoveButton.Text = "削除";
      this.m_extensionRemoveButton.Click += new EventHandler(this.OnExtensionRemoveButtonClick);
	  // 
	  // m_extensionAddButton
	  // 
	  this.m_extensionAddButton.Enabled = false;
	  this.m_extensionAddButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
	  this.m_extensionAddButton.Location = new System.Drawing.Point(152, 24);
	  this.m_extensionAddButton.Name = "m_extensionAddButton";
	  this.m_extensionAddButton.Size = new System.Drawing.Size(75, 24);
	  this.m_extensionAddButton.TabIndex = 2;
	  this.m_extensionAddButton.Text = "追加";
      this.m_extensionAddButton.Click += new EventHandler(this.OnExtensionAddButtonClick);
	  // 
	  // m_extensionTextBox
	  // 
	  this.m_extensionErrorProvider.SetIconAlignment(this.m_extensionTextBox, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
	  this.m_extensionErrorProvider.SetIconPadding(this.m_extensionTextBox, 4);
	  this.m_extensionTextBox.ImeMode = System.Windows.Forms.ImeMode.Off;
	  this.m_extensionTextBox.Location = new System.Drawing.Point(32, 24);
	  this.m_extensionTextBox.Name = "m_extensionTextBox";
	  this.m_extensionTextBox.Size = new System.Drawing.Size(112, 19);
	  this.m_extensionTextBox.TabIndex = 0;
	  this.m_extensionTextBox.Text = "";
      this.m_extensionTextBox.Validated += new EventHandler(this.OnExtensionTextBoxValidated);
	  // 
	  // m_actionTabPage
	  // 
      this.m_actionTabPage.Controls.Add(this.m_actionGroupPanel);
	  this.m_actionTabPage.Controls.Add(this.m_defaultActionLabel);
	  this.m_actionTabPage.Location = new System.Drawing.Point(4, 21);
	  this.m_actionTabPage.Name = "m_actionTabPage";
	  this.m_actionTabPage.Size = new System.Drawing.Size(366, 193);
	  this.m_actionTabPage.TabIndex = 3;
	  this.m_actionTabPage.Text = "動作";
	  // 
	  // m_actionGroupPanel
	  // 
      this.m_actionGroupPanel.Controls.Add(this.m_diffActionRadioButton);
      this.m_actionGroupPanel.Controls.Add(this.m_viewActionRadioButton);
	  this.m_actionGroupPanel.Location = new System.Drawing.Point(24, 40);
	  this.m_actionGroupPanel.Name = "m_actionGroupPanel";
	  this.m_actionGroupPanel.Size = new System.Drawing.Size(104, 64);
	  this.m_actionGroupPanel.TabIndex = 1;
	  // 
	  // m_diffActionRadioButton
	  // 
	  this.m_diffActionRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
	  this.m_diffActionRadioButton.Location = new System.Drawing.Point(8, 32);
	  this.m_diffActionRadioButton.Name = "m_diffActionRadioButton";
	  this.m_diffActionRadioButton.Size = new System.Drawing.Size(88, 24);
	  this.m_diffActionRadioButton.TabIndex = 1;
	  this.m_diffActionRadioButton.TabStop = true;
	  this.m_diffActionRadioButton.Text = "比較ツール";
	  // 
	  // m_viewActionRadioButton
	  // 
	  this.m_viewActionRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
	  this.m_viewActionRadioButton.Location = new System.Drawing.Point(8, 8);
	  this.m_viewActionRadioButton.Name = "m_viewActionRadioButton";
	  this.m_viewActionRadioButton.Size = new System.Drawing.Size(88, 24);
	  this.m_viewActionRadioButton.TabIndex = 0;
	  this.m_viewActionRadioButton.TabStop = true;
	  this.m_viewActionRadioButton.Text = "詳細表示";
	  // 
	  // m_defaultActionLabel
	  // 
	  this.m_defaultActionLabel.Location = new System.Drawing.Point(16, 16);
	  this.m_defaultActionLabel.Name = "m_defaultActionLabel";
	  this.m_defaultActionLabel.Size = new System.Drawing.Size(128, 16);
	  this.m_defaultActionLabel.TabIndex = 0;
	  this.m_defaultActionLabel.Text = "リストビューのダブルクリック";
	  this.m_defaultActionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	  // 
	  // m_okButton
	  // 
      this.m_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.m_okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.m_okButton.Location = new System.Drawing.Point(214, 234);
      this.m_okButton.Name = "m_okButton";
      this.m_okButton.Size = new System.Drawing.Size(80, 24);
      this.m_okButton.TabIndex = 1;
      this.m_okButton.Text = "OK";
      this.m_okButton.Click += new EventHandler(this.OnOkClick);
      // 
      // m_cancelButton
      // 
      this.m_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.m_cancelButton.Location = new System.Drawing.Point(302, 234);
      this.m_cancelButton.Name = "m_cancelButton";
      this.m_cancelButton.Size = new System.Drawing.Size(80, 24);
      this.m_cancelButton.TabIndex = 2;
      this.m_cancelButton.Text = "キャンセル";
      this.m_cancelButton.Click += new EventHandler(this.OnCancelClick);
      // 
      // m_pathErrorProvider
      // 
      this.m_pathErrorProvider.ContainerControl = this;
      // 
      // m_extensionErrorProvider
      // 
      this.m_extensionErrorProvider.ContainerControl = this;
      // 
      // m_colorDialog
      // 
      this.m_colorDialog.AnyColor = true;
      this.m_colorDialog.FullOpen = true;
      // 
      // ConfigForm
      // 
      this.AcceptButton = this.m_okButton;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
      this.CancelButton = this.m_cancelButton;
      this.ClientSize = new System.Drawing.Size(392, 266);
      this.Controls.Add(this.m_cancelButton);
      this.Controls.Add(this.m_okButton);
      this.Controls.Add(this.m_groupTabControl);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimumSize = new System.Drawing.Size(400, 300);
      this.Name = "ConfigForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "設定 - Norvitix";
      this.Load += new System.EventHandler(this.OnConfigFormLoad);
      this.m_groupTabControl.ResumeLayout(false);
      this.m_toolTabPage.ResumeLayout(false);
      this.m_colorTabPage.ResumeLayout(false);
      this.m_extensionTabPage.ResumeLayout(false);
      this.m_actionTabPage.ResumeLayout(false);
      this.m_actionGroupPanel.ResumeLayout(false);
      this.ResumeLayout(false);

	}
	#endregion

    /// <summary>
    /// When the path or option is null, its text box stays empty.
    /// </summary>
    private void OnConfigFormLoad(Object sender, EventArgs e) {
        if (m_config.DiffToolPath != null) {
            m_diffToolPathTextBox.Text = m_config.DiffToolPath;
        }
        if (m_config.DiffToolOption != null) {
            m_diffToolOptionTextBox.Text = m_config.DiffToolOption;
        }

        m_diffSupportExtensionColorLabel.ForeColor = m_config.DiffSupportExtensionColor;
        m_diffNonSupportExtensionColorLabel.ForeColor = m_config.DiffNotSupportExtensionColor;
        m_defaultColorLabel.ForeColor = m_config.DefaultColor;

        /*
         * サポートしている拡張子
         */
        System.Text.RegularExpressions.Regex eliminateReg = new System.Text.RegularExpressions.Regex(@"(^\(|\)\$$)");
        // For example, the pattern "(\.TXT|\.CS)$" loses its leading "(" and trailing ")$" and
        // becomes "\.TXT|\.CS". A null regex becomes an empty string.
        String diffSupportExtension = m_config.DiffSupportExtension != null ? eliminateReg.Replace(m_config.DiffSupportExtension.ToString(), "") : "";
        String diffNotSupportExtension = m_config.DiffNotSupportExtension != null ? eliminateReg.Replace(m_config.DiffNotSupportExtension.ToString(), "") : "";

        System.Text.RegularExpressions.Regex splitReg = new System.Text.RegularExpressions.Regex(@"\|");
        // Splitting "\.TXT|\.CS" gives ["\.TXT", "\.CS"]. An empty string gives one empty element,
        // which the length checks below skip.
        String[] supportExtensions = splitReg.Split(diffSupportExtension);
        String[] notSupportExtensions = splitReg.Split(diffNotSupportExtension);

        foreach (String extension in supportExtensions) {
            // This strips the escaped dot, so "\.TXT" becomes "TXT". Items are stored upper-case
            // so they match what OnExtensionAddButtonClick searches for.
            String newExtension = extension.Replace(@"\.", "");
            if (newExtension.Length < 1) continue;
            m_extensionListBox.Items.Add(newExtension.ToUpper(), true);
        }
        foreach (String extension in notSupportExtensions) {
            String newExtension = extension.Replace(@"\.", "");
            if (newExtension.Length < 1) continue;
            m_extensionListBox.Items.Add(newExtension.ToUpper(), false);
        }

        // Remove is usable only when there is an item to select.
        if (m_extensionListBox.Items.Count > 0) {
            m_extensionListBox.SelectedIndex = 0;
            m_extensionRemoveButton.Enabled = true;
        } else {
            m_extensionRemoveButton.Enabled = false;
        }

        // If neither flag is set, both radio buttons stay unchecked.
        if (m_config.DefaultActionIsView) {
            m_viewActionRadioButton.Checked = true;
            m_diffActionRadioButton.Checked = false;
        } else if (m_config.DefaultActionIsDiff) {
            m_viewActionRadioButton.Checked = false;
            m_diffActionRadioButton.Checked = true;
        }
    }

    /// <summary>
    /// The path and option setters are called only when the text differs from the stored value.
    /// </summary>
    private void OnOkClick(Object sender, EventArgs e) {
        // ツール
        if (m_config.DiffToolPath != m_diffToolPathTextBox.Text) m_config.DiffToolPath = m_diffToolPathTextBox.Text;
        if (m_config.DiffToolOption != m_diffToolOptionTextBox.Text) m_config.DiffToolOption = m_diffToolOptionTextBox.Text;

        // 色
        m_config.DiffSupportExtensionColor = m_diffSupportExtensionColorLabel.ForeColor;
        m_config.DiffNotSupportExtensionColor = m_diffNonSupportExtensionColorLabel.ForeColor;
        m_config.DefaultColor = m_defaultColorLabel.ForeColor;

        // 拡張子
        System.Text.StringBuilder supportExtension = new System.Text.StringBuilder();
        System.Text.StringBuilder notSupportExtension = new System.Text.StringBuilder();
        // Checked items CS and TXT produce "\.CS|\.TXT", which becomes the case-insensitive
        // pattern "(\.CS|\.TXT)$". That is exactly the shape the load handler strips apart. A side
        // with no items is stored as null.
        for (int i = 0; i < m_extensionListBox.Items.Count; i++) {
            if (m_extensionListBox.GetItemChecked(i)) {
                if (supportExtension.Length > 0) supportExtension.Append("|");
                supportExtension.Append(@"\.");
                supportExtension.Append(m_extensionListBox.Items[i].ToString());
            } else {
                if (notSupportExtension.Length > 0) notSupportExtension.Append("|");
                notSupportExtension.Append(@"\.");
                notSupportExtension.Append(m_extensionListBox.Items[i].ToString());
            }
        }
        if (supportExtension.Length > 0) {
            m_config.DiffSupportExtension = new System.Text.RegularExpressions.Regex(String.Format("({0})$", supportExtension.ToString()), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        } else {
            m_config.DiffSupportExtension = null;
        }
        if (notSupportExtension.Length > 0) {
            m_config.DiffNotSupportExtension = new System.Text.RegularExpressions.Regex(String.Format("({0})$", notSupportExtension.ToString()), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        } else {
            m_config.DiffNotSupportExtension = null;
        }

        // 動作
        if (m_viewActionRadioButton.Checked) {
            m_config.DefaultActionIsView = true;
        } else if (m_diffActionRadioButton.Checked) {
            m_config.DefaultActionIsDiff = true;
        }
    }

    /// <summary>
    /// Nothing needs undoing, because edits reach m_config only through OnOkClick.
    /// </summary>
    private void OnCancelClick(Object sender, EventArgs e) {
        // 別にキャンセルやリセット系の処理はとくにないのでこのまま
    }

    /// <summary>
    /// An empty path clears the error. Otherwise the icon shows whenever File.Exists is false. The
    /// error is only a marker and does not stop OK from saving the path.
    /// </summary>
    private void OnDiffToolPathTextBoxValidated(Object sender, EventArgs e)
    {
        if (m_diffToolPathTextBox.Text.Length < 1) {
            m_pathErrorProvider.SetError(m_diffToolPathTextBox, "");
            return;
        }

        if (System.IO.File.Exists(m_diffToolPathTextBox.Text)) {
            m_pathErrorProvider.SetError(m_diffToolPathTextBox, "");
        } else {
            m_pathErrorProvider.SetError(m_diffToolPathTextBox, "指定されたパスにファイルが見つかりません");
        }
    }

    /// <summary>
    /// If the dialog is cancelled, the label keeps its colour. The chosen colour stays on the label
    /// until OnOkClick copies it to the config.
    /// </summary>
    private void OnDiffSupportExtensionColorLabelClick(Object sender, EventArgs e)
    {
        m_colorDialog.Color = m_diffSupportExtensionColorLabel.ForeColor;
        DialogResult result = m_colorDialog.ShowDialog();
        if (result == DialogResult.OK) m_diffSupportExtensionColorLabel.ForeColor = m_colorDialog.Color;
    }

    private void OnDiffNonSupportExtensionColorLabelClick(Object sender, EventArgs e)
    {
        m_colorDialog.Color = m_diffNonSupportExtensionColorLabel.ForeColor;
        DialogResult result = m_colorDialog.ShowDialog();
        if (result == DialogResult.OK) m_diffNonSupportExtensionColorLabel.ForeColor = m_colorDialog.Color;
    }

    private void OnDefaultColorLabelClick(Object sender, EventArgs e)
    {
        m_colorDialog.Color = m_defaultColorLabel.ForeColor;
        DialogResult result = m_colorDialog.ShowDialog();
        if (result == DialogResult.OK) m_defaultColorLabel.ForeColor = m_colorDialog.Color;
    }

    /// <summary>
    /// This runs when focus leaves the box. Only letters and digits pass, so "tar.gz" or ".txt" is
    /// flagged. Add is enabled only for a non-empty, matching value.
    /// </summary>
    private void OnExtensionTextBoxValidated(Object sender, EventArgs e)
    {
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"^[0-9A-Za-z]+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        if (m_extensionTextBox.Text.Length < 1) {
            m_extensionErrorProvider.SetError(m_extensionTextBox, "");
            m_extensionAddButton.Enabled = false;
            return;
        }

        if (reg.IsMatch(m_extensionTextBox.Text)) {
            m_extensionErrorProvider.SetError(m_extensionTextBox, "");
            m_extensionAddButton.Enabled = true;
        } else {
            m_extensionErrorProvider.SetError(m_extensionTextBox, "無効な拡張子です(英数字しか指定できません)");
            m_extensionAddButton.Enabled = false;
        }
    }

    /// <summary>
    /// The text is upper-cased before FindStringExact, so an existing entry is found rather than
    /// duplicated, and its checked state is kept. A new entry starts checked, meaning supported.
    /// </summary>
    private void OnExtensionAddButtonClick(Object sender, EventArgs e)
    {
        String extension = m_extensionTextBox.Text.ToUpper();
        int index = m_extensionListBox.FindStringExact(extension);
        if (index < 0) { 
            index = m_extensionListBox.Items.Add(extension, true);
        }
        m_extensionTextBox.Text = "";
        // Marking the box as modified makes focus leaving it raise validation again, so Add stays
        // in step with the now empty text.
        m_extensionTextBox.Modified = true;
        m_extensionAddButton.Enabled = false;
        // Because the list is sorted, the index returned by Items.Add is the new item's sorted
        // position, so this selects the item just added.
        m_extensionListBox.SelectedIndex = index;
        m_extensionListBox.Focus();
        m_extensionRemoveButton.Enabled = true;
    }

    /// <summary>
    /// The removed extension is moved back into the text box so it can be re-added at once. Add is
    /// enabled without revalidating, because list items already passed validation.
    /// </summary>
    private void OnExtensionRemoveButtonClick(Object sender, EventArgs e)
    {
        if (m_extensionListBox.SelectedIndex < 0) return;

        Object selectedItem = m_extensionListBox.SelectedItem.ToString();
        m_extensionTextBox.Text = selectedItem.ToString();
        m_extensionTextBox.Modified = true;
        m_extensionTextBox.Focus();
        m_extensionAddButton.Enabled = true;
        // Items are plain strings, so removing by the selected string deletes the selected entry.
        m_extensionListBox.Items.Remove(selectedItem);

        // Remove stays enabled only while items remain, even though no item is selected after a
        // removal.
        if (m_extensionListBox.Items.Count > 0) {
            m_extensionRemoveButton.Enabled = true;
        } else {
            m_extensionRemoveButton.Enabled = false;
        }
    }

}
}
