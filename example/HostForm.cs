// An example host: it loads the plug-in and does the host's part, nothing more.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using CyreZo;

namespace Example
{
	/// <summary>
	/// Plays the host's part for one GUILocationDBPlugin: it hands itself over as the controller,
	/// turns the plug-in's menus and act names into menu items, and writes callbacks and act
	/// results into the output box.
	/// </summary>
	public class HostForm : Form, IGUIPluginController
	{
		/// <summary>
		/// LoadMenus in the constructor is paired with UnloadMenus in OnFormClosing.
		/// </summary>
		private readonly GUILocationDBPlugin plugin = new GUILocationDBPlugin();
		private readonly TextBox output = new TextBox();

		/// <summary>
		/// Raised once, by the constructor; a subscriber must attach earlier, and in this class
		/// only SetControllerRef and LoadMenus run before that point.
		/// </summary>
		public event ToolbarInitDelegate ToolbarInitialized;
		public event StateChangedDelegate ConnectionStateChanged;

		[STAThread]
		public static void Main()
		{
			Application.Run(new HostForm());
		}

		public HostForm()
		{
			Text = "Example host";
			IsMdiContainer = true;
			ClientSize = new System.Drawing.Size(960, 720);
			output.Multiline = true;
			output.ScrollBars = ScrollBars.Vertical;
			output.Dock = DockStyle.Bottom;
			output.Height = 160;
			Controls.Add(output);

			// The controller is set before menus load and before either event is raised, so those
			// steps find it in place.
			plugin.SetControllerRef(this);
			MainMenu mainMenu = new MainMenu();
			MenuItem pluginMenu = mainMenu.MenuItems.Add("Plugin");
			foreach (GUIPluginMenu entry in plugin.LoadMenus())
			{
				Crownwood.DotNetMagic.Menus.MenuCommand command = entry.PluginMenu;
				// Only the text is copied; a click is forwarded to the plug-in's own command.
				pluginMenu.MenuItems.Add(command.Text, delegate { command.PerformClick(); });
			}
			MenuItem commands = mainMenu.MenuItems.Add("Commands");
			foreach (string act in new[] { "OPEN", "OPENPOPUPBROADBAND", "OPENPOPUPDIALUP", "OPENLANWIZARD", "OPENDIALWIZARD", "GETSERVICEPROVIDER", "GETGISACCESSPOINT", "UPDATEPROFILEDATA" })
			{
				// A foreach variable may be shared by all iterations depending on the language
				// version, so each delegate captures its own copy, as stateCode does below.
				string name = act;
				commands.MenuItems.Add(name, delegate { Perform(name); });
			}
			MenuItem profile = mainMenu.MenuItems.Add("Profile");
			profile.MenuItems.Add("Configure and connect", delegate
			{
				Profile chosen = FirstProfile();
				bool oneTimeConnect = false, setAsDefault = false;
				// The profile and both flags go by ref, so the plug-in may change them; only the
				// return value is written.
				Write("OnConfigConnectDialog gave " + plugin.OnConfigConnectDialog(NetworkType.Dialup, ref chosen, ref oneTimeConnect, ref setAsDefault, true));
			});
			profile.MenuItems.Add("Connect via plug-in", delegate { plugin.OnConnectViaPlugin(NetworkType.Dialup, FirstProfile()); });
			profile.MenuItems.Add("Profile info updated", delegate { plugin.OnProfileInfoUpdated(UserAction.Edit, "source.xml", "target.xml", FirstProfile()); });
			MenuItem connection = mainMenu.MenuItems.Add("Connection");
			foreach (int code in new[] { 10202, 10204 })
			{
				int stateCode = code;
				connection.MenuItems.Add("State " + stateCode, delegate
				{
					// The flag is read right after the event, so the line shows any change a
					// handler made.
					if (ConnectionStateChanged != null)
						ConnectionStateChanged(NetworkType.Dialup, stateCode, "state " + stateCode);
					Write("boolChangeConnectionState: " + GUILocationDBPlugin.boolChangeConnectionState);
				});
			}
			Menu = mainMenu;

			FlowLayoutPanel toolbar = new FlowLayoutPanel();
			toolbar.Dock = DockStyle.Top;
			toolbar.Height = 34;
			Controls.Add(toolbar);
			ArrayList buttons = new ArrayList();
			if (ToolbarInitialized != null)
				ToolbarInitialized(MainPluginToolButtons.Melsatia, ref buttons);
			foreach (Control button in buttons)
				toolbar.Controls.Add(button);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			plugin.UnloadMenus();
			base.OnFormClosing(e);
		}

