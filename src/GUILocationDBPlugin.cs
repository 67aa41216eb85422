/*
 * Plugs a location-database feature into the host GUI. The constructor prepares a working folder,
 * and LoadMenus and the Melsatia toolbar hook add entries that open the location search window.
 * SetControllerRef stores the host controller in a static field, and most other methods check that
 * field before they act. Other code reaches the feature through PerformAct with act code 100,
 * whose first argument picks a modal search or wizard dialog or a database query. The dialog
 * handlers leave their result in m_locaterNetworks, which PerformAct returns and LocaterNetworks
 * exposes, and the dial-up wizard also leaves a search option that the three-argument PerformAct
 * hands back as its flag.
 */
using GUIFuncLib;
using BugsHandler;

namespace CyreZo
{
	using System;
	using System.IO;
    using System.Resources;
    using System.Windows.Forms;
	using System.Collections;
	using System.Drawing;

    using DataHandler;

    using AppDataHandler;
    using LanguageHandler;
    using CyreZo.Locator;
    using MelsatiaGUILib.Properties;
    using Crownwood.DotNetMagic.Docking;
    using Crownwood.DotNetMagic.Common;
    using Crownwood.DotNetMagic.Controls;
    using Crownwood.DotNetMagic.Forms;
    using Crownwood.DotNetMagic.Menus;

    public class GUILocationDBPlugin : IGUIPlugin, IGUIPluginExtension, IGUILocater
	{
		#region predefined methods

		#region  Constructor method

		public GUILocationDBPlugin()
		{
            // CreateDirectory also builds a missing GUIPlugins parent, so one call covers both
            // levels, and an existing folder is left as it is.
            if (!System.IO.Directory.Exists(Path.Combine(Application.StartupPath, "GUIPlugins\\LocationDB")))
                System.IO.Directory.CreateDirectory(Path.Combine(Application.StartupPath, "GUIPlugins\\LocationDB"));

            // The flag is static, so building any one plugin instance turns caching on for every
            // user of the class.
            isCachedEnabled = true;
        }

		#endregion 

		#region predefined functions

        /// <summary>
        /// Builds a fresh list on each call that holds one entry under the host's Plugin menu at
        /// position 4, whose click opens the location search window. If building fails, the error
        /// is logged and whatever list exists at that point is returned. The field keeps the list
        /// so UnloadMenus can reach the same MenuCommand later.
        /// </summary>
        public GUIPluginMenus LoadMenus()
        {
            GUIPluginMenu pluginMenu;
            MenuCommand normalMenu = null;
            try
            {
                ldbGUIPluginMenus = new GUIPluginMenus();

                pluginMenu = new GUIPluginMenu();
                pluginMenu.ParentMenu = MainPluginMenus.Plugin;
                pluginMenu.Index = 4;
                normalMenu = new MenuCommand();
                // The leading ampersand marks the first letter of the localized caption as the
                // menu's keyboard accelerator.
                normalMenu.Text = "&" + GUIFuncLib.ActiveLang.getString(Common.LocationDataBase);
                normalMenu.Click += new EventHandler(OnWLANLocatorClicked);
                pluginMenu.PluginMenu = normalMenu;
                ldbGUIPluginMenus.Add(pluginMenu);
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, "CyreZo");
            }

            return ldbGUIPluginMenus;
        }

