using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
		public readonly List<string> Calls = new List<string>();

		public event ToolbarInitDelegate ToolbarInitialized;
		public event StateChangedDelegate ConnectionStateChanged;

		public ArrayList InitToolbar(MainPluginToolButtons parent)
		{
			ArrayList buttons = new ArrayList();
			if (ToolbarInitialized != null)
				ToolbarInitialized(parent, ref buttons);
			return buttons;
		}

		public void ChangeState(int code)
		{
			if (ConnectionStateChanged != null)
				ConnectionStateChanged(NetworkType.Dialup, code, "");
		}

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
			Calls.Add("ConfigConnectDialog " + typeOfNetwork + " " + profile.Name + " '" + extra + "' " + isBookmark);
			return true;
		}

		public void ConnectViaPlugin(NetworkType typeOfNetwork, Profile profile)
		{
			Calls.Add("ConnectViaPlugin " + typeOfNetwork + " " + profile.Name);
		}

		public void NotifyProfileInfoUpdated(UserAction currentAct, string sourcePath, string targetPath, Profile targetProfile)
		{
			Calls.Add("NotifyProfileInfoUpdated " + currentAct + " " + sourcePath + " " + targetPath + " " + targetProfile.Name);
		}

		/// <summary>
		/// Clicks a control as a user's click would reach its Click handlers.
		/// </summary>
		public static new void Click(Control control)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Opens a dialog and, while it is shown, takes the steps in turn: a step that returns false
		/// is tried again on the next tick. A dialog still open after 20 seconds is closed and fails.
		/// </summary>
		public static object[] Drive(Func<object[]> open, params Func<Form, bool>[] steps)
		{
			int step = 0;
			Exception failure = null;
			DateTime deadline = DateTime.Now.AddSeconds(20);
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
					if (dialog == null)
						return;
					try
					{
						if (step < steps.Length && steps[step](dialog))
							step++;
						else if (DateTime.Now > deadline)
							throw new TimeoutException("Step " + step + " of the dialog did not happen.");
					}
					catch (Exception exp)
					{
						failure = exp;
						timer.Stop();
						dialog.Close();
					}
				};
				timer.Start();
				object[] result = open();
				timer.Stop();
				if (failure != null)
					throw new Exception("The dialog failed", failure);
				Assert.Equal(steps.Length, step);
				return result;
			}
		}

		/// <summary>
		/// A step: once the list is enabled and holds the text, choose it.
		/// </summary>
		public static Func<Form, bool> Choose(string combo, string text)
		{
			return form =>
			{
				FlexComboBox list = Find<FlexComboBox>(form, combo);
				return list.Enabled && CyreZo.GUIFuncLib.FindByTextInFlexCombo(list, text, true) >= 0;
			};
		}

		public static Func<Form, bool> Press(string button)
		{
			return form =>
			{
				Click(Find<Control>(form, button));
				return true;
			};
		}

		public static string Chosen(Form form, string combo)
		{
			object item = Find<FlexComboBox>(form, combo).SelectedItem;
			return item == null ? null : ((FlexListItem)item).ItemText;
		}
	}
}
