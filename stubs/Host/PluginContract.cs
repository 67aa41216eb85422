// Stand-in for the host program's library: the contract between the host and its plug-ins, and the
// menu library's MenuCommand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Menus;

namespace CyreZo
{
	public enum MainPluginMenus
	{
		Plugin,
	}

	public enum MainPluginToolButtons
	{
		Melsatia,
	}

	/// <summary>
	/// One entry that a plug-in puts under a menu of the host, at Index.
	/// </summary>
	public class GUIPluginMenu
	{
		public MainPluginMenus ParentMenu;
		public int Index;
		public MenuCommand PluginMenu;
	}

	public class GUIPluginMenus : List<GUIPluginMenu>
	{
	}

	public delegate void ToolbarInitDelegate(MainPluginToolButtons parent, ref ArrayList buttons);

	public delegate void StateChangedDelegate(NetworkType networkType, int code, string message);

	/// <summary>
	/// What the host offers its plug-ins.
	/// </summary>
	public interface IGUIPluginController
	{
		event ToolbarInitDelegate ToolbarInitialized;
		event StateChangedDelegate ConnectionStateChanged;
		void ShowMDIClient(Form form);
		void ShowMDIDialog(Form form);
		bool ConfigConnectDialog(NetworkType typeOfNetwork, ref Profile profile, ref bool oneTimeConnect, ref bool setAsDefault, string extra, bool isBookmark);
		void ConnectViaPlugin(NetworkType typeOfNetwork, Profile profile);
		void NotifyProfileInfoUpdated(UserAction currentAct, string sourcePath, string targetPath, Profile targetProfile);
	}

	public interface IGUIPlugin
	{
		GUIPluginMenus LoadMenus();
		void SetControllerRef(IGUIPluginController refToController);
		void UnloadMenus();
		bool OnConfigConnectDialog(NetworkType typeOfNetwork, ref Profile profile, ref bool oneTimeConnect, ref bool setAsDefault, bool isbookmark);
		void OnConnectViaPlugin(NetworkType typeOfNetwork, Profile profile);
		void OnProfileInfoUpdated(UserAction currentAct, string sourcePath, string targetPath, Profile targetProfile);
	}

	public interface IGUIPluginExtension
	{
		bool IsActSupported(int actCode);
		object[] PerformAct(int actCode, object[] arguments);
		object[] PerformAct(int actCode, object[] arguments, out string flag);
	}

	public interface IGUILocater
	{
		Network[] LocaterNetworks { get; set; }
	}
}

namespace Crownwood.DotNetMagic.Menus
{
	/// <summary>
	/// A menu entry: the host shows Text and raises Click when it is chosen.
	/// </summary>
	public class MenuCommand
	{
		public string Text = "";
		public event EventHandler Click;

		public void PerformClick()
		{
			if (Click != null)
				Click(this, EventArgs.Empty);
		}
	}
}
