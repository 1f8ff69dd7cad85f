using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Resources;

namespace Norvitix
{
	/// <summary>
	/// バージョン情報ダイアログ フォーム
	/// </summary>
	public class AboutForm : Form
	{
		public AboutForm(MainForm mainForm)
		{
			InitializeComponent();
			m_mainForm = mainForm;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(AboutForm));
			this.m_versionLabel = new System.Windows.Forms.Label();
			this.m_closeButton = new System.Windows.Forms.Button();
			this.m_authorLabel = new System.Windows.Forms.Label();
			this.m_distLinkLabel = new System.Windows.Forms.LinkLabel();
			this.m_distLinkToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// m_versionLabel
			// 
			this.m_versionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_versionLabel.Location = new System.Drawing.Point(32, 16);
			this.m_versionLabel.Name = "m_versionLabel";
			this.m_versionLabel.Size = new System.Drawing.Size(232, 24);
			this.m_versionLabel.TabIndex = 0;
			this.m_versionLabel.Text = "{0} Version {1}";
			this.m_versionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_closeButton
			// 
			this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_closeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_closeButton.Location = new System.Drawing.Point(200, 80);
			this.m_closeButton.Name = "m_closeButton";
			this.m_closeButton.Size = new System.Drawing.Size(80, 24);
			this.m_closeButton.TabIndex = 0;
			this.m_closeButton.Text = "閉じる";
			this.m_closeButton.Click += new System.EventHandler(this.OnCloseButtonClick);
			// 
			// m_authorLabel
			// 
			this.m_authorLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_authorLabel.Location = new System.Drawing.Point(32, 40);
			this.m_authorLabel.Name = "m_authorLabel";
			this.m_authorLabel.Size = new System.Drawing.Size(232, 23);
			this.m_authorLabel.TabIndex = 1;
			this.m_authorLabel.Text = "Copyright Information";
			this.m_authorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// m_distLinkLabel
			// 
			this.m_distLinkLabel.AutoSize = true;
			this.m_distLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 8);
			this.m_distLinkLabel.Location = new System.Drawing.Point(32, 72);
			this.m_distLinkLabel.Name = "m_distLinkLabel";
			this.m_distLinkLabel.Size = new System.Drawing.Size(94, 15);
			this.m_distLinkLabel.TabIndex = 2;
			this.m_distLinkLabel.TabStop = true;
			this.m_distLinkLabel.Text = "最新版配布サイト";
			this.m_distLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.m_distLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnDistLinkLabelClicked);
			// 
			// m_distLinkToolTip
			// 
			this.m_distLinkToolTip.AutomaticDelay = 200;
			this.m_distLinkToolTip.AutoPopDelay = 8000;
			this.m_distLinkToolTip.InitialDelay = 200;
			this.m_distLinkToolTip.ReshowDelay = 40;
			// 
			// AboutForm
			// 
			this.AcceptButton = this.m_closeButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.m_closeButton;
			this.ClientSize = new System.Drawing.Size(290, 112);
			this.Controls.Add(this.m_closeButton);
			this.Controls.Add(this.m_distLinkLabel);
			this.Controls.Add(this.m_authorLabel);
			this.Controls.Add(this.m_versionLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "バージョン情報 - Norvitix";
			this.Load += new System.EventHandler(this.OnAboutFormLoad);
			this.ResumeLayout(false);

		}

		private void OnAboutFormLoad(object sender, EventArgs e)
		{
			// The designer text "{0} Version {1}" is the format string, and this assignment
			// replaces it, so no placeholders remain afterwards.
			string version = string.Format(m_versionLabel.Text,
				Application.ProductName, Application.ProductVersion);
			m_versionLabel.Text = version;

			Assembly asm = Assembly.GetExecutingAssembly();
			AssemblyCopyrightAttribute copyAttr = (AssemblyCopyrightAttribute)
				Attribute.GetCustomAttribute(asm, typeof(AssemblyCopyrightAttribute));
			m_authorLabel.Text = copyAttr.Copyright;

			string url = "http://downloads.example/soft/archive-tool.html";
			// Links[0] exists because LinkArea(0, 8) gives the label a single link over its first
			// eight characters.
			m_distLinkLabel.Links[0].LinkData = url;
			m_distLinkToolTip.SetToolTip(m_distLinkLabel, url);
		}

		private void OnCloseButtonClick(object sender, EventArgs e)
		{
			Close();
		}

		private void OnDistLinkLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// クリックされたリンク情報から URL を取り出す
			string url = e.Link.LinkData as string;
			if(url != null && url.StartsWith("http://"))
			{
				// リンクの色を訪問済みに変更
				m_distLinkLabel.LinkVisited = true;

				// ブラウザを起動して URL を表示する
				if(Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					// On Win32NT the URL goes to the shell, which opens it in the default handler;
					// on other platforms xdg-open is run with the URL as its argument.
					Process.Start(url);
				}
				else
				{
					Process.Start("xdg-open", url);
				}
			}
		}

		#region フォーム クラス データ

		private MainForm m_mainForm;

		#endregion

		#region フォーム デザイナ データ

		private Label m_versionLabel;
		private Label m_authorLabel;
		private LinkLabel m_distLinkLabel;
		private ToolTip m_distLinkToolTip;
		private Button m_closeButton;
		private System.ComponentModel.IContainer components;

		#endregion
	}
}
