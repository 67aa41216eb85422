/*
 * Checks how the plug-in connects to its host through TestController. LoadMenus adds one menu
 * entry and subscribes to the toolbar and connection-state events, and the menu entry and the
 * toolbar button both open the search window. UnloadMenus removes the subscriptions. PerformAct
 * answers only action code 100, and the profile hooks pass their arguments through to the
 * controller, which records each call.
 */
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
				// The entry is placed at index 4 of the Plugin menu.
				Assert.Equal(4, menus[0].Index);
				menus[0].PluginMenu.PerformClick();
				Assert.IsType<FrmLocationSearch>(Assert.Single(controller.Clients));
				controller.Clients[0].Close();
				plugin.UnloadMenus();
			}
		}
	
		[Fact]
		public void ToolbarButtonAndConnectionStatesReachThePluginUntilItUnloads()
		{
			using (TestController controller = new TestController())
			{
				GUILocationDBPlugin plugin = new GUILocationDBPlugin();
				plugin.SetControllerRef(controller);
				plugin.LoadMenus();

				// The button exists only because LoadMenus subscribed the plug-in to
				// ToolbarInitialized.
				ImgButton button = Assert.IsType<ImgButton>(Assert.Single(controller.InitToolbar(MainPluginToolButtons.Melsatia)));
				Assert.Equal("Location DB", button.Caption);
				TestController.Click(button);
				Assert.IsType<FrmLocationSearch>(Assert.Single(controller.Clients)).Close();

				// The first two codes set the static flag and the third clears it.
				controller.ChangeState(10202);
				Assert.True(GUILocationDBPlugin.boolChangeConnectionState);
				controller.ChangeState(10203);
				Assert.True(GUILocationDBPlugin.boolChangeConnectionState);
				controller.ChangeState(10204);
				Assert.False(GUILocationDBPlugin.boolChangeConnectionState);

				plugin.UnloadMenus();
				// After unloading, a state change no longer reaches the plug-in, so the flag stays
				// false and the toolbar gets no button.
				controller.ChangeState(10202);
				Assert.False(GUILocationDBPlugin.boolChangeConnectionState);
				Assert.Empty(controller.InitToolbar(MainPluginToolButtons.Melsatia));
			}
		}

		[Fact]
		public void OnlyActionCode100IsAnsweredAndProfileHooksPassToTheController()
		{
			using (TestController controller = new TestController())
			{
				GUILocationDBPlugin plugin = new GUILocationDBPlugin();
				plugin.SetControllerRef(controller);
				Assert.True(plugin.IsActSupported(100));
				Assert.False(plugin.IsActSupported(101));
				Assert.Null(plugin.PerformAct(101, new object[] { "OPEN" }));
				// An unknown command under code 100 also returns null and opens nothing.
				Assert.Null(plugin.PerformAct(100, new object[] { "UNKNOWN" }));
				Assert.Empty(controller.Clients);

				Profile profile = new DialupProfile();
				profile.Name = "Home";
				bool oneTimeConnect = false, setAsDefault = false;
				Assert.True(plugin.OnConfigConnectDialog(NetworkType.Dialup, ref profile, ref oneTimeConnect, ref setAsDefault, true));
				plugin.OnConnectViaPlugin(NetworkType.Dialup, profile);
				plugin.OnProfileInfoUpdated(UserAction.Edit, "a.xml", "b.xml", profile);
				// The calls are recorded in order. The dialog hook passes an empty extra string
				// and the bookmark argument true.
				Assert.Equal(new[] { "ConfigConnectDialog Dialup Home '' True", "ConnectViaPlugin Dialup Home", "NotifyProfileInfoUpdated Edit a.xml b.xml Home" }, controller.Calls);
			}
		}
	}
}
