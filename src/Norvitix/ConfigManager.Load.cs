#region using

using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

#endregion

namespace Norvitix
{
	public partial class ConfigManager
	{
		#region private method

		/// <summary>
		/// Reads the appSettings entries that Save writes from "&lt;exe&gt;.config", in the forms
		/// Save writes them. Throws if that file does not exist.
		/// </summary>
		private void Load()
		{
			XmlDocument doc = new XmlDocument();
			string configFileName = string.Format( "{0}.config", Application.ExecutablePath );
			doc.Load( configFileName );

			m_diffToolPath                 = this.GetConfigString( doc, "DiffToolPath" );
			m_diffToolOption               = this.GetConfigString( doc, "DiffToolOption" );
			m_defaultColor                 = this.GetConfigColor( doc, "DefaultColor" );
			m_diffSupportExtensionColor    = this.GetConfigColor( doc, "DiffSupportExtensionColor" );
			m_diffNotSupportExtensionColor = this.GetConfigColor( doc, "DiffNotSupportExtensionColor" );
			m_diffSupportExtension         = this.GetConfigRegex( doc, "DiffSupportExtension" );
			m_diffNotSupportExtension      = this.GetConfigRegex( doc, "DiffNotSupportExtension" );

			string defaultAction = this.GetConfigString( doc, "DefaultAction" );
			if( defaultAction == "view" )
			{
				this.DefaultActionIsView = true;
			}
			else if( defaultAction == "diff" )
			{
				this.DefaultActionIsDiff = true;
			}

			m_mainFormRectangle   = this.GetConfigRectangle( doc, "MainFormRectangle" );
			m_detailFormRectangle = this.GetConfigRectangle( doc, "DetailFormRectangle" );
		}

		/// <summary>
		/// The value of the add element whose key matches; an absent or empty value gives null.
		/// </summary>
		private string GetConfigString( XmlDocument doc, string key )
		{
			string xpath = string.Format( "/configuration/appSettings/add[@key='{0}']/@value", key );
			XmlNode node = doc.SelectSingleNode( xpath );
			if( node == null || node.Value.Length < 1 )
			{
				return null;
			}
			return node.Value;
		}

		/// <summary>
		/// A signed ARGB integer, e.g. "-65536" for opaque red, or else a colour name.
		/// </summary>
		private Color GetConfigColor( XmlDocument doc, string key )
		{
			string value = this.GetConfigString( doc, key );
			int argb;
			if( int.TryParse( value, out argb ) )
			{
				return Color.FromArgb( argb );
			}
			return Color.FromName( value != null ? value : "" );
		}

		private Regex GetConfigRegex( XmlDocument doc, string key )
		{
			string value = this.GetConfigString( doc, key );
			return value != null ? new Regex( value, RegexOptions.IgnoreCase ) : null;
		}

		/// <summary>
		/// "x,y,w,h"; anything else gives an empty rectangle.
		/// </summary>
		private Rectangle GetConfigRectangle( XmlDocument doc, string key )
		{
			string value = this.GetConfigString( doc, key );
			string[] values = value != null ? value.Split( ',' ) : new string[0];
			if( values.Length != 4 )
			{
				return Rectangle.Empty;
			}
			return new Rectangle( int.Parse( values[0] ), int.Parse( values[1] ), int.Parse( values[2] ), int.Parse( values[3] ) );
		}

		#endregion
	}
}
