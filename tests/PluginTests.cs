using System;
using CyreZo;
using Xunit;

namespace LocationDB.Tests
{
	public class PluginTests
	{
		[Fact]
		public void LoadMenusGivesThePluginEntryThatOpensTheSearchWindow()
		{
			using (TestController controller = new TestController())
			{
				GUILocationDBPlugin plugin = new GUILocationDBPlugin();
				plugin.SetControllerRef(controller);
				GUIPluginMenus menus = plugin.LoadMenus();

				Assert.Single(menus);
				Assert.Equal(MainPluginMenus.Plugin, menus[0].ParentMenu);
				Assert.Equal(4, menus[0].Index);
				menus[0].PluginMenu.PerformClick();
				Assert.IsType<FrmLocationSearch>(Assert.Single(controller.Clients));
				controller.Clients[0].Close();
				plugin.UnloadMenus();
			}
		}
	}
}
