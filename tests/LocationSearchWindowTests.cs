/*
 * Opens the search window through the plug-in's OPEN command and finds it in the controller's
 * client list. The test chooses a database and a country, then runs a search. It then checks the
 * result tree, which has a root node with the total count and one child per provider. Selecting a
 * provider node narrows the grid's data view, selecting the root widens it again, and free text in
 * a new search narrows the results.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CyreZo;
using Xunit;

namespace LocationDB.Tests
{
	public class LocationSearchWindowTests
	{
		[Fact]
		public void TheOpenedWindowSearchesListsProvidersAndNarrowsByProviderAndText()
		{
			TestDatabase.Reset();
			TestDatabase.Create("CTW Test DB.mdb", TestDatabase.SampleRows);
			using (TestController controller = new TestController())
			{
				GUILocationDBPlugin plugin = new GUILocationDBPlugin();
				plugin.SetControllerRef(controller);
				// OPEN returns null and shows the window through the controller's ShowMDIClient,
				// which records the form in Clients.
				Assert.Null(plugin.PerformAct(100, new object[] { "OPEN" }));
				Form form = Assert.IsType<FrmLocationSearch>(Assert.Single(controller.Clients));

				TestController.Find<FlexComboBox>(form, "flexComboBoxDatabase").SelectedIndex = 0;
				CyreZo.GUIFuncLib.FindByTextInFlexCombo(TestController.Find<FlexComboBox>(form, "flexComboBoxCountry"), "United States", true);
				// Choosing the country fills the state list.
				Assert.Equal(new[] { "California", "New York" }, TestController.Find<FlexComboBox>(form, "flexComboBoxState").Items.Cast<FlexListItem>().Select(i => i.ItemText));
				ImgButton search = TestController.Find<ImgButton>(form, "imgButtonSearch");
				TestController.Click(search);

				TreeView tree = TestController.Find<TreeView>(form, "tvResults");
				TreeNode root = tree.Nodes[0];
				Assert.Equal("Search Results (4)", root.Text);
				Assert.Equal(new[] { "AirNet (2)", "DialCo (2)" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
				DataView rows = (DataView)TestController.Find<SBDataGrid>(form, "dgResults").DataSource;
				Assert.Equal(4, rows.Count);

				// Selecting a node filters the DataView that the grid already holds, so the rows
				// object taken earlier shows the narrowed list.
				tree.SelectedNode = root.Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith("AirNet"));
				Assert.Equal(new[] { "AirNet", "AirNet" }, rows.Cast<DataRowView>().Select(r => r["strProvider"]));
				tree.SelectedNode = root;
				Assert.Equal(4, rows.Count);

				TestController.Find<TextBox>(form, "txtFullSearch").Text = "Hilton";
				TestController.Click(search);
				// A new search replaces the grid's DataSource, so the view has to be read again.
				rows = (DataView)TestController.Find<SBDataGrid>(form, "dgResults").DataSource;
				Assert.Equal(new[] { "Hilton Midtown" }, rows.Cast<DataRowView>().Select(r => r["strLocationName"]));
				form.Close();
			}
		}
	}
}
