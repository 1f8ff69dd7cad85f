using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Norvitix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Norvitix.Tests
{
	/// <summary>
	/// ConfigManager reads and writes "&lt;exe&gt;.config" beside Application.ExecutablePath, which
	/// here names the test host: its config gets the program's appSettings for the run and is put
	/// back afterwards.
	/// </summary>
	public class ConfigFixture : IDisposable
	{
		public static readonly string HostConfig = Application.ExecutablePath + ".config";
		private readonly byte[] m_original = File.Exists(HostConfig) ? File.ReadAllBytes(HostConfig) : null;

		public void Dispose()
		{
			if (m_original != null) File.WriteAllBytes(HostConfig, m_original);
			else File.Delete(HostConfig);
		}
	}

	[CollectionDefinition("Norvitix")]
	public class NorvitixCollection : ICollectionFixture<ConfigFixture>
	{
	}

	public static class Support
	{
		/// <summary>Puts the shipped settings (src/Norvitix/App.config) into the host's config.</summary>
		public static void ResetConfig()
		{
			XmlDocument shipped = new XmlDocument();
			shipped.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Norvitix.shipped.config"));
			XmlDocument host = new XmlDocument();
			if (File.Exists(ConfigFixture.HostConfig)) host.Load(ConfigFixture.HostConfig);
			else host.LoadXml("<configuration />");
			XmlNode old = host.SelectSingleNode("/configuration/appSettings");
			if (old != null) old.ParentNode.RemoveChild(old);
			host.DocumentElement.AppendChild(host.ImportNode(shipped.SelectSingleNode("/configuration/appSettings"), true));
			host.Save(ConfigFixture.HostConfig);
		}

		/// <summary>Sets one appSettings value in the host's config, as an earlier run would have.</summary>
		public static void SetConfig(string key, string value)
		{
			XmlDocument host = new XmlDocument();
			host.Load(ConfigFixture.HostConfig);
			host.SelectSingleNode(string.Format("/configuration/appSettings/add[@key='{0}']/@value", key)).Value = value;
			host.Save(ConfigFixture.HostConfig);
		}

		public static string NewFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "norvitix-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		public static string WriteFile(string folder, string name, string content, DateTime writeTime)
		{
			string path = Path.Combine(folder, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
			File.SetLastWriteTime(path, writeTime);
			return path;
		}

		/// <summary>A tool that writes each of its arguments on a line of "&lt;tool&gt;.args".</summary>
		public static string WriteTool(string folder, string name = "tool.sh")
		{
			string tool = Path.Combine(folder, name);
			File.WriteAllText(tool, "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\"; done > \"$0.args\"\n");
			Run("chmod", "+x " + tool, folder);
			return tool;
		}

		/// <summary>The arguments the tool was started with, or null when it was not started.</summary>
		public static string[] ToolArguments(string tool, bool started = true)
		{
			for (int i = 0; i < (started ? 100 : 5) && !File.Exists(tool + ".args"); i++) System.Threading.Thread.Sleep(100);
			System.Threading.Thread.Sleep(100);
			return File.Exists(tool + ".args") ? File.ReadAllLines(tool + ".args") : null;
		}

		public static void Run(string command, string arguments, string folder)
		{
			ProcessStartInfo info = new ProcessStartInfo(command, arguments);
			info.UseShellExecute = false;
			info.WorkingDirectory = folder;
			Process process = Process.Start(info);
			process.WaitForExit();
			Assert.Equal(0, process.ExitCode);
		}

		public static MainForm ShowMainForm()
		{
			MainForm form = new MainForm();
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		public static object Call(object target, string name, params object[] args)
		{
			try
			{
				return target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}

		/// <summary>Raises a control's event the way the control itself does (OnDragDrop, OnColumnClick...).</summary>
		public static void Raise(Control control, string onEvent, EventArgs args)
		{
			Call(control, onEvent, args);
		}

		/// <summary>
		/// Runs action on the first open form whose type name ends with typeName once it shows,
		/// from a timer that keeps ticking inside a modal dialog's loop.
		/// </summary>
		public static void WhenShown(string typeName, Action<Form> action)
		{
			Timer timer = s_waiting = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.Visible && form.GetType().FullName.EndsWith(typeName))
					{
						timer.Stop();
						timer.Dispose();
						action(form);
						return;
					}
				}
			};
			timer.Start();
		}

		private static Timer s_waiting;

		/// <summary>Stops the last WhenShown timer, so that it does not outlive the test whose form did not show.</summary>
		public static void StopWaiting()
		{
			if (s_waiting != null) s_waiting.Dispose();
		}

		/// <summary>The text of each cell of each row of a list view.</summary>
		public static string[][] Cells(ListView list)
		{
			string[][] rows = new string[list.Items.Count][];
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i] = new string[list.Items[i].SubItems.Count];
				for (int j = 0; j < rows[i].Length; j++) rows[i][j] = list.Items[i].SubItems[j].Text;
			}
			return rows;
		}
	}
}
