/*
 * Keeps the application's settings in memory and writes them back to the appSettings section of
 * the executable's .config file. The settings are the diff tool path and options, three colors,
 * two extension patterns, the default action and two window rectangles. The constructor fills the
 * fields through Load, and callers read and change them through the properties. Save, which
 * Dispose calls, loads the existing config file and rewrites one key per setting through
 * SetConfigNode. It therefore needs that file to exist and to contain /configuration/appSettings.
 */
#region using

using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

#endregion

namespace Norvitix
{
	public partial class ConfigManager : IDisposable
    {
        #region private members

		private string m_diffToolPath;
		private string m_diffToolOption;

		private Color m_defaultColor;
		private Color m_diffSupportExtensionColor;
		private Color m_diffNotSupportExtensionColor;

		private Regex m_diffSupportExtension;
		private Regex m_diffNotSupportExtension;

		/// <summary>
		/// The two default-action flags are kept opposite by the DefaultActionIs* setters, and Save
		/// writes only the view flag, as "view" or "diff".
		/// </summary>
		private bool m_defaultActionIsView = false;
		private bool m_defaultActionIsDiff;

		private Rectangle m_mainFormRectangle;
		private Rectangle m_detailFormRectangle;

        #endregion

        #region constructor, destructor

		public ConfigManager()
		{
			// Fields get their stored values through Load before the new instance reaches the
			// caller.
			Load();
		}

		/// <summary>
		/// The finalizer does not save: Save can throw, and an exception on the finalizer thread
		/// ends the process. Settings reach the config file only through Dispose.
		/// </summary>
		~ConfigManager()
		{
			Dispose( false );
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			// Dispose saves first, then suppresses the finalizer, which would save nothing anyway.
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Only Dispose persists settings; there is no unmanaged state to free.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
				Save();
			}
		}

		#endregion

		#region public method

		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			// The path is the executable path plus ".config", so C:\App\Norvitix.exe gives
			// C:\App\Norvitix.exe.config.
			string configFileName = string.Format( "{0}.config", Application.ExecutablePath );
			// The existing file is loaded rather than a new document built, so every entry this
			// class does not manage survives the save.
			doc.Load( configFileName );

			// Null strings are stored as empty values so that the attribute is always present.
			this.SetConfigNode( doc, "DiffToolPath",                m_diffToolPath != null ? m_diffToolPath : "" );
			this.SetConfigNode( doc, "DiffToolOption",              m_diffToolOption != null ? m_diffToolOption : "" );
			// A named color is written by name, such as "Red". Any other color is written as its
			// signed ARGB integer, so Color.FromArgb(255, 0, 0, 128) becomes "-16777088".
			this.SetConfigNode( doc, "DefaultColor",                                                                                 m_defaultColor.IsNamedColor ? m_defaultColor.Name : m_defaultColor.ToArgb().ToString() );
			this.SetConfigNode( doc, "DiffSupportExtensionColor",   m_diffSupportExtensionColor.IsNamedColor ? m_diffSupportExtensionColor.Name : m_diffSupportExtensionColor.ToArgb().ToString() );
			this.SetConfigNode( doc, "DiffNotSupportExtensionColor",m_diffNotSupportExtensionColor.IsNamedColor ? m_diffNotSupportExtensionColor.Name : m_diffNotSupportExtensionColor.ToArgb().ToString() );
			// A Regex is stored as its pattern text through ToString, and a null Regex is stored
			// as an empty string.
			this.SetConfigNode( doc, "DiffSupportExtension",        m_diffSupportExtension != null ? m_diffSupportExtension.ToString() : "" );
			this.SetConfigNode( doc, "DiffNotSupportExtension",     m_diffNotSupportExtension != null ? m_diffNotSupportExtension.ToString() : "" );
			this.SetConfigNode( doc, "DefaultAction",                                          m_defaultActionIsView ? "view" : "diff" );