		private void Perform(string act)
		{
			// Every act goes through act code 100; if that is unsupported, nothing happens and no
			// line is written.
			if (!plugin.IsActSupported(100))
				return;
			// Only OPENDIALWIZARD gets the out flag, and only UPDATEPROFILEDATA sends the dial-up
			// profiles as a second argument.
			object[] result;
			if (act == "OPENDIALWIZARD")
			{
				string flag;
				result = plugin.PerformAct(100, new object[] { act }, out flag);
				Write(act + " flag: " + flag);
			}
			else if (act == "UPDATEPROFILEDATA")
				result = plugin.PerformAct(100, new object[] { act, DialupProfiles() });
			else
				result = plugin.PerformAct(100, new object[] { act });

			Write(act + ": " + (result == null ? "nothing" : result.Length + " item(s)"));
			if (result != null)
				foreach (object item in result)
				{
					// A Network with a NetworkExtension1 prints four fields, a DataSet prints each
					// row of its first table, and anything else prints its ToString.
					Network network = item as Network;
					DataSet data = item as DataSet;
					if (network != null && network.Extension is NetworkExtension1)
						Write("  " + ((NetworkExtension1)network.Extension).Parm1 + " | " + ((NetworkExtension1)network.Extension).NetworkName + " | " + network.TypeOfNetwork + " | " + ((NetworkExtension1)network.Extension).ServiceProvider);
					else if (data != null)
						foreach (DataRow row in data.Tables[0].Rows)
							Write("  " + string.Join(" | ", Array.ConvertAll(row.ItemArray, Convert.ToString)));
					else
						Write("  " + item);
				}
		}

		/// <summary>
		/// The dial-up profiles, user-defined and predefined, as the profiles manager loads them.
		/// </summary>
		private static ArrayList DialupProfiles()
		{
			ArrayList profiles = new ArrayList();
			// UserDefined is read before PreDefined, so user profiles come first; a missing DIALUP
			// folder is skipped.
			foreach (string kind in new[] { "UserDefined", "PreDefined" })
			{
				string folder = Path.Combine(Path.Combine(CyreZo.GUIFuncLib.DataHandler.ProfilesMgr.ProfilesRootPath, kind), "DIALUP");
				if (Directory.Exists(folder))
					foreach (string file in Directory.GetFiles(folder, "*.xml"))
						profiles.Add(CyreZo.GUIFuncLib.DataHandler.ProfilesMgr.LoadProfile(file, typeof(DialupProfile)));
			}
			return profiles;
		}

		private static Profile FirstProfile()
		{
			ArrayList profiles = DialupProfiles();
			// Falls back to an empty DialupProfile, so no profile files still yields a profile.
			return profiles.Count > 0 ? (Profile)profiles[0] : new DialupProfile();
		}

		private void Write(string line)
		{
			output.AppendText(line + Environment.NewLine);
		}

		public void ShowMDIClient(Form form)
		{
			// Needs IsMdiContainer, which the constructor sets.
			form.MdiParent = this;
			form.Show();
		}

		public void ShowMDIDialog(Form form)
		{
			form.ShowDialog(this);
		}

		public bool ConfigConnectDialog(NetworkType typeOfNetwork, ref Profile profile, ref bool oneTimeConnect, ref bool setAsDefault, string extra, bool isBookmark)
		{
			// Returns true and leaves the profile and flags unchanged; the profile must not be
			// null, as its Name is read.
			Write("ConfigConnectDialog: " + typeOfNetwork + ", " + profile.Name + ", one-time " + oneTimeConnect + ", default " + setAsDefault + ", bookmark " + isBookmark);
			return true;
		}

		public void ConnectViaPlugin(NetworkType typeOfNetwork, Profile profile)
		{
			Write("ConnectViaPlugin: " + typeOfNetwork + ", " + profile.Name);
		}

		public void NotifyProfileInfoUpdated(UserAction currentAct, string sourcePath, string targetPath, Profile targetProfile)
		{
			Write("NotifyProfileInfoUpdated: " + currentAct + ", " + sourcePath + " -> " + targetPath + ", " + targetProfile.Name);
		}
	}
}
