/*
 * Opens the plug-in's popup search and its dial-up and LAN wizards through PerformAct, and works
 * each modal dialog with TestController.Drive. Drive runs the steps on a timer while the dialog is
 * shown, and a step that returns false is retried on the next tick. Steps can therefore wait for
 * lists and buttons that the dialog fills or enables only after an earlier choice. The constructor
 * resets the database, clears the plug-in's static place caches and points the profile store at an
 * empty folder, so nothing carries over from another test. Profiles are written as XML files
 * before a wizard opens, and the wizards read them as bookmarks.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using CyreZo;
using Xunit;
using static LocationDB.Tests.TestController;

namespace LocationDB.Tests
{
	/// <summary>
	/// The popup search and the two wizards, opened through PerformAct as the host opens them.
	/// </summary>
	public class DialogTests : IDisposable
	{
		private readonly TestController controller = new TestController();
		private readonly GUILocationDBPlugin plugin = new GUILocationDBPlugin();
		private readonly string root = Path.Combine(TestDatabase.Folder, "Profiles");

		public DialogTests()
		{
			TestDatabase.Reset();
			TestDatabase.Create("CTW Test DB.mdb", TestDatabase.SampleRows);
			// These static fields outlive each test instance. Setting them to "" stops a place
			// chosen in an earlier test from being preselected.
			foreach (string cache in new[] { "cacheCountry", "cacheState", "cacheCity" })
				typeof(GUILocationDBPlugin).GetField(cache, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "");
			plugin.SetControllerRef(controller);
			if (Directory.Exists(root))
				Directory.Delete(root, true);
			// The profile manager reads from this freshly deleted folder, so the only bookmarks
			// the wizards see are the ones WriteProfile writes.
			CyreZo.GUIFuncLib.DataHandler.ProfilesMgr.ProfilesRootPath = root;
			// The forms must touch their controls from the UI thread only.
			Control.CheckForIllegalCrossThreadCalls = true;
		}

		public void Dispose()
		{
			// Dispose restores the flag. It also unloads the menus, which detaches the plug-in
			// from the controller before the controller form is disposed.
			Control.CheckForIllegalCrossThreadCalls = false;
			plugin.UnloadMenus();
			controller.Dispose();
		}

		private object[] Act(string command)
		{
			return plugin.PerformAct(100, new object[] { command });
		}

		/// <summary>
		/// Names are sorted, so these assertions do not depend on the order of the networks.
		/// </summary>
		private static string[] Names(object[] networks)
		{
			return networks.Cast<Network>().Select(n => ((NetworkExtension1)n.Extension).NetworkName).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void PopupSearchReturnsTheNetworksOfThePlaceAndRemembersIt()
		{
			// Each Choose step waits until its list is enabled and contains the text. The state
			// and city steps therefore wait for the lists that fill after the previous choice.
			object[] dialup = Drive(() => Act("OPENPOPUPDIALUP"),
				Choose("flexComboBoxCountry", "United States"), Choose("flexComboBoxState", "New York"),
				Choose("flexComboBoxCity", "New York City"), Press("imgButtonOk"));
			Assert.Equal(new[] { "1 800 5550199", "9 ,1 212 5550100" }, Names(dialup));
			Assert.All(dialup, n => Assert.Equal(NetworkType.Dialup, ((Network)n).TypeOfNetwork));

			// The place chosen in the last popup is preselected here. The steps wait for the city
			// first, then check the country and state.
			object[] cancelled = Drive(() => Act("OPENPOPUPBROADBAND"),
				form => Chosen(form, "flexComboBoxCity") == "New York City",
				form => Chosen(form, "flexComboBoxCountry") == "United States" && Chosen(form, "flexComboBoxState") == "New York",
				Press("imgButtonCancel"));
			// A cancelled dialog returns this one string instead of networks.
			Assert.Equal(new object[] { "DialogResult_Cancel" }, cancelled);

			object[] broadband = Drive(() => Act("OPENPOPUPBROADBAND"),
				Choose("flexComboBoxCountry", "Germany"),
				form => Find<FlexComboBox>(form, "flexComboBoxState").Items.Count == 0,
				Choose("flexComboBoxCity", "Berlin"), Press("imgButtonOk"));
			Network hotel = (Network)Assert.Single(broadband);
			Assert.Equal(NetworkType.Broadband, hotel.TypeOfNetwork);
			// The chosen location's name is in Parm1.
			Assert.Equal("Berlin Broadband Hotel", ((NetworkExtension1)hotel.Extension).Parm1);
		}

		/// <summary>
		/// Writes a dial-up profile, or a LAN profile where no phone is given.
		/// </summary>
		private static void WriteProfile(string folder, string name, string phone, bool bookmarked)
		{
			// A LAN profile is the default, and it is replaced by a dial-up profile only when a
			// phone is given.
			Profile profile = new LANProfile();
			if (phone != null)
			{
				DialupProfile dialup = new DialupProfile();
				dialup.DialupInformation.Phone = phone;
				profile = dialup;
			}
			profile.Name = name;
			profile.Extension.IsBookmarkProfile = bookmarked;
			profile.UserCredentials.UserName = name.ToLower();
			profile.UserCredentials.Password = "pw-" + name;
			profile.UserCredentials.Domain = "D";
			Directory.CreateDirectory(folder);
			// The serializer is built for the runtime type, so a dial-up profile is written with
			// its phone.
			using (StreamWriter writer = new StreamWriter(Path.Combine(folder, name + ".xml")))
				new XmlSerializer(profile.GetType()).Serialize(writer, profile);
		}

		[Fact]
		public void DialupWizardReturnsTheChosenBookmarkOrTheNetworksOfThePlace()
		{
			WriteProfile(Path.Combine(root, "PreDefined", "DIALUP"), "Provider", "5552222", true);
			WriteProfile(Path.Combine(root, "UserDefined", "DIALUP"), "Home", "5551111", true);
			// Only the two bookmarked profiles should be listed in the grid: one predefined and
			// one user-defined. The non-bookmarked profile is left out.
			WriteProfile(Path.Combine(root, "UserDefined", "DIALUP"), "Office", "5553333", false);

			// The out flag is "B" after a bookmark is picked and "S" after a place search.
			string flag = null;
			object[] bookmark = Drive(() => plugin.PerformAct(100, new object[] { "OPENDIALWIZARD" }, out flag),
				form => Find<Panel>(form, "pnlSearch").Enabled,
				form =>
				{
					DataGrid grid = Find<DataGrid>(form, "dgDetails");
					DataTable bookmarks = (DataTable)grid.DataSource;
					Assert.Equal(new[] { "Home", "Provider" }, bookmarks.Rows.Cast<DataRow>().Select(r => r["Establishment"]));
					grid.CurrentCell = new DataGridCell(0, 0);
					// The cell is selected first and then the click is raised, so the grid's Click
					// handler uses row 0.
					Click(grid);
					return true;
				},
				Press("imgButtonFinish"));
			Assert.Equal("B", flag);
			NetworkExtension1 home = (NetworkExtension1)((Network)Assert.Single(bookmark)).Extension;
			// The network takes its name from the phone and its credentials from the profile
			// WriteProfile created.
			Assert.Equal(new[] { "5551111", "home", "pw-Home", "D" }, new[] { home.NetworkName, home.UserName, home.PassWord, home.Domain });

			object[] place = Drive(() => plugin.PerformAct(100, new object[] { "OPENDIALWIZARD" }, out flag),
				Choose("flexComboBoxCountry", "Germany"), Choose("flexComboBoxCity", "Berlin"), Press("imgButtonFinish"));
			Assert.Equal("S", flag);
			Assert.Equal(new[] { "0 30 1234567" }, Names(place));

			Assert.Equal(new object[] { "DialogResult_Cancel" }, Drive(() => Act("OPENDIALWIZARD"), Press("imgButtonCancel")));
		}

		[Fact]
		public void LanWizardReturnsTheChosenBookmarkOrTheChosenBroadbandLocationOfThePlace()
		{
			WriteProfile(Path.Combine(root, "PreDefined", "LAN"), "Airport Lounge", null, true);
			WriteProfile(Path.Combine(root, "UserDefined", "LAN"), "Hotel LAN", null, true);
			WriteProfile(Path.Combine(root, "UserDefined", "LAN"), "Office LAN", null, false);
			object[] bookmark = Drive(() => Act("OPENLANWIZARD"),
				form => Find<Panel>(form, "pnlSearch").Enabled,
				form =>
				{
					DataGrid grid = Find<DataGrid>(form, "dgDetails");
					Assert.Equal(new[] { "Airport Lounge", "Hotel LAN" }, ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => r["Establishment"]));
					// Row 1 is the user-defined profile in this list.
					grid.CurrentCell = new DataGridCell(1, 0);
					Click(grid);
					return true;
				},
				Press("imgButtonFinish"));
			Network lan = (Network)Assert.Single(bookmark);
			Assert.Equal(NetworkType.LAN, lan.TypeOfNetwork);
			NetworkExtension1 chosen = (NetworkExtension1)lan.Extension;
			Assert.Equal(new[] { "Hotel LAN", "hotel lan", "pw-Hotel LAN", "D" }, new[] { chosen.NetworkName, chosen.UserName, chosen.PassWord, chosen.Domain });

			object[] result = Drive(() => Act("OPENLANWIZARD"),
				form => Find<Panel>(form, "pnlSearch").Enabled && !Find<ImgButton>(form, "imgButtonMove").Enabled,
				Choose("flexComboBoxCountry", "Germany"),
				form => Find<ImgButton>(form, "imgButtonMove").Enabled,
				Choose("flexComboBoxCity", "Berlin"),
				form =>
				{
					// The free-text box narrows the search to locations that match "Hotel".
					Find<TextBox>(form, "txtFullSearch").Text = "Hotel";
					return true;
				},
				Press("imgButtonMove"),
				form =>
				{
					// Pressing Move runs the search and shows the results page. The node text
					// joins the location's name, type and address.
					Assert.True(Find<Panel>(form, "pnl2").Visible);
					Assert.Equal("1 Location(s) Found.", Find<Label>(form, "lblSearchResult").Text);
					Assert.Equal(new[] { "Berlin Broadband Hotel , Hotel, Unter den Linden 77" }, Find<TreeView>(form, "tvResults").Nodes.Cast<TreeNode>().Select(n => n.Text));
					return true;
				},
				Press("imgButtonMove"),
				form => Find<Panel>(form, "pnl1").Visible && Find<ImgButton>(form, "imgButtonMove").Enabled,
				Press("imgButtonMove"),
				form =>
				{
					TreeView results = Find<TreeView>(form, "tvResults");
					if (!Find<Panel>(form, "pnl2").Visible || results.Nodes.Count != 1)
						return false;
					results.SelectedNode = results.Nodes[0];
					return true;
				},
				Press("imgButtonFinish"));
			Network hotel = (Network)Assert.Single(result);
			Assert.Equal(NetworkType.LAN, hotel.TypeOfNetwork);
			Assert.Equal("Berlin Broadband Hotel", ((NetworkExtension1)hotel.Extension).Parm1);
			// The network takes its provider from the chosen location's provider.
			Assert.Equal("NetBerlin", ((NetworkExtension1)hotel.Extension).ServiceProvider);
		}
	}
}
