/*
 * Writes rows of text fields to a CSV, tab-separated or HTML table file in Shift-JIS encoding,
 * with the format chosen by CreateDiffExporter from the file extension. Callers use the order
 * OpenFile, then OpenLine, SetField for each field and CloseLine for every row, and finally
 * CloseFile. The base class throws NotSupportedException from each of these, so only the
 * subclasses can write. Each subclass buffers one row in an array and writes it out at CloseLine.
 */
using System;
using System.Web;
using System.IO;
using System.Text;

namespace Norvitix
{
  public class DiffExporter {
    public static DiffExporter CreateDiffExporter(string fileName)
    {
      string ext = Path.GetExtension(fileName);
      // The extension is compared in lower case, so .HTM and .htm match; a name with no extension,
      // or with any other extension, gets CSV.
      switch (ext.ToLower())
      {
        case ".csv":
          return new DiffCsvExporter();

        case ".html":
        case ".htm":
          return new DiffHtmlExporter();

        case ".txt":
          return new DiffTabExporter();

        default:
          return new DiffCsvExporter();
      }
    }

    public virtual void OpenFile(string fileName)
    {
      throw new NotSupportedException("");
    }

    public virtual void CloseFile()
    {
      throw new NotSupportedException("");
    }

    public virtual void OpenLine(int fields)
    {
      throw new NotSupportedException("");
    }

    public virtual void SetField(int fieldIndex, string data)
    {
      throw new NotSupportedException("");
    }

    public virtual void CloseLine()
    {
      throw new NotSupportedException("");
    }
  }

  public class DiffCsvExporter : DiffExporter {
    private StreamWriter m_stream = null;
    private string[] m_fieldTexts = null;

    public override void OpenFile(string fileName)
    {
      try {
        m_stream = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("shift-jis"));
      } catch (Exception ex) {
        throw ex;
      }
    }

    public override void CloseFile()
    {
      if (m_stream == null)
      {
        return;
      }

      m_stream.Close();
    }

    public override void OpenLine(int fields)
    {
      // A fresh array is made for each row, so fields that are not set stay null; SetField indices
      // must be below the fields count.
      m_fieldTexts = new string[fields];
    }

    public override void SetField(int fieldIndex, string data)
    {
      m_fieldTexts[fieldIndex] = data;
    }

    public override void CloseLine()
    {
      // フィールドをすべて出力
      for (int i = 0; i < m_fieldTexts.Length; i++)
      {
        if (i > 0)
        {
          m_stream.Write(",");
        }

        m_stream.Write("\"");
        // Values are wrapped in double quotes and inner quotes are doubled.
        m_stream.Write(m_fieldTexts[i] != null ? m_fieldTexts[i].Replace("\"", "\"\"") : null);
        m_stream.Write("\"");
      }

      // 行送り
      m_stream.WriteLine();
    }
  }

  public class DiffTabExporter : DiffExporter {
    private StreamWriter m_stream = null;
    private string[] m_fieldTexts = null;

    public override void OpenFile(string fileName)
    {
      try {
        m_stream = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("shift-jis"));
      } catch (Exception ex) {
        throw ex;
      }
    }

    public override void CloseFile()
    {
      if (m_stream == null)
      {
        return;
      }

      m_stream.Close();
    }

    public override void OpenLine(int fields)
    {
      m_fieldTexts = new string[fields];
    }

    public override void SetField(int fieldIndex, string data)
    {
      m_fieldTexts[fieldIndex] = data;
    }

    public override void CloseLine()
    {
      // フィールドをすべて出力
      for (int i = 0; i < m_fieldTexts.Length; i++)
      {
        if (i > 0)
        {
          m_stream.Write("\t");
        }

        // Values are written as they are, without quoting or escaping; a null field leaves an
        // empty position between tabs.
        m_stream.Write(m_fieldTexts[i]);
      }

      // 行送り
      m_stream.WriteLine();
    }
  }

  public class DiffHtmlExporter : DiffExporter {
    private StreamWriter m_stream = null;
    private string[] m_fieldTexts = null;

    public override void OpenFile(string fileName)
    {
      try {
        m_stream = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("shift-jis"));
        // Header tags are written as soon as the file opens; the matching closing tags come only
        // from CloseFile.
        m_stream.WriteLine("<html>");
        m_stream.WriteLine("<meta http-equiv=\"Content-Type\" Content=\"text/html; charset=shift_jis\">");
        m_stream.WriteLine("<body>");
        m_stream.WriteLine("<table>");
      } catch (Exception ex) {
        throw ex;
      }
    }

    public override void CloseFile()
    {
      // 出力ストリーム未生成
      if (m_stream == null)
      {
        return;
      }

      m_stream.WriteLine("</table>");
      m_stream.WriteLine("</body>");
      m_stream.WriteLine("</html>");

      m_stream.Close();
    }

    public override void OpenLine(int fields)
    {
      m_fieldTexts = new string[fields];
      // The <tr> tag is written here, while the cells wait until CloseLine, so a row is complete
      // only after CloseLine.
      m_stream.WriteLine("  <tr>");
    }

    public override void SetField(int fieldIndex, string data)
    {
      m_fieldTexts[fieldIndex] = data;
    }

    public override void CloseLine()
    {
      // フィールドをすべて出力
      for (int i = 0; i < m_fieldTexts.Length; i++)
      {
        m_stream.Write("   <td>");
        // HtmlEncode escapes characters such as < and & so field text cannot break the table
        // markup.
        m_stream.Write(HttpUtility.HtmlEncode(m_fieldTexts[i]));
        m_stream.WriteLine("</td>");
      }

      m_stream.WriteLine("  </tr>");
    }
  }
}