        /// <summary>
        /// The controller goes into a static field, so the last instance to call this sets it for
        /// every instance and for other classes in the assembly. The toolbar button only appears if
        /// this subscription happens before the host raises ToolbarInitialized. A null argument is
        /// only logged and leaves any earlier controller in place.
        /// </summary>
        public void SetControllerRef(IGUIPluginController refToController)
        {
            try
            {
                if (refToController != null)
                {
                    ldbIGUIPluginController = refToController;
                    ldbIGUIPluginController.ToolbarInitialized += new ToolbarInitDelegate(OnToolbarInitialized);
                    ldbIGUIPluginController.ConnectionStateChanged += new StateChangedDelegate(OnConnectionStateChanged);
                }
                else
                    GUIFuncLib.ActiveBugsHandler.Log(LogInfoLevel.InfoMessage, "refToController is Null", "CyreZo");
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, "CyreZo");
            }
        }

        /// <summary>
        /// Detaches the handlers added in SetControllerRef and LoadMenus. Removal with a newly
        /// built delegate works because delegates compare equal by target and method, and removing
        /// one that was never added does nothing. Index 0 is the single entry that LoadMenus adds.
        /// </summary>
        public void UnloadMenus()
		{
            try
            {
                if (ldbIGUIPluginController != null)
                {
                    ldbIGUIPluginController.ToolbarInitialized -= new ToolbarInitDelegate(OnToolbarInitialized);
                    ldbIGUIPluginController.ConnectionStateChanged -= new StateChangedDelegate(OnConnectionStateChanged);
                }
                if (ldbGUIPluginMenus != null)
                    ldbGUIPluginMenus[0].PluginMenu.Click -= new EventHandler(this.OnWLANLocatorClicked);
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, "CyreZo");
            }
        }

        /// <summary>
        /// Keeps a shared flag from host status codes: 10202 sets it, 10204 clears it, and every
        /// other code leaves it as it was.
        /// </summary>
        private void OnConnectionStateChanged(NetworkType networkType, int code, string message)
        {
            if (code == 10202)
                boolChangeConnectionState = true;
            else if (code == 10204)
                boolChangeConnectionState = false;
        }

		/// <summary>
		/// Opens the location search as an MDI child of the host, and opens nothing when no
		/// controller is set. The menu entry, the toolbar button and the "OPEN" act of PerformAct
		/// all route here.
		/// </summary>
		private void OnWLANLocatorClicked(object sender, EventArgs e)
		{
            try
            {
                if (ldbIGUIPluginController != null)
                {
                    FrmLocationSearch _FrmLocationSearch = new FrmLocationSearch();
                    GUIFuncLib.ActiveBugsHandler.Log(LogInfoLevel.InfoMessage, "OnWLANLocatorClicked Called", "CyreZo");
                    ldbIGUIPluginController.ShowMDIClient(_FrmLocationSearch);
                }
            }
            catch(Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
		}

        /// <summary>
        /// Shows the dial-up popup search through the controller's ShowMDIDialog, then copies the
        /// form's SearchResult into the shared result field.
        /// </summary>
        private void OnPopupSearchClicked(object sender, EventArgs e)
        {
            try
            {
                if (ldbIGUIPluginController != null)
                {
                    FrmPopupLocationSearch _FrmPopupLocationSearch = new FrmPopupLocationSearch(NetworkType.Dialup);

                    if (GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                        _FrmPopupLocationSearch.TopMost = true;
                    ldbIGUIPluginController.ShowMDIDialog(_FrmPopupLocationSearch);
                    m_locaterNetworks = _FrmPopupLocationSearch.SearchResult;
                }
            }
            catch (Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        /// <summary>
        /// Shows the broadband popup modally, owned by the controller cast to Form, so the
        /// controller must be a Form or the cast throws and is only logged. On OK, SearchResult
        /// becomes the shared result and is returned. Any other dialog result clears the field and
        /// returns the one-element array "DialogResult_Cancel", which callers must check for before
        /// treating the value as networks. With no controller, or after an exception, the previous
        /// shared result is returned unchanged.
        /// </summary>
        private object[] OnPopupSearchClickedBroadband(object sender, EventArgs e)
        {
            try
            {
                if (ldbIGUIPluginController != null)
                {
                    using (FrmPopupLocationSearch _FrmPopupLocationSearch = new FrmPopupLocationSearch(NetworkType.Broadband))
                    {
                        if (GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                            _FrmPopupLocationSearch.TopMost = true;
                        _FrmPopupLocationSearch.StartPosition = FormStartPosition.CenterScreen;

                        // SearchResult is read inside the using block, before the form is
                        // disposed.
                        if (_FrmPopupLocationSearch.ShowDialog((Form)ldbIGUIPluginController) == DialogResult.OK)
                            m_locaterNetworks = _FrmPopupLocationSearch.SearchResult;
                        else
                        {
                            m_locaterNetworks = null;
                            return new object[] { "DialogResult_Cancel" };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }

            return m_locaterNetworks;
        }

        /// <summary>
        /// Follows the same flow and the same OK, cancel and fallback rules as the broadband popup,
        /// but opens the search in dial-up mode.
        /// </summary>
        private object[] OnPopupSearchClickedDialup(object sender, EventArgs e)
        {
            try
            {
                if (ldbIGUIPluginController != null)
                {
                    using (FrmPopupLocationSearch _FrmPopupLocationSearch = new FrmPopupLocationSearch(NetworkType.Dialup))
                    {
                        if (GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                            _FrmPopupLocationSearch.TopMost = true;
                        _FrmPopupLocationSearch.StartPosition = FormStartPosition.CenterScreen;
                        if (_FrmPopupLocationSearch.ShowDialog((Form)ldbIGUIPluginController) == DialogResult.OK)
                            m_locaterNetworks = _FrmPopupLocationSearch.SearchResult;
                        else
                        {
                            m_locaterNetworks = null;
                            return new object[]{ "DialogResult_Cancel" };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }

            return m_locaterNetworks;
        }

        /// <summary>
        /// Runs the connection wizard in broadband mode under the same OK, cancel and fallback
        /// rules as the popups. Unlike the dial-up wizard it leaves m_SearchOpt alone, so a later
        /// flag still reports the last dial-up choice.
        /// </summary>
        private object[] onLANConnectionWizard(object sender, EventArgs e)
        {
            try
            {
                if (ldbIGUIPluginController != null)
                {
                    using (FrmConnectionWizard _FrmConnectionWizard = new FrmConnectionWizard(NetworkType.Broadband))
                    {
                        if (GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                            _FrmConnectionWizard.TopMost = true;
                        _FrmConnectionWizard.StartPosition = FormStartPosition.CenterParent;

                        if (_FrmConnectionWizard.ShowDialog((Form)ldbIGUIPluginController) == DialogResult.OK)
                            m_locaterNetworks = _FrmConnectionWizard.SearchResult;
                        else
                        {
                            m_locaterNetworks = null;
                            return new object[] { "DialogResult_Cancel" };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }

            return m_locaterNetworks;
        }

        private object[] onDIALConnectionWizard(object sender, EventArgs e)
        {
            try
            {
                if (ldbIGUIPluginController != null)
                {
                    using (FrmConnectionWizard _FrmConnectionWizard = new FrmConnectionWizard(NetworkType.Dialup))
                    {
                        if (GUIFuncLib.DataHandler.ZMPreferences.MelsatiaPreferences.AlwaysOnTop)
                            _FrmConnectionWizard.TopMost = true;
                        _FrmConnectionWizard.StartPosition = FormStartPosition.CenterParent;
                        if (_FrmConnectionWizard.ShowDialog((Form)ldbIGUIPluginController) == DialogResult.OK)
                        {
                            // Both values are read before the form is disposed. m_SearchOpt keeps
                            // this value until the next dial-up wizard that ends with OK.
                            m_locaterNetworks = _FrmConnectionWizard.SearchResult;
                            m_SearchOpt = _FrmConnectionWizard.SearchOpt;
                        }
                        else
                        {
                            m_locaterNetworks = null;
                            return new object[] { "DialogResult_Cancel" };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }

            return m_locaterNetworks;
        }

		/// <summary>
		/// The button is added only to the Melsatia toolbar. A new button is created and subscribed
		/// on every initialisation of that toolbar.
		/// </summary>
		public void OnToolbarInitialized(MainPluginToolButtons parent,  ref ArrayList buttons)
		{
            try
            {
                if (parent == MainPluginToolButtons.Melsatia)
                {
                    // The button shares OnWLANLocatorClicked with the menu entry, so both open the
                    // same window. Its caption is a fixed string with no images, while the menu
                    // caption is localized.
                    imgButtonLocationDatabase = new ImgButton("Location DB", (Image)null, (Image)null);
                    imgButtonLocationDatabase.Click += new EventHandler(OnWLANLocatorClicked);
                    imgButtonLocationDatabase.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
                    imgButtonLocationDatabase.AutoSize = true;
                    GUIFuncLib.initToolbarImgButton(imgButtonLocationDatabase);
                    // Adding the button to the caller's list is this method's only output.
                    buttons.Add(imgButtonLocationDatabase);
                }
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, "CyreZo");
            }
		}

        /// <summary>
        /// Passes the request straight to the controller with an empty string in the fifth
        /// position, and the ref arguments reach the caller with whatever the controller wrote.
        /// Returns false when there is no controller or the call throws.
        /// </summary>
        public bool OnConfigConnectDialog(NetworkType typeOfNetwork, ref Profile profile, ref bool oneTimeConnect, ref bool setAsDefault,bool isbookmark)
        {
            bool res = false;
            try
            {
                if (ldbIGUIPluginController != null)
                    res = ldbIGUIPluginController.ConfigConnectDialog(typeOfNetwork, ref profile, ref oneTimeConnect, ref setAsDefault, "",isbookmark);
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, "CyreZo");
            }

            return res;
        }

        /// <summary>
        /// Forwards to the controller, and does nothing when no controller is set.
        /// </summary>
        public void OnConnectViaPlugin(NetworkType typeOfNetwork, Profile profile)
        {
            try
            {
                if (ldbIGUIPluginController != null)
                    ldbIGUIPluginController.ConnectViaPlugin(typeOfNetwork, profile);
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, "CyreZo");
            }
        }

		/// <summary>
		/// Calls the controller with no null check or catch, so SetControllerRef must have supplied
		/// a controller first, and any exception from the controller reaches the caller.
		/// </summary>
		public void OnProfileInfoUpdated(UserAction currentAct, string sourcePath, string targetPath, Profile targetProfile)
		{			
			//target will be updated accordingly
			ldbIGUIPluginController.NotifyProfileInfoUpdated(currentAct, sourcePath, targetPath, targetProfile);
		}

        /// <summary>
        /// Accepts only act code 100, the same code PerformAct checks before it dispatches.
        /// </summary>
        public bool IsActSupported(int actCode)
        {
            if (actCode == INT_ACT_PLUGIN_CODE)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The dialog commands return the chosen networks, null, or the "DialogResult_Cancel"
        /// marker, and the three query commands return DatabaseHelper results directly. "OPEN" only
        /// opens the window and returns null. Null is also returned for an unknown command, another
        /// act code or a null argument array. An empty array makes arguments[0] throw, which is
        /// logged and yields null.
        /// </summary>
        public object[] PerformAct(int actCode, object[] arguments)
        {            
            object[] res = null;
            try
            {
                if ((actCode == INT_ACT_PLUGIN_CODE && arguments != null))
                {
                    // Commands are matched by exact, case-sensitive text. UPDATEPROFILEDATA
                    // expects an ArrayList in arguments[1]; any other type throws and is logged.
                    if (arguments[0].ToString() == "OPEN")
                        OnWLANLocatorClicked(this, EventArgs.Empty);
                    else if (arguments[0].ToString() == "OPENPOPUPBROADBAND")
                        return OnPopupSearchClickedBroadband(this, EventArgs.Empty);
                    else if (arguments[0].ToString() == "OPENPOPUPDIALUP")
                        return OnPopupSearchClickedDialup(this, EventArgs.Empty);
                    else if (arguments[0].ToString() == "OPENLANWIZARD")
                        return onLANConnectionWizard(this, EventArgs.Empty);
                    else if (arguments[0].ToString() == "OPENDIALWIZARD")
                        return onDIALConnectionWizard(this, EventArgs.Empty);
                    else if (arguments[0].ToString() == "GETSERVICEPROVIDER")
                        return DatabaseHelper.Instance.GetAllUniqueServiceProviders();
                    else if (arguments[0].ToString() == "UPDATEPROFILEDATA")
                        return DatabaseHelper.Instance.InsertProfileData((System.Collections.ArrayList)arguments[1]);
                    else if (arguments[0].ToString() == "GETGISACCESSPOINT")
                        return DatabaseHelper.Instance.GetAllUniqueAccessPoint();
                }
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, "CyreZo");
            }
            return res;
        }

        /// <summary>
        /// The flag is not tied to this call. It stays empty until a dial-up wizard ends with OK
        /// and then keeps that value, so a later "GETSERVICEPROVIDER" call still reports the option
        /// chosen in that earlier wizard.
        /// </summary>
        public object[] PerformAct(int actCode, object[] arguments, out string flag)
        {
            object[] res = null;
            flag = "";
            try
            {
                res = PerformAct(actCode, arguments);
                flag = m_SearchOpt;
            }
            catch (Exception exp)
            {
                GUIFuncLib.ActiveBugsHandler.Log(exp, "CyreZo");
            }
            return res;
        }

        /// <summary>
        /// Reads and writes the same field as the dialog handlers, so it holds the last search
        /// result, or null after a cancelled dialog.
        /// </summary>
        public Network[] LocaterNetworks
        {
            get { return m_locaterNetworks; }
            set { m_locaterNetworks = value; }
        }
		#endregion

		#endregion

        #region variables


        /// <summary>
        /// The single act code this plugin answers in IsActSupported and PerformAct.
        /// </summary>
        private const int INT_ACT_PLUGIN_CODE = 100;		

		/// <summary>
		/// Static and internal, so one controller is shared by all instances and by other classes
		/// in this assembly.
		/// </summary>
		internal static IGUIPluginController ldbIGUIPluginController = null;
		

		private ImgButton imgButtonLocationDatabase;
        /// <summary>
        /// Starts empty and changes only when a dial-up wizard ends with OK.
        /// </summary>
        private string m_SearchOpt = "";
        private GUIPluginMenus ldbGUIPluginMenus = null;
        /// <summary>
        /// Cancelled dialogs clear this, while a missing controller or a caught exception leaves it
        /// untouched.
        /// </summary>
        private Network[] m_locaterNetworks = null; 
        #endregion
        /// <summary>
        /// Static settings shared by all instances; the constructor switches caching on.
        /// </summary>
        internal static bool isCachedEnabled = false;
        internal static string cacheCountry = "";
        internal static string cacheState = "";
        internal static string cacheCity = "";
        /// <summary>
        /// Public and static, so other code can read the state kept by the connection-status
        /// handler.
        /// </summary>
        public static bool boolChangeConnectionState = false;
    }
}
