using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using CyreZo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LocationDB.Tests
{
	/// <summary>
	/// The host's part in the tests: a form that takes what the plug-in shows.
	/// </summary>
	public class TestController : Form, IGUIPluginController
	{
		public readonly List<Form> Clients = new List<Form>();

		public event ToolbarInitDelegate ToolbarInitialized;
		public event StateChangedDelegate ConnectionStateChanged;

		public void ShowMDIClient(Form form)
		{
			Clients.Add(form);
			form.Show();
		}

		public void ShowMDIDialog(Form form)
		{
			form.ShowDialog(this);
		}

		public bool ConfigConnectDialog(NetworkType typeOfNetwork, ref Profile profile, ref bool oneTimeConnect, ref bool setAsDefault, string extra, bool isBookmark)
		{
			return false;
		}

		public void ConnectViaPlugin(NetworkType typeOfNetwork, Profile profile)
		{
		}

		public void NotifyProfileInfoUpdated(UserAction currentAct, string sourcePath, string targetPath, Profile targetProfile)
		{
		}

		/// <summary>
		/// Clicks a control as a user's click would reach its Click handlers.
		/// </summary>
		public static void Click(Control control)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}
	}
}