			// A rectangle with zero or negative width or height is skipped, which leaves any
			// earlier stored value in the file. Otherwise it is written as "X,Y,Width,Height",
			// such as "100,50,640,480".
			if( m_mainFormRectangle.Width > 0 && m_mainFormRectangle.Height > 0 )
			{
				string rect = string.Format( "{0},{1},{2},{3}", m_mainFormRectangle.X, m_mainFormRectangle.Y, m_mainFormRectangle.Width, m_mainFormRectangle.Height );
				this.SetConfigNode( doc, "MainFormRectangle",   rect );
			} 
			if( m_detailFormRectangle.Width > 0 && m_detailFormRectangle.Height > 0 )
			{
				string rect = string.Format( "{0},{1},{2},{3}", m_detailFormRectangle.X, m_detailFormRectangle.Y, m_detailFormRectangle.Width, m_detailFormRectangle.Height );
				this.SetConfigNode( doc, "DetailFormRectangle", rect );
			}

			doc.Save( configFileName );
		}

		/// <summary>
		/// Finds the add element whose key attribute matches and overwrites its value; if there is
		/// none, it appends a new add element with key and value. The key goes into the XPath
		/// literal as is, and every caller passes a constant key.
		/// </summary>
		private void SetConfigNode( XmlDocument doc, string key, string newVal )
		{
			string xpath = string.Format( "/configuration/appSettings/add[@key='{0}']", key );
			XmlNode node = doc.SelectSingleNode( xpath );
			if ( node == null )
			{
				XmlElement el = doc.CreateElement( "add" );
				XmlAttribute attr;
			
				attr = doc.CreateAttribute( "key" );
				attr.Value = key;
				el.Attributes.Append( attr );

				attr = doc.CreateAttribute( "value" );
				attr.Value = newVal;
				el.Attributes.Append( attr );

				// A new entry is appended under configuration/appSettings, so that element must
				// already exist in the loaded file.
				XmlNode root = doc["configuration"]["appSettings"];
				root.AppendChild( el );
			}
			else 
			{
				// An existing entry is updated in place, so repeated saves never duplicate keys.
				node.Attributes.GetNamedItem( "value" ).Value = newVal;
			}
		}

		#endregion

		#region public property

		public string DiffToolPath 
		{
			get 
			{
				return m_diffToolPath; 
			}
			set 
			{
				m_diffToolPath = value;
			}
		}

		public string DiffToolOption 
		{
			get 
			{
				return m_diffToolOption; 
			}
			set 
			{
				m_diffToolOption = value;
			}
		}
	
		public Color DefaultColor
		{
			get 
			{
				return m_defaultColor; 
			}
			set 
			{ 
				m_defaultColor = value;
			}
		}

		public Color DiffSupportExtensionColor	
		{
			get 
			{
				return m_diffSupportExtensionColor; 
			}
			set 
			{ 
				m_diffSupportExtensionColor = value;
			}
		}

		public Color DiffNotSupportExtensionColor
		{
			get 
			{
				return m_diffNotSupportExtensionColor; 
			}
			set 
			{ 
				m_diffNotSupportExtensionColor = value;
			}
		}

		public Regex DiffSupportExtension
		{
			get 
			{
				return m_diffSupportExtension; 
			}
			set 
			{ 
				m_diffSupportExtension = value;
			}
		}

		public Regex DiffNotSupportExtension
		{
			get 
			{
				return m_diffNotSupportExtension; 
			}
			set 
			{ 
				m_diffNotSupportExtension = value;
			}
		}

		public bool DefaultActionIsView
		{
			get 
			{ 
				return m_defaultActionIsView; 
			}
			set 
			{ 
				// Setting either flag also sets the other to its inverse, so exactly one of them
				// is true after any set.
				m_defaultActionIsView = value;
				m_defaultActionIsDiff = !m_defaultActionIsView;
			}
		}

		public bool DefaultActionIsDiff
		{
			get 
			{ 
				return m_defaultActionIsDiff; 
			}
			set 
			{ 
				m_defaultActionIsDiff = value;
                m_defaultActionIsView = !m_defaultActionIsDiff;
			}
		}

		public Rectangle MainFormRectangle
		{
			get
			{
				return m_mainFormRectangle;
			}
			set
			{
				m_mainFormRectangle = value;
			}
		}

		public Rectangle DetailFormRectangle
		{
			get
			{
				return m_detailFormRectangle;
			}
			set
			{
				m_detailFormRectangle = value;
			}
		}

        #endregion
	}
}
