/*
 * Shows a two-page dialog where the user picks a LAN or dial-up connection point. The choice comes
 * either from saved bookmark profiles listed in a grid or from a country, state and city search
 * against the first location database found in a folder; the LAN variant also accepts free text.
 * Opening the database starts a delegate on a pool thread that hands the country fill to the UI
 * thread, and picking a country or state refills the dependent combos the same way, with each
 * callback restoring cached selections and enabling only non-empty combos. For LAN, Next runs the
 * search and shows the result tree on the second page, and Back returns to the first. Finish turns
 * the chosen grid row, tree node or dial-up search into a Network array kept in a field, sets a
 * search-option letter for dial-up, and closes the dialog with OK; Cancel closes it with Cancel.
 * m_intNetRowIndex carries the grid choice to Finish, and any combo selection resets it to -1.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace CyreZo
{
	public class FrmConnectionWizard : RoundForm
	{
		/// <summary>
		/// Closes the dialog with Cancel; showPanel keeps it enabled on both pages.
		/// </summary>
		private ImgButton imgButtonCancel;
		/// <summary>
		/// Enabled only once something can be finished: a combo choice in dial-up mode, a grid row
		/// click, or the second page.
		/// </summary>
		private ImgButton imgButtonFinish;
		/// <summary>
		/// Serves as Next on the first page and Back on the second; showPanel swaps the caption.
		/// The dial-up constructor hides it, so that mode never leaves the first page.
		/// </summary>
		private ImgButton imgButtonMove;

		/// <summary>
		/// Second page holding the result tree; showPanel makes it visible and brings it to front
		/// in place of pnl1.
		/// </summary>
		private System.Windows.Forms.Panel pnl2;
		private System.Windows.Forms.Label lblSearchResult;
		/// <summary>
		/// Filled by fillResultTreeView or setResultTreeviewOuter; in the flat layout each location
		/// node carries its DataRow in Tag, which Finish reads back.
		/// </summary>
		private System.Windows.Forms.TreeView tvResults;
		private flexInfoArcPanel pnlNoLocation;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// First page: bookmark grid on the left and the search combos on the right.
		/// </summary>
		private System.Windows.Forms.Panel pnl1;
		private System.Windows.Forms.DataGrid dgDetails;
		/// <summary>
		/// The designer creates this disabled; fillCountries enables it once a country table has
		/// been read, so nothing can be searched before then.
		/// </summary>
		private flexInfoArcPanel pnlSearch;
		private FlexComboBox flexComboBoxCity;
		private FlexComboBox flexComboBoxState;
		private FlexComboBox flexComboBoxCountry;
		private System.Windows.Forms.Label lblCity;
		private System.Windows.Forms.Label lblState;
		private System.Windows.Forms.Label lblCountry;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.Label lblMessageNotListed;
		private System.Windows.Forms.Label lblHeader1;
		private System.Windows.Forms.Label lblOr;
		private System.Windows.Forms.Label lblHeader2;
		private System.Windows.Forms.Label lblSearch;
		/// <summary>
		/// Free-text search term, capped at 50 characters by the designer; runSearchProcesses
		/// passes it on trimmed.
		/// </summary>
		private System.Windows.Forms.TextBox txtFullSearch;
		private System.Windows.Forms.Label lblExample;

		/// <summary>
		/// Taken from the form's BindingContext for the grid's data source right after the grid is
		/// bound.
		/// </summary>
		private System.Windows.Forms.CurrencyManager m_currencyManager;

		/// <summary>
		/// Set by Finish in dial-up mode to "B" when a bookmark row was used or "S" when a search
		/// ran; it stays empty for LAN. Exposed through SearchOpt.
		/// </summary>
		private string m_strSearchOpt = "";
		/// <summary>
		/// Grid row of the chosen bookmark, or -1 for none. The initializer value of 1 never
		/// survives construction because setBookmarkTable resets it to -1.
		/// </summary>
		private int m_intNetRowIndex = 1;
		/// <summary>
		/// Page currently shown, 1 or 2; showPanel writes it and imgButtonMove_Click reads it to
		/// choose between Next and Back.
		/// </summary>
		private int m_currentPanel = 1;

		/// <summary>
		/// Result handed to the caller through SearchResult; it stays null until a bookmark, tree
		/// node or search fills it.
		/// </summary>
		private Network[] m_locaterNetwork;
		/// <summary>
		/// Grid source with Location, Establishment and ObjProfile columns; the last holds the
		/// Profile object itself and is hidden by the table styles.
		/// </summary>
		private System.Data.DataTable m_dtBindedTable = null;
		/// <summary>
		/// Assigned only by the NetworkType constructor, so a form built with the parameterless
		/// constructor alone has no helper for searches.
		/// </summary>
		private DatabaseHelper m_dataHelper = null;
		private System.Data.DataView m_dvResults = null;
		/// <summary>
		/// Selects LAN or dial-up behaviour everywhere; it keeps the enum default when only the
		/// parameterless constructor runs.
		/// </summary>
		private NetworkType m_netType;

		/// <summary>
		/// These three views are cleared at the start of every search; runSearchProcesses then
		/// stores its search view in dvResults, and onUINotification passes all three to
		/// setResultTreeviewOuter.
		/// </summary>
		private System.Data.DataView dvTNode = null;
		private System.Data.DataView dvNetworkNode = null;
		private System.Data.DataView dvResults = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the controls and applies localized text, skin fonts and button images, then
		/// creates the empty bookmark table and shows the first page. Type-specific setup is left
		/// to the NetworkType constructor.
		/// </summary>
		public FrmConnectionWizard()
		{
			// Has to run first: every statement below touches controls that this call creates.
			InitializeComponent();

			lblCountry.Text = GUIFuncLib.ActiveLang.getString( Common.SelectCountry );
			lblState.Text = GUIFuncLib.ActiveLang.getString( Common.SelectState );
			lblCity.Text = GUIFuncLib.ActiveLang.getString( Common.SelectCity );
			lblSearch.Text = GUIFuncLib.ActiveLang.getString( Common.Search );

			lblCountry.Font = GUIFuncLib.ActiveSkin.FONTS_DATA_BOLD;
			lblState.Font = GUIFuncLib.ActiveSkin.FONTS_DATA_BOLD;
			lblCity.Font = GUIFuncLib.ActiveSkin.FONTS_DATA_BOLD;
			lblSearch.Font = GUIFuncLib.ActiveSkin.FONTS_DATA_BOLD;

			// Each combo gets its initial look here; reinitCombos repeats this for any combo that
			// a later load leaves empty.
			GUIFuncLib.initCombo( flexComboBoxCity );
			GUIFuncLib.initCombo( flexComboBoxState );
			GUIFuncLib.initCombo( flexComboBoxCountry );

			// Buttons images 
			GUIFuncLib.initImgButton2( imgButtonMove );
			GUIFuncLib.initImgButton2( imgButtonFinish );
			GUIFuncLib.initImgButton2( imgButtonCancel );
			imgButtonMove.Caption = GUIFuncLib.ActiveLang.getString( Common.Next );
			imgButtonFinish.Caption = GUIFuncLib.ActiveLang.getString( Common.Finish );
			imgButtonCancel.Caption = GUIFuncLib.ActiveLang.getString( Common.Cancel );

			// The dialog images are placed relative to the current form height.
			GUIFuncLib.initDialogImages( this , true, "Select Location" , 50 , this.Height - 65 );

			// State and city stay disabled until the selected country's lists have been loaded by
			// the async callbacks.
			flexComboBoxState.Enabled = false;
			flexComboBoxCity.Enabled = false;

			// Overrides the designer colours of the search panel.
			pnlSearch.BorderColor = Color.Blue;
			pnlSearch.BackColor = Color.FromArgb( 225, 235, 246 );

			lblMessageNotListed.Text = GUIFuncLib.ActiveLang.getString( Common.Label_IfYourLocationNotListedIPass );
			// Must precede the typed constructor body, which adds bookmark rows to m_dtBindedTable
			// and applies table styles that map to its name.
			setBookmarkTable();
			// m_currentPanel starts at 1, so the bookmark and search page shows first with Next
			// and Finish disabled.
			showPanel( m_currentPanel );
			// Callers reading SearchResult before any choice get null.
			m_locaterNetwork = null;
		}

		/// <summary>
		/// Runs the parameterless constructor first, so the controls and the bookmark table already
		/// exist. Then it loads the location database and configures the form for LAN or dial-up.
		/// </summary>
		public FrmConnectionWizard(NetworkType netType) : this()
		{
			try
			{
				m_netType = netType;
				// Shared helper instance that later supplies search results and dialing rules.
				m_dataHelper = DatabaseHelper.Instance;

				// Returns at once; the countries arrive later through the async callback, so the
				// combos are still empty and disabled when the constructor finishes.
				openIpassDatabase();
				// The LAN variant keeps Next and the free-text search; its grid lists LAN bookmark
				// profiles.
				if( m_netType == NetworkType.LAN )
				{
					this.Text = GUIFuncLib.ActiveLang.getString( Common.FormTitle_LANConnectionWizard );
					lblCaption.Text = GUIFuncLib.ActiveLang.getString( Common.Label_TellYourLocation );
					lblOr.Text = GUIFuncLib.ActiveLang.getString( Common.Label_OR );
					lblHeader1.Text = GUIFuncLib.ActiveLang.getString( Common.Label_YourLANbookmarks );
					lblHeader2.Text = GUIFuncLib.ActiveLang.getString( Common.Label_EnterYourLocation );
					lblSearch.Visible = true;
					txtFullSearch.Visible = true;
					lblExample.Visible = true;
					// The style is set before rows are added, so the grid shows only the two text
					// columns with the broadband layout.
					setBookmrkBroadBandTableStyle(); 
					// The saved LAN bookmarks fill the grid, one row per profile, as the Dialup ones do.
					foreach( LANProfile lanProfile in getLANBookMarkProfile() )
						m_dtBindedTable.Rows.Add( new object[] { "" , lanProfile.Name , lanProfile } );
				}
				else if( m_netType == NetworkType.Dialup )
				{
					// The dial-up variant hides free text and Next, so the dialog stays on one
					// page and Finish, captioned Ok, does the selection or the search.
					this.Text = GUIFuncLib.ActiveLang.getString( Common.FormTitle_UseDialUp );
					lblCaption.Text = "";
					lblOr.Text = GUIFuncLib.ActiveLang.getString( Common.Label_OR );
					lblHeader1.Text = GUIFuncLib.ActiveLang.getString( Common.Label_YourLANbookmarks );
					lblHeader2.Text = GUIFuncLib.ActiveLang.getString( Common.Label_EnterYourLocation );
					lblSearch.Visible = false;
					txtFullSearch.Visible = false;
					lblExample.Visible = false;
					imgButtonMove.Visible = false;
					imgButtonFinish.Caption = GUIFuncLib.ActiveLang.getString( Common.Ok );
					setBookmrkDialUpTableStyle();
					// Adds one grid row per bookmarked dial-up profile straight into
					// m_dtBindedTable.
					getDialupBookMarkProfile();
				}
			}
			catch ( Exception Ex )
			{
				// Any failure is logged and the form still opens, possibly without countries or
				// bookmarks.
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.imgButtonCancel = new ImgButton();
			this.imgButtonFinish = new ImgButton();
			this.imgButtonMove = new ImgButton();
			this.pnl2 = new System.Windows.Forms.Panel();
			this.lblSearchResult = new System.Windows.Forms.Label();
			this.tvResults = new System.Windows.Forms.TreeView();
			this.pnlNoLocation = new flexInfoArcPanel();
			this.lblMessageNotListed = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.pnl1 = new System.Windows.Forms.Panel();
			this.lblHeader2 = new System.Windows.Forms.Label();
			this.lblOr = new System.Windows.Forms.Label();
			this.lblHeader1 = new System.Windows.Forms.Label();
			this.dgDetails = new System.Windows.Forms.DataGrid();
			this.pnlSearch = new flexInfoArcPanel();
			this.lblExample = new System.Windows.Forms.Label();
			this.lblSearch = new System.Windows.Forms.Label();
			this.txtFullSearch = new System.Windows.Forms.TextBox();
			this.flexComboBoxCity = new FlexComboBox();
			this.flexComboBoxState = new FlexComboBox();
			this.flexComboBoxCountry = new FlexComboBox();
			this.lblCity = new System.Windows.Forms.Label();
			this.lblState = new System.Windows.Forms.Label();
			this.lblCountry = new System.Windows.Forms.Label();
			this.lblCaption = new System.Windows.Forms.Label();
			this.pnl2.SuspendLayout();
			this.pnlNoLocation.SuspendLayout();
			this.pnl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgDetails)).BeginInit();
			this.pnlSearch.SuspendLayout();
			this.SuspendLayout();
			// 
			// imgButtonCancel
			// 
			this.imgButtonCancel.AutoSize = false;
			this.imgButtonCancel.Caption = "Cancel";
			this.imgButtonCancel.CaptionAtBottom = false;
			this.imgButtonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.imgButtonCancel.ImageOff = null;
			this.imgButtonCancel.ImageOn = null;
			this.imgButtonCancel.Location = new System.Drawing.Point(496, 312);
			this.imgButtonCancel.Name = "imgButtonCancel";
			this.imgButtonCancel.ShowFocusRect = false;
			this.imgButtonCancel.Size = new System.Drawing.Size(80, 24);
			this.imgButtonCancel.TabIndex = 44;
			this.imgButtonCancel.Click += new System.EventHandler(this.imgButtonCancel_Click);
			// 
			// imgButtonFinish
			// 
			this.imgButtonFinish.AutoSize = false;
			this.imgButtonFinish.Caption = "Ok";
			this.imgButtonFinish.CaptionAtBottom = false;
			this.imgButtonFinish.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.imgButtonFinish.ImageOff = null;
			this.imgButtonFinish.ImageOn = null;
			this.imgButtonFinish.Location = new System.Drawing.Point(400, 312);
			this.imgButtonFinish.Name = "imgButtonFinish";
			this.imgButtonFinish.ShowFocusRect = false;
			this.imgButtonFinish.Size = new System.Drawing.Size(80, 24);
			this.imgButtonFinish.TabIndex = 43;
			this.imgButtonFinish.Click += new System.EventHandler(this.imgButtonFinish_Click);
			// 
			// imgButtonMove
			// 
			this.imgButtonMove.AutoSize = false;
			this.imgButtonMove.Caption = "Next ";
			this.imgButtonMove.CaptionAtBottom = false;
			this.imgButtonMove.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.imgButtonMove.ImageOff = null;
			this.imgButtonMove.ImageOn = null;
			this.imgButtonMove.Location = new System.Drawing.Point(304, 312);
			this.imgButtonMove.Name = "imgButtonMove";
			this.imgButtonMove.ShowFocusRect = false;
			this.imgButtonMove.Size = new System.Drawing.Size(80, 24);
			this.imgButtonMove.TabIndex = 45;
			this.imgButtonMove.Click += new System.EventHandler(this.imgButtonMove_Click);
			// 
			// pnl2
			// 
			this.pnl2.Controls.Add(this.lblSearchResult);
			this.pnl2.Controls.Add(this.tvResults);
			this.pnl2.Controls.Add(this.pnlNoLocation);
			this.pnl2.Controls.Add(this.label4);
			this.pnl2.Location = new System.Drawing.Point(0, 0);
			this.pnl2.Name = "pnl2";
			this.pnl2.Size = new System.Drawing.Size(584, 288);
			this.pnl2.TabIndex = 46;
			// 
			// lblSearchResult
			// 
			this.lblSearchResult.BackColor = System.Drawing.Color.LightSteelBlue;
			this.lblSearchResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblSearchResult.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSearchResult.ForeColor = System.Drawing.Color.Black;
			this.lblSearchResult.Location = new System.Drawing.Point(24, 37);
			this.lblSearchResult.Name = "lblSearchResult";
			this.lblSearchResult.Size = new System.Drawing.Size(536, 18);
			this.lblSearchResult.TabIndex = 38;
			this.lblSearchResult.Text = GUIFuncLib.ActiveLang.getString( Common.SearchResults );
			this.lblSearchResult.Click += new System.EventHandler(this.lblSearchResult_Click);
			// 
			// tvResults
			// 
			this.tvResults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tvResults.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tvResults.ImageIndex = -1;
			this.tvResults.ItemHeight = 20;
			this.tvResults.Location = new System.Drawing.Point(24, 55);
			this.tvResults.Name = "tvResults";
			this.tvResults.SelectedImageIndex = -1;
			this.tvResults.Size = new System.Drawing.Size(536, 118);
			this.tvResults.Sorted = true;
			this.tvResults.TabIndex = 37;
			// 
			// pnlNoLocation
			// 
			this.pnlNoLocation.BackColor = System.Drawing.Color.PowderBlue;
			this.pnlNoLocation.BorderColor = System.Drawing.Color.RoyalBlue;
			this.pnlNoLocation.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlNoLocation.BorderWidth = 1.8F;
			this.pnlNoLocation.Controls.Add(this.lblMessageNotListed);
			this.pnlNoLocation.Controls.Add(this.label3);
			this.pnlNoLocation.Curvature = 10;
			this.pnlNoLocation.HeaderBorderColor = System.Drawing.SystemColors.HotTrack;
			this.pnlNoLocation.HeaderCaptionImage = null;
			this.pnlNoLocation.HeaderCaptionText = null;
			this.pnlNoLocation.Location = new System.Drawing.Point(24, 184);
			this.pnlNoLocation.Name = "pnlNoLocation";
			this.pnlNoLocation.ShowHeader = false;
			this.pnlNoLocation.Size = new System.Drawing.Size(536, 80);
			this.pnlNoLocation.TabIndex = 2;
			// 
			// lblMessageNotListed
			// 
			this.lblMessageNotListed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessageNotListed.Location = new System.Drawing.Point(16, 32);
			this.lblMessageNotListed.Name = "lblMessageNotListed";
			this.lblMessageNotListed.Size = new System.Drawing.Size(432, 32);
			this.lblMessageNotListed.TabIndex = 40;
			this.lblMessageNotListed.Text = GUIFuncLib.ActiveLang.getString( Common.Label_IfYourLocationNotListed );
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.ForeColor = System.Drawing.Color.Red;
			this.label3.Location = new System.Drawing.Point(8, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 16);
			this.label3.TabIndex = 39;
			this.label3.Text = GUIFuncLib.ActiveLang.getString( Common.Label_LocationNotListed );
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.label4.BackColor = System.Drawing.Color.White;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(8, 8);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(232, 16);
			this.label4.TabIndex = 1;
			this.label4.Text = GUIFuncLib.ActiveLang.getString( Common.SelectLocation );
			// 
			// pnl1
			// 
			this.pnl1.Controls.Add(this.lblHeader2);
			this.pnl1.Controls.Add(this.lblOr);
			this.pnl1.Controls.Add(this.lblHeader1);
			this.pnl1.Controls.Add(this.dgDetails);
			this.pnl1.Controls.Add(this.pnlSearch);
			this.pnl1.Controls.Add(this.lblCaption);
			this.pnl1.Location = new System.Drawing.Point(0, 0);
			this.pnl1.Name = "pnl1";
			this.pnl1.Size = new System.Drawing.Size(584, 288);
			this.pnl1.TabIndex = 47;
			// 
			// lblHeader2
			// 
			this.lblHeader2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblHeader2.BackColor = System.Drawing.Color.White;
			this.lblHeader2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHeader2.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.lblHeader2.Location = new System.Drawing.Point(328, 40);
			this.lblHeader2.Name = "lblHeader2";
			this.lblHeader2.Size = new System.Drawing.Size(224, 32);
			this.lblHeader2.TabIndex = 37;
			this.lblHeader2.Text = GUIFuncLib.ActiveLang.getString( Common.Label_EnterYourLocationToIdentifyDialup );
			this.lblHeader2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblOr
			// 
			this.lblOr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblOr.BackColor = System.Drawing.Color.White;
			this.lblOr.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblOr.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.lblOr.Location = new System.Drawing.Point(288, 40);
			this.lblOr.Name = "lblOr";
			this.lblOr.Size = new System.Drawing.Size(40, 16);
			this.lblOr.TabIndex = 36;
			this.lblOr.Text = "OR";
			this.lblOr.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblHeader1
			// 
			this.lblHeader1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblHeader1.BackColor = System.Drawing.Color.White;
			this.lblHeader1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHeader1.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.lblHeader1.Location = new System.Drawing.Point(16, 40);
			this.lblHeader1.Name = "lblHeader1";
			this.lblHeader1.Size = new System.Drawing.Size(264, 16);
			this.lblHeader1.TabIndex = 35;
			this.lblHeader1.Text = GUIFuncLib.ActiveLang.getString( Common.Label_ChooseFromYourDialBookmarks );
			this.lblHeader1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// dgDetails
			// 
			this.dgDetails.BackColor = System.Drawing.Color.LightGray;
			this.dgDetails.BackgroundColor = System.Drawing.Color.White;
			this.dgDetails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.dgDetails.CaptionBackColor = System.Drawing.Color.LightSteelBlue;
			this.dgDetails.CaptionFont = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.dgDetails.CaptionVisible = false;
			this.dgDetails.DataMember = "";
			this.dgDetails.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgDetails.Location = new System.Drawing.Point(8, 72);
			this.dgDetails.Name = "dgDetails";
			this.dgDetails.RowHeadersVisible = false;
			this.dgDetails.Size = new System.Drawing.Size(272, 208);
			this.dgDetails.TabIndex = 34;
			this.dgDetails.Click += new System.EventHandler(this.dgDetails_Click);
			// 
			// pnlSearch
			// 
			this.pnlSearch.BackColor = System.Drawing.Color.PowderBlue;
			this.pnlSearch.BorderColor = System.Drawing.Color.RoyalBlue;
			this.pnlSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlSearch.BorderWidth = 1.8F;
			this.pnlSearch.Controls.Add(this.lblExample);
			this.pnlSearch.Controls.Add(this.lblSearch);
			this.pnlSearch.Controls.Add(this.txtFullSearch);
			this.pnlSearch.Controls.Add(this.flexComboBoxCity);
			this.pnlSearch.Controls.Add(this.flexComboBoxState);
			this.pnlSearch.Controls.Add(this.flexComboBoxCountry);
			this.pnlSearch.Controls.Add(this.lblCity);
			this.pnlSearch.Controls.Add(this.lblState);
			this.pnlSearch.Controls.Add(this.lblCountry);
			this.pnlSearch.Curvature = 10;
			this.pnlSearch.Enabled = false;
			this.pnlSearch.HeaderBorderColor = System.Drawing.SystemColors.HotTrack;
			this.pnlSearch.HeaderCaptionImage = null;
			this.pnlSearch.HeaderCaptionText = null;
			this.pnlSearch.Location = new System.Drawing.Point(328, 72);
			this.pnlSearch.Name = "pnlSearch";
			this.pnlSearch.ShowHeader = false;
			this.pnlSearch.Size = new System.Drawing.Size(232, 208);
			this.pnlSearch.TabIndex = 2;
			// 
			// lblExample
			// 
			this.lblExample.AutoSize = true;
			this.lblExample.BackColor = System.Drawing.Color.Transparent;
			this.lblExample.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblExample.Location = new System.Drawing.Point(160, 178);
			this.lblExample.Name = "lblExample";
			this.lblExample.Size = new System.Drawing.Size(63, 17);
			this.lblExample.TabIndex = 47;
			this.lblExample.Text = GUIFuncLib.ActiveLang.getString( Common.Label_ExampleHilton );
			this.lblExample.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblSearch
			// 
			this.lblSearch.AutoSize = true;
			this.lblSearch.BackColor = System.Drawing.Color.Transparent;
			this.lblSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)));
			this.lblSearch.Location = new System.Drawing.Point(16, 152);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new System.Drawing.Size(48, 16);
			this.lblSearch.TabIndex = 46;
			this.lblSearch.Text = GUIFuncLib.ActiveLang.getString( Common.Search );
			this.lblSearch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtFullSearch
			// 
			this.txtFullSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtFullSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtFullSearch.Location = new System.Drawing.Point(32, 176);
			this.txtFullSearch.MaxLength = 50;
			this.txtFullSearch.Name = "txtFullSearch";
			this.txtFullSearch.Size = new System.Drawing.Size(120, 22);
			this.txtFullSearch.TabIndex = 45;
			this.txtFullSearch.Text = "";
			this.txtFullSearch.TextChanged += new System.EventHandler(this.txtFullSearch_TextChanged);
			// 
			// flexComboBoxCity
			// 
			this.flexComboBoxCity.BackGroundColorDropDown = System.Drawing.SystemColors.Control;
			this.flexComboBoxCity.BackGroundColorDropDownTwo = System.Drawing.Color.Empty;
			this.flexComboBoxCity.BorderColor = System.Drawing.Color.Black;
			this.flexComboBoxCity.CaptionImage = null;
			this.flexComboBoxCity.DefaultBGColor = System.Drawing.Color.White;
			this.flexComboBoxCity.DefaultSelColor = System.Drawing.Color.Cyan;
			this.flexComboBoxCity.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxCity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxCity.ForeSelColor = System.Drawing.Color.Black;
			this.flexComboBoxCity.HorizontalItemMargin = 0;
			this.flexComboBoxCity.ImageWidth = 0;
			this.flexComboBoxCity.IndicatorColor = System.Drawing.Color.Black;
			this.flexComboBoxCity.ItemSelectionMode = FlexListBoxSelMode.SELECT_SAME_COLOR;
			this.flexComboBoxCity.Location = new System.Drawing.Point(32, 122);
			this.flexComboBoxCity.Name = "flexComboBoxCity";
			this.flexComboBoxCity.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxCity.TabIndex = 44;
			this.flexComboBoxCity.VerticalItemMargin = 0;
			// 
			// flexComboBoxState
			// 
			this.flexComboBoxState.BackGroundColorDropDown = System.Drawing.SystemColors.Control;
			this.flexComboBoxState.BackGroundColorDropDownTwo = System.Drawing.Color.Empty;
			this.flexComboBoxState.BorderColor = System.Drawing.Color.Black;
			this.flexComboBoxState.CaptionImage = null;
			this.flexComboBoxState.DefaultBGColor = System.Drawing.Color.White;
			this.flexComboBoxState.DefaultSelColor = System.Drawing.Color.Cyan;
			this.flexComboBoxState.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxState.ForeSelColor = System.Drawing.Color.Black;
			this.flexComboBoxState.HorizontalItemMargin = 0;
			this.flexComboBoxState.ImageWidth = 0;
			this.flexComboBoxState.IndicatorColor = System.Drawing.Color.Black;
			this.flexComboBoxState.ItemSelectionMode = FlexListBoxSelMode.SELECT_SAME_COLOR;
			this.flexComboBoxState.Location = new System.Drawing.Point(32, 77);
			this.flexComboBoxState.Name = "flexComboBoxState";
			this.flexComboBoxState.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxState.TabIndex = 43;
			this.flexComboBoxState.VerticalItemMargin = 0;
			this.flexComboBoxState.SelectedIndexChanged += new System.EventHandler(this.flexComboBoxState_SelectedIndexChanged);
			// 
			// flexComboBoxCountry
			// 
			this.flexComboBoxCountry.BackGroundColorDropDown = System.Drawing.SystemColors.Control;
			this.flexComboBoxCountry.BackGroundColorDropDownTwo = System.Drawing.Color.Empty;
			this.flexComboBoxCountry.BorderColor = System.Drawing.Color.Black;
			this.flexComboBoxCountry.CaptionImage = null;
			this.flexComboBoxCountry.DefaultBGColor = System.Drawing.Color.White;
			this.flexComboBoxCountry.DefaultSelColor = System.Drawing.Color.Cyan;
			this.flexComboBoxCountry.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxCountry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxCountry.ForeSelColor = System.Drawing.Color.Black;
			this.flexComboBoxCountry.HorizontalItemMargin = 0;
			this.flexComboBoxCountry.ImageWidth = 0;
			this.flexComboBoxCountry.IndicatorColor = System.Drawing.Color.Black;
			this.flexComboBoxCountry.ItemSelectionMode = FlexListBoxSelMode.SELECT_SAME_COLOR;
			this.flexComboBoxCountry.Location = new System.Drawing.Point(32, 32);
			this.flexComboBoxCountry.Name = "flexComboBoxCountry";
			this.flexComboBoxCountry.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxCountry.TabIndex = 42;
			this.flexComboBoxCountry.VerticalItemMargin = 0;
			this.flexComboBoxCountry.SelectedIndexChanged += new System.EventHandler(this.flexComboBoxCountry_SelectedIndexChanged);
			// 
			// lblCity
			// 
			this.lblCity.AutoSize = true;
			this.lblCity.BackColor = System.Drawing.Color.Transparent;
			this.lblCity.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCity.Location = new System.Drawing.Point(8, 104);
			this.lblCity.Name = "lblCity";
			this.lblCity.Size = new System.Drawing.Size(67, 16);
			this.lblCity.TabIndex = 41;
			this.lblCity.Text = GUIFuncLib.ActiveLang.getString( Common.SelectCity );
			this.lblCity.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblState
			// 
			this.lblState.AutoSize = true;
			this.lblState.BackColor = System.Drawing.Color.Transparent;
			this.lblState.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblState.Location = new System.Drawing.Point(8, 56);
			this.lblState.Name = "lblState";
			this.lblState.Size = new System.Drawing.Size(74, 16);
			this.lblState.TabIndex = 40;
			this.lblState.Text = GUIFuncLib.ActiveLang.getString( Common.SelectState );
			this.lblState.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblCountry
			// 
			this.lblCountry.AutoSize = true;
			this.lblCountry.BackColor = System.Drawing.Color.Transparent;
			this.lblCountry.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCountry.Location = new System.Drawing.Point(8, 8);
			this.lblCountry.Name = "lblCountry";
			this.lblCountry.Size = new System.Drawing.Size(88, 16);
			this.lblCountry.TabIndex = 39;
			this.lblCountry.Text = GUIFuncLib.ActiveLang.getString( Common.SelectCountry );
			this.lblCountry.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblCaption
			// 
			this.lblCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblCaption.BackColor = System.Drawing.Color.White;
			this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCaption.Location = new System.Drawing.Point(8, 8);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(600, 24);
			this.lblCaption.TabIndex = 1;
			this.lblCaption.Text = GUIFuncLib.ActiveLang.getString( Common.Label_InOrderToCompleteLANConnection );
			// 
			// FrmConnectionWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(586, 344);
			this.Controls.Add(this.pnl1);
			this.Controls.Add(this.pnl2);
			this.Controls.Add(this.imgButtonMove);
			this.Controls.Add(this.imgButtonCancel);
			this.Controls.Add(this.imgButtonFinish);
			this.MinimizeBox = false;
			this.Name = "FrmConnectionWizard";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = GUIFuncLib.ActiveLang.getString( Common.FormTitle_LANConnectionWizard );
			this.pnl2.ResumeLayout(false);
			this.pnlNoLocation.ResumeLayout(false);
			this.pnl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgDetails)).EndInit();
			this.pnlSearch.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Switches between the two pages and sets the buttons to match. Any value other than 1 or
		/// 2 changes nothing.
		/// </summary>
		private void showPanel( int panel )
		{
			try
			{
				switch( panel )
				{
					case 1 :
					{							 
						m_currentPanel = 1;
						pnl2.Visible = false;
						pnl1.Visible = true;
						pnl1.BringToFront();
						imgButtonMove.Caption = GUIFuncLib.ActiveLang.getString( Common.Next );
						// Both stay disabled until a combo choice, typed text or a grid click
						// enables them.
						imgButtonMove.Enabled = false;
						imgButtonFinish.Enabled = false;
						imgButtonCancel.Enabled = true;
						break;
					}
					case 2 :
					{
						m_currentPanel = 2;
						pnl1.Visible = false;
						pnl2.Visible = true;
						pnl2.BringToFront();
						// On the results page the same button steps back, and Finish is enabled so
						// the highlighted result can be taken.
						imgButtonMove.Caption = GUIFuncLib.ActiveLang.getString( Common.Back );
						imgButtonMove.Enabled = true;
						imgButtonFinish.Enabled = true;
						imgButtonCancel.Enabled = true;
						break;
					}
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Creates the grid's backing table and binds it. The table name must equal the MappingName
		/// used by both style methods; otherwise the grid falls back to a default style that also
		/// shows the ObjProfile column.
		/// </summary>
		private void setBookmarkTable()
		{
			// -1 means no bookmark row is chosen; Finish and the combo handlers test for it.
			m_intNetRowIndex = -1;
			m_dtBindedTable = new System.Data.DataTable("BookmarkProfileDetails");

			m_dtBindedTable.Columns.Add( new DataColumn( "Location" , typeof( string )));
			m_dtBindedTable.Columns.Add( new DataColumn( "Establishment" , typeof( string )));
			// Typed as Profile so getSelectedNetwork and Finish can cast the stored object back.
			m_dtBindedTable.Columns.Add( new DataColumn( "ObjProfile" , typeof( Profile )));
			
			// Stops the grid from showing an empty row for new entries.
			m_dtBindedTable.DefaultView.AllowNew =false;
			
			dgDetails.DataSource = m_dtBindedTable;
			m_currencyManager = (CurrencyManager)this.BindingContext[dgDetails.DataSource, dgDetails.DataMember];
		}

		/// <summary>
		/// Grid style for dial-up bookmarks. The Location column holds the profile's phone number
		/// under a "Dial-up #" header, and Establishment holds the profile name under "Location".
		/// </summary>
		private void setBookmrkDialUpTableStyle()
		{
			try
			{
				// The collection holds one style per mapping name, so the old style is removed
				// before a new one for the same table is added.
				if ( dgDetails.TableStyles.Count > 0 )
					dgDetails.TableStyles.Clear();
				
				DataGridLabelColumn dgTextStyle;
				DataGridTableStyle dgStyle = new DataGridTableStyle();
			
				dgStyle.MappingName = "BookmarkProfileDetails";
			
				dgStyle.GridLineStyle = System.Windows.Forms.DataGridLineStyle.Solid;
				dgStyle.ColumnHeadersVisible = true;
				dgStyle.RowHeadersVisible = false;
				dgStyle.BackColor = Color.White;
				dgStyle.AlternatingBackColor = Color.White;
				dgStyle.AllowSorting = false;
				dgStyle.HeaderBackColor = Color.FromArgb( 225, 235, 246 ) ;
				dgStyle.HeaderFont = GUIFuncLib.ActiveSkin.FONTS_HEADER_BOLD;
				dgStyle.SelectionBackColor = Color.Blue;
				dgDetails.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
			
				dgTextStyle = new DataGridLabelColumn();
				dgTextStyle.MappingName = "Location";
				dgTextStyle.HeaderText="Dial-up #";
				dgTextStyle.TextBox.Enabled = false;
				dgTextStyle.Width = 100;
				dgStyle.GridColumnStyles.Add(dgTextStyle);
			
				dgTextStyle = new DataGridLabelColumn();
				dgTextStyle.MappingName = "Establishment";
				dgTextStyle.HeaderText="Location";
				dgTextStyle.TextBox.Enabled = false;
				// Fills the rest of the grid width after the 100-pixel first column; with the
				// designer width of 272 this gives 272 - 123 = 149 pixels.
				dgTextStyle.Width = dgDetails.Width - (100 + 23);
				dgStyle.GridColumnStyles.Add(dgTextStyle);
			
				dgDetails.TableStyles.Add(dgStyle);

			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Grid style for LAN bookmarks: no grid lines, read-only columns, and headers that use the
		/// column names themselves.
		/// </summary>
		private void setBookmrkBroadBandTableStyle()
		{
			try
			{
				if ( dgDetails.TableStyles.Count > 0 )
					dgDetails.TableStyles.Clear();

				DataGridLabelColumn dgTextStyle;
				DataGridTableStyle dgStyle = new DataGridTableStyle();
			
				dgStyle.MappingName = "BookmarkProfileDetails";

				dgStyle.GridLineStyle = DataGridLineStyle.None;
				dgStyle.ColumnHeadersVisible = true;
				dgStyle.RowHeadersVisible = false;
				dgStyle.BackColor = Color.White;
				dgStyle.AlternatingBackColor = Color.White;
				dgStyle.AllowSorting = false;
				dgStyle.HeaderBackColor = Color.FromArgb( 225, 235, 246 ) ;
				dgStyle.HeaderFont = GUIFuncLib.ActiveSkin.FONTS_HEADER_BOLD;
				dgDetails.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
			
				dgTextStyle = new DataGridLabelColumn();
				dgTextStyle.MappingName = "Location";
				dgTextStyle.HeaderText="Location";
				dgTextStyle.ReadOnly = true;			
				dgTextStyle.TextBox.Enabled = false;
				dgTextStyle.Width = 100;
				dgStyle.GridColumnStyles.Add(dgTextStyle);
			
				dgTextStyle = new DataGridLabelColumn();
				dgTextStyle.MappingName = "Establishment";
				dgTextStyle.HeaderText="Establishment";
				dgTextStyle.ReadOnly = true;
				dgTextStyle.TextBox.Enabled = false;
				// With the designer width of 272 the second column gets 272 - 105 = 167 pixels.
				dgTextStyle.Width = dgDetails.Width - 105 ;
				dgStyle.GridColumnStyles.Add(dgTextStyle);
			
				dgDetails.TableStyles.Add(dgStyle);
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Chooses the database file and starts the asynchronous country load.
		/// </summary>
		private void openIpassDatabase()
		{
			try
			{
				// The file name is kept in a static field that every later query reads, including
				// the ones in runSearchProcesses and fillCities.
				DatabaseHelper.MdbFileName = DatabaseHelper.Instance.GetFirstDatabaseInFolder();

				// The country query runs through delegate BeginInvoke. The delegate object is
				// passed as the async state so the callback can call EndInvoke on it. The pool
				// thread hands the fill to the UI thread, which needs the window handle for that.
				if( !this.IsHandleCreated )
					this.CreateHandle();
				// The constructor does not wait for this work; until the callback runs, the combos
				// stay cleared and pnlSearch stays disabled.
				FillWaitAsyncProcDelegate fillWaitAsyncProcDelegate = new FillWaitAsyncProcDelegate( AsyncProcFillComboCountries );
				fillWaitAsyncProcDelegate.BeginInvoke( new AsyncCallback( this.AsyncCallbackFillComboCountries ), fillWaitAsyncProcDelegate );
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		#region Comboboxes methods
		/// <summary>
		/// Started on a pool thread by BeginInvoke. It immediately re-runs itself on the UI thread
		/// with a blocking Invoke, so the query and the combo fill actually run on the UI thread
		/// while the pool thread waits.
		/// </summary>
		private void AsyncProcFillComboCountries()
		{
			try
			{
				// The combos belong to the UI thread, so a pool thread hands the fill to it.
				if( this.InvokeRequired )
				{
					this.Invoke( new FillWaitAsyncProcDelegate( AsyncProcFillComboCountries ) );
					return;
				}
				// Empties and disables all three combos before the countries are read, so stale
				// states or cities from an earlier load do not stay visible.
				clearCombos();
				this.Cursor = Cursors.WaitCursor;
				// Lets the wait cursor paint before the database query blocks the UI thread.
				Application.DoEvents();
				fillCountries();
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Completion callback for the country load: it finishes the delegate call, restores a
		/// cached country, enables any filled combos, and always resets the cursor.
		/// </summary>
		private void AsyncCallbackFillComboCountries( IAsyncResult objResult )
		{
			// Handed to the UI thread before the try, so that its finally runs there too.
			if( this.InvokeRequired )
			{
				try
				{
					this.Invoke( new AsyncCallback( AsyncCallbackFillComboCountries ), new object[] { objResult } );
				}
				catch ( Exception Ex )
				{
					GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
				}
				return;
			}
			try
			{
				((FillWaitAsyncProcDelegate)objResult.AsyncState).EndInvoke( objResult );
				// Restores the country from an earlier search, but only if the list is non-empty,
				// caching is on and a name was cached.
				if ( flexComboBoxCountry.Items.Count > 0 && GUILocationDBPlugin.isCachedEnabled && GUILocationDBPlugin.cacheCountry.Length > 0 )
					GUIFuncLib.FindByTextInFlexCombo( flexComboBoxCountry , GUILocationDBPlugin.cacheCountry , true );
				// Enables only the combos that now have items.
				enableCombos();
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
			finally
			{
				// Runs even when EndInvoke or the lookup throws, so an empty combo is reset to its
				// initial look and the wait cursor always clears.
				reinitCombos();
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Started when a country is chosen. Like the country load, it hands itself to the UI
		/// thread with Invoke, then clears state and city and loads the states for the selected
		/// country.
		/// </summary>
		private void AsyncProcFillComboState()
		{
			try
			{
				// The combos belong to the UI thread, so a pool thread hands the fill to it.
				if( this.InvokeRequired )
				{
					this.Invoke( new FillWaitAsyncProcDelegate( AsyncProcFillComboState ) );
					return;
				}
				flexComboBoxState.Enabled = false;
				flexComboBoxState.Items.Clear();
				flexComboBoxCity.Enabled = false;
				flexComboBoxCity.Items.Clear();
				this.Cursor = Cursors.WaitCursor;
				Application.DoEvents();
				// The country handler starts this only when SelectedItem is non-null, so the cast
				// has an item; ItemValue is the country id string.
				fillState( ((FlexListItem)flexComboBoxCountry.SelectedItem).ItemValue );
				
				// A country without states gets its cities loaded straight away, with an empty
				// state id.
				if( flexComboBoxState.Items.Count < 1 )
					fillCities( "" , ((FlexListItem)flexComboBoxCountry.SelectedItem).ItemValue );
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Completion callback for the state load. Unlike the country callback, the UI-thread
		/// handoff sits inside the try, and the cursor is reset only on the normal path.
		/// </summary>
		private void AsyncCallbackFillComboState( IAsyncResult objResult )
		{
			try
			{
				if( this.InvokeRequired )
				{
					this.Invoke( new AsyncCallback( AsyncCallbackFillComboState ), new object[] { objResult } );
					return;
				}
				((FillWaitAsyncProcDelegate)objResult.AsyncState).EndInvoke( objResult );

				if ( flexComboBoxState.Items.Count > 0 )
				{
					// The cached state is reselected only if the current country's text equals the
					// cached country, so a state cached for another country is never applied.
					if ( flexComboBoxCountry.SelectedItem != null && GUILocationDBPlugin.cacheCountry == ((FlexListItem)flexComboBoxCountry.SelectedItem).ItemText && GUILocationDBPlugin.isCachedEnabled && GUILocationDBPlugin.cacheState.Length > 0 )
						GUIFuncLib.FindByTextInFlexCombo( flexComboBoxState , GUILocationDBPlugin.cacheState , true );
					flexComboBoxState.Enabled = true;
				}
					
				// Cities exist here only on the no-state path of AsyncProcFillComboState.
				if( flexComboBoxCity.Items.Count > 0 )
					flexComboBoxCity.Enabled = true;
					
				this.Cursor = Cursors.Default;
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Started when a state is chosen, or when the country selection becomes null. It clears
		/// the city list on the UI thread and reloads it for the chosen state, or for the country
		/// alone when there are no states.
		/// </summary>
		private void AsyncProcFillComboCity()
		{
			try
			{
				// The combos belong to the UI thread, so a pool thread hands the fill to it.
				if( this.InvokeRequired )
				{
					this.Invoke( new FillWaitAsyncProcDelegate( AsyncProcFillComboCity ) );
					return;
				}
				flexComboBoxCity.Enabled = false;
				flexComboBoxCity.Items.Clear();
				this.Cursor = Cursors.WaitCursor;
				Application.DoEvents();
				// With states present, a state must be selected before cities load. Without
				// states, the country id alone is used, with an empty state id.
				if( flexComboBoxState.Items.Count > 0 )
				{
					if ( flexComboBoxState.SelectedItem != null )
					{
						try
						{
							fillCities( ((FlexListItem)flexComboBoxState.SelectedItem).ItemValue , ((FlexListItem)flexComboBoxCountry.SelectedItem).ItemValue );
						}
						catch ( Exception Ex )
						{
							GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
						}
					}
				}
				else
				{					
					try
					{
						if ( flexComboBoxCountry.SelectedItem != null )
							fillCities( "" , ((FlexListItem)flexComboBoxCountry.SelectedItem).ItemValue );
					}
					catch ( Exception Ex )
					{
						GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
					}
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}
		
		/// <summary>
		/// Completion callback for the city load: it restores the cached city and enables the city
		/// combo if any cities came back.
		/// </summary>
		private void AsyncCallbackFillComboCity( IAsyncResult objResult )
		{
			try
			{
				if( this.InvokeRequired )
				{
					this.Invoke( new AsyncCallback( AsyncCallbackFillComboCity ), new object[] { objResult } );
					return;
				}
				((FillWaitAsyncProcDelegate)objResult.AsyncState).EndInvoke( objResult );
				
				if( flexComboBoxCity.Items.Count > 0 )
				{
					// Unlike the state callback, this does not compare against the selected
					// country or state before restoring the cached city name.
					if ( GUILocationDBPlugin.isCachedEnabled && GUILocationDBPlugin.cacheCity.Length > 0 )
						GUIFuncLib.FindByTextInFlexCombo( flexComboBoxCity , GUILocationDBPlugin.cacheCity , true );
					
					flexComboBoxCity.Enabled = true;
				}

				this.Cursor = Cursors.Default;
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Reads the distinct countries into the country combo, with the country name as item text
		/// and its id string as item value.
		/// </summary>
		private void fillCountries()
		{
			try
			{
				DataTable dtListCategory;

				// Passes an empty second argument to the lookup.
				DataSet dsDataSet = DatabaseHelper.Instance.GetUniqueCountries( DatabaseHelper.MdbFileName , "" );
				
				if( dsDataSet != null )
				{
					if( dsDataSet.Tables.Count > 0 )
					{
						flexComboBoxCountry.Items.Clear();
						try
						{
							dtListCategory = dsDataSet.Tables[0];
							flexComboBoxCountry.BeginUpdate();
							
							// One item per row, in the order the dataset returns them; unlike
							// states and cities, blank names are not filtered out.
							for( int count = 0 ; count < dtListCategory.Rows.Count ; count++ )
								flexComboBoxCountry.Items.Add( new FlexListItem( dtListCategory.Rows[count]["strCountryName"].ToString(), dtListCategory.Rows[count]["intCountryId"].ToString() , null , null ) );
						}
						catch( Exception Ex )
						{
							BugsHandler.Instance.Log( LogInfoLevel.LogHigh , Ex.Message , "CyreZo" );
							// Rethrown so the outer handler logs it again after the finally block
							// has ended the update.
							throw;
						}
						finally
						{
							flexComboBoxCountry.EndUpdate();
							// The search panel is enabled even if the loop failed partway, as long
							// as the dataset held at least one table.
							pnlSearch.Enabled = true;
						}
					}
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Loads the cities for a state and country id into the city combo. An empty strState is
		/// used for countries that have no states.
		/// </summary>
		private void fillCities( string strState , string strCountry )
		{		
			try
			{
				try
				{
					DataTable dtListCategory;

					DataSet dsDataSet = DatabaseHelper.Instance.GetUniqueCities( DatabaseHelper.MdbFileName , strState , strCountry );

					if( dsDataSet != null )
					{
						if( dsDataSet.Tables.Count > 0 )
						{
							flexComboBoxCity.Items.Clear();
							try
							{
								dtListCategory = dsDataSet.Tables[0];

								flexComboBoxCity.BeginUpdate();
								
								for( int count = 0 ; count < dtListCategory.Rows.Count ; count++ )
								{
									// Rows whose city name is blank or only spaces are skipped.
									if( dtListCategory.Rows[count]["strCityName"].ToString().Trim() != "" )
									{
										flexComboBoxCity.Items.Add( new FlexListItem( dtListCategory.Rows[count]["strCityName"].ToString() , dtListCategory.Rows[count]["intCityId"].ToString() , null , null ) );
									}
								}
							}
							catch( Exception Ex )
							{
								BugsHandler.Instance.Log( LogInfoLevel.LogHigh , Ex.Message , "CyreZo" );
								// Caught and logged again by the enclosing handler, so fillCities
								// itself never throws.
								throw;
							}
							finally
							{
								flexComboBoxCity.EndUpdate();
							}
						}
					}

				}
				catch ( Exception Ex )
				{
					GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}
		
		/// <summary>
		/// Loads the states of one country into the state combo; rows with blank names are skipped,
		/// as for cities.
		/// </summary>
		private void fillState( string strCountry )
		{
			try
			{
				try
				{
					DataTable dtListCategory;

					DataSet dsDataSet = DatabaseHelper.Instance.GetUniqueStates( DatabaseHelper.MdbFileName , strCountry );

					if( dsDataSet != null )
					{
						if( dsDataSet.Tables.Count > 0 )
						{
							// The list is cleared only when a table came back; a null dataset
							// leaves whatever the caller already cleared.
							flexComboBoxState.Items.Clear();
							try
							{
								dtListCategory = dsDataSet.Tables[0];
								flexComboBoxState.BeginUpdate();
								for( int count = 0 ; count < dtListCategory.Rows.Count ; count++ )
								{
									if( dtListCategory.Rows[count]["strStateName"].ToString().Trim() != "" )
									{
										flexComboBoxState.Items.Add( new FlexListItem( dtListCategory.Rows[count]["strStateName"].ToString() , dtListCategory.Rows[count]["intStateId"].ToString() , null , null ) );
									}
								}
							}
							catch( Exception Ex )
							{
								BugsHandler.Instance.Log( LogInfoLevel.LogHigh , Ex.Message , "CyreZo" );
								throw;
							}
							finally
							{
								flexComboBoxState.EndUpdate();
							}
						}
					}
				}
				catch ( Exception Ex )
				{
					GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Disables and empties all three combos; the countries load calls it before refilling.
		/// </summary>
		private void clearCombos()
		{
			flexComboBoxCountry.Enabled = false;
			flexComboBoxCity.Enabled = false;
			flexComboBoxState.Enabled = false;
			flexComboBoxCountry.Items.Clear();
			flexComboBoxCity.Items.Clear();
			flexComboBoxState.Items.Clear();
		}

		/// <summary>
		/// A combo is enabled only when it has items, so an empty state list stays disabled for
		/// countries without states.
		/// </summary>
		private void enableCombos()
		{
			if( flexComboBoxCountry.Items.Count > 0 )
				flexComboBoxCountry.Enabled = true;

			if( flexComboBoxCity.Items.Count > 0 )
				flexComboBoxCity.Enabled = true;

			if( flexComboBoxState.Items.Count > 0 )
				flexComboBoxState.Enabled = true;
		}

		/// <summary>
		/// Called after the country load to reset the look of any combo still empty.
		/// </summary>
		private void reinitCombos()
		{
			if( flexComboBoxCountry.Items.Count == 0 )
				GUIFuncLib.initCombo( flexComboBoxCountry);

			if( flexComboBoxState.Items.Count == 0 )
				GUIFuncLib.initCombo( flexComboBoxState);

			if( flexComboBoxCity.Items.Count == 0 )
				GUIFuncLib.initCombo( flexComboBoxCity);
		}

		/// <summary>
		/// A new country choice switches the form from bookmark mode to search mode and starts
		/// reloading the states and cities.
		/// </summary>
		private void flexComboBoxCountry_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			try
			{
				if( flexComboBoxCountry.SelectedItem != null )
				{
					// The grid highlight is removed and the bookmark index reset, so Finish acts
					// on the search instead of a bookmark.
					if( dgDetails.CurrentRowIndex > -1 && m_dtBindedTable.Rows.Count > 0 )
					{
						dgDetails.UnSelect( dgDetails.CurrentRowIndex );
						m_intNetRowIndex = -1;
					}
					
					// In LAN mode a location choice enables Next to the search page; in dial-up
					// mode it enables Finish, which runs the search itself.
					if ( m_netType == NetworkType.LAN )
						imgButtonMove.Enabled = true;
					else if( m_netType == NetworkType.Dialup )
						imgButtonFinish.Enabled = true;
					
					FillWaitAsyncProcDelegate fillWaitAsyncProcDelegate = new FillWaitAsyncProcDelegate( AsyncProcFillComboState );
					fillWaitAsyncProcDelegate.BeginInvoke( new AsyncCallback( this.AsyncCallbackFillComboState ), fillWaitAsyncProcDelegate );
				}
				else
				{
					FillWaitAsyncProcDelegate fillWaitAsyncProcDelegate = new FillWaitAsyncProcDelegate( AsyncProcFillComboCity );
					fillWaitAsyncProcDelegate.BeginInvoke( new AsyncCallback( this.AsyncCallbackFillComboCity ), fillWaitAsyncProcDelegate );
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Same rules as the country handler: it clears the bookmark choice, enables the mode's
		/// action button and reloads cities for the chosen state.
		/// </summary>
		private void flexComboBoxState_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			try
			{
				if( flexComboBoxState.SelectedItem != null )
				{
					if( dgDetails.CurrentRowIndex > -1 && m_dtBindedTable.Rows.Count > 0 )
					{
						dgDetails.UnSelect( dgDetails.CurrentRowIndex );
						m_intNetRowIndex = -1;
					}

					if ( m_netType == NetworkType.LAN )
						imgButtonMove.Enabled = true;
					else if( m_netType == NetworkType.Dialup )
						imgButtonFinish.Enabled = true;

					FillWaitAsyncProcDelegate fillWaitAsyncProcDelegate = new FillWaitAsyncProcDelegate( AsyncProcFillComboCity );
					fillWaitAsyncProcDelegate.BeginInvoke( new AsyncCallback( this.AsyncCallbackFillComboCity ), fillWaitAsyncProcDelegate );
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}
		#endregion

		/// <summary>
		/// Runs a combo-only location search and stores the parsed networks in m_locaterNetwork. It
		/// also writes the selected names into the GUILocationDBPlugin cache, which the load
		/// callbacks read back the next time the combos fill.
		/// </summary>
		private void onSearch()
		{
			string strMDBFilePath = "";
			string strOptMedia = "";
			string strCountry = "";
			string strState = "";
			string strCity = "";

			// The media filter is a parenthesized list of network-type numbers: four dial-up-like
			// types for dial-up, a single fixed value otherwise.
			if ( m_netType == NetworkType.Dialup )
				strOptMedia = " ( " + (((int)m_netType).ToString()) + "," + ((int)(NetworkType.Terrestrial)).ToString() + "," + ((int)(NetworkType.Hotspot)).ToString() + "," + ((int)(NetworkType.Cellular)).ToString() + " )";
			else
				strOptMedia = " ( " + 1024.ToString() + " ) ";

			flexComboBoxCountry.Enabled = false;
			flexComboBoxState.Enabled = false;
			flexComboBoxCity.Enabled = false;
			imgButtonMove.Enabled = false;

			try
			{
				strMDBFilePath = DatabaseHelper.MdbFileName;

				// Each level is optional; an empty id is passed for any combo without a selection.
				if( flexComboBoxCountry.SelectedItem != null )
				{
					strCountry = ((FlexListItem)flexComboBoxCountry.SelectedItem).ItemValue;
					GUILocationDBPlugin.cacheCountry = ((FlexListItem)flexComboBoxCountry.SelectedItem).ItemText;
				}				
				if( flexComboBoxState.SelectedItem != null )
				{
					strState = ((FlexListItem)flexComboBoxState.SelectedItem).ItemValue;
					GUILocationDBPlugin.cacheState = ((FlexListItem)flexComboBoxState.SelectedItem).ItemText;
				}				
				if( flexComboBoxCity.SelectedItem != null )
				{
					strCity = ((FlexListItem)flexComboBoxCity.SelectedItem).ItemValue;
					GUILocationDBPlugin.cacheCity = ((FlexListItem)flexComboBoxCity.SelectedItem).ItemText;
				}

				//General location search 
				m_dvResults = m_dataHelper.GetLocDbSearchResult( strMDBFilePath , strOptMedia , strCountry , strState , strCity );
				m_locaterNetwork = parseLocaterNetwork( m_dvResults );
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
			finally
			{
				// Runs even if the search failed, re-enabling every combo whether or not it has
				// items.
				flexComboBoxCountry.Enabled = true;
				flexComboBoxState.Enabled = true;
				flexComboBoxCity.Enabled = true;
				imgButtonMove.Enabled = true;
			}
		}

		// Build array of Network from provided DataView
		private Network[] parseLocaterNetwork( System.Data.DataView dvData )
		{
			// A null view gives a null array. Otherwise the array has one entry per row of the
			// view's underlying table, taken in table order, so the view's filter and sort do not
			// apply.
			Network[] arrNetwork = null;

			try
			{
				if( dvData != null )
				{
					arrNetwork = new Network[ dvData.Table.Rows.Count ];

					for( int count = 0 ; count < dvData.Table.Rows.Count ; count++ )
					{
						DataRow drDetails = dvData.Table.Rows[count];
						arrNetwork[ count ] = fetchRow( drDetails );
					}
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}

			return arrNetwork;
		}

		// Build Network object for panel 2
		private Network fetchRow( DataRow drDetails )
		{
			// Builds one Network from a search row. Each column is read in its own try block, so a
			// missing or unreadable column leaves only that field unset. Any failure outside those
			// blocks yields a plain Network of type Unknown.
			Network networkRow;
			string strAddress = "";
			string strTemp = "";
			string strLocName = "";
			string strLocAdd = "";
			string strCity = "";
			string strAddInfo = "";
			string strState = "", strCountry = "", strZip = "";
			string strNetworkName = "";
			string strNetworkType = "";
			string strAreaCode = "";

			// If column doesn't exist or is NULL, it will throw an exception,
			// (But will take 0 value).
			// If that's the situation, break out of the try (continue with
			// the next column).
			try
			{
				
				// Dial-up-like wizard types produce a DialupNetwork; any other type produces a
				// base Network.
				if ( m_netType == NetworkType.Dialup || m_netType == NetworkType.Hotspot  || m_netType == NetworkType.Terrestrial  || m_netType == NetworkType.Cellular)
					networkRow = new DialupNetwork();
				else
					networkRow = new Network();

				// Always a NetworkExtension1, so the casts in the blocks below hold.
				networkRow.Extension = new NetworkExtension1();

				try
				{
					((NetworkExtension1)networkRow.Extension).Parm1  = drDetails["strLocationName"].ToString();
				}
				catch
				{
				}
				try
				{
					((NetworkExtension1)networkRow.Extension).Parm2  = drDetails["strlocationtype"].ToString();
				}
				catch
				{
				}
				try
				{
					((NetworkExtension1)networkRow.Extension).Parm3  = drDetails["strStreetName"].ToString();
				}
				catch
				{
				}
				try
				{
					strLocAdd = drDetails["strAddress"].ToString();
				}
				catch
				{
				}
				try
				{
					strAddInfo = drDetails["strAdditionalAddress"].ToString();
				}
				catch
				{
				}
				
				try
				{
					((NetworkExtension1)networkRow.Extension).ServiceProvider = drDetails["strProvider"].ToString();
				}
				catch
				{
				}
				
				try
				{
					((NetworkExtension1)networkRow.Extension).CountryCode = drDetails["strCountry"].ToString();
				}
				catch
				{
				}
				try
				{
					((NetworkExtension1)networkRow.Extension).AreaCode  = drDetails["strAreaCode"].ToString();
				}
				catch
				{
				}
				// Builds the number shown as the network name for rows that are neither LAN nor
				// wireless LAN. Those two types leave it empty.
				try
				{
					// This fixed name and the row's country and area code are passed to
					// ConvertOverRideDialingRule; a non-empty result replaces the row's own
					// dialing pattern.
					strLocName = "CTW Test DB";

					strNetworkName = "";
					if( drDetails["intNetworktype"].ToString() != ((int)NetworkType.WirelessLAN).ToString() &&
						drDetails["intNetworktype"].ToString() != ((int)NetworkType.LAN).ToString() )
					{
						strCountry = drDetails["strCountry"].ToString();
						strAreaCode = drDetails["strAreaCode"].ToString();
						strTemp = "";
						// Toll-free and all-cities rows with an area code are formatted through a
						// dialing pattern: the override rule for US rows if it returns one,
						// otherwise the row's SDR column. Without an area code the raw phone is
						// used.
						if( drDetails["media"].ToString() == "TOLLFREE" || drDetails["media"].ToString() == "ALL_CITIES" )
						{
							if( drDetails["strAreaCode"].ToString() != "" )
							{
								if( strCountry == "US" )
									strTemp = m_dataHelper.ConvertOverRideDialingRule( strLocName , strCountry , strAreaCode );
								if( strTemp != "" )
									strNetworkName = convertCodeToPhone( strTemp , drDetails["intTapiCode"].ToString() , drDetails["strAreaCode"].ToString() , drDetails["strPhone"].ToString() ).Trim();
								else
									strNetworkName = convertCodeToPhone( drDetails["SDR"].ToString() , drDetails["intTapiCode"].ToString() , drDetails["strAreaCode"].ToString() , drDetails["strPhone"].ToString() ).Trim();
							}
							else
							{
								strNetworkName = drDetails["strPhone"].ToString();
							}
						}
						else
						{
							// For other media only a US override rule triggers pattern formatting;
							// every other case uses the raw phone column.
							if( strCountry == "US" )
							{
								strTemp = m_dataHelper.ConvertOverRideDialingRule( strLocName , strCountry , strAreaCode );
								if( strTemp != "" )
									strNetworkName = convertCodeToPhone( strTemp , drDetails["intTapiCode"].ToString() , drDetails["strAreaCode"].ToString() , drDetails["strPhone"].ToString() ).Trim();
								else
									strNetworkName = drDetails["strPhone"].ToString();
							}
							else
							{
								strNetworkName = drDetails["strPhone"].ToString();
							}
						}
					}
				}
				catch
				{
				}
				
				try
				{  
					// In the dial-up wizard every row is typed as Dialup whatever its own column
					// says; otherwise the row's intNetworktype is used.
					if ( m_netType == NetworkType.Dialup || m_netType == NetworkType.Hotspot || m_netType == NetworkType.Terrestrial || m_netType == NetworkType.Cellular )
						strNetworkType = ((int)NetworkType.Dialup).ToString();
					else
						strNetworkType = drDetails["intNetworktype"].ToString();
				}
				catch
				{
					// A missing column falls back to "0", which the finally block converts to the
					// enum member with value 0.
					strNetworkType = "0";
				}
				finally
				{
					// int.Parse runs in the finally block, so a non-numeric type string throws to
					// the outer catch and the whole result becomes an Unknown network.
					networkRow.TypeOfNetwork = (NetworkType)( int.Parse( strNetworkType ) );
				}

				try
				{
					// Wireless LAN rows are named by their SSID column; all others by the phone
					// number built above.
					if( networkRow.TypeOfNetwork == NetworkType.WirelessLAN )
						((NetworkExtension1)networkRow.Extension).NetworkName = drDetails["strSsid"].ToString();
					else
						((NetworkExtension1)networkRow.Extension).NetworkName = strNetworkName;
				}
				catch
				{
				}
				try
				{
					strCity = drDetails["strCityName"].ToString();
				}
				catch
				{
				}
				// State names are read only when the helper reports a country-state table layout.
				if( m_dataHelper.TypeOfTable == TableType.CountryState )
				{
					try
					{
						strState = drDetails["strStateName"].ToString();
					}
					catch
					{
					}
				}
				try
				{
					strZip = drDetails["strZipCode"].ToString();
				}
				catch
				{
				}
				strAddress = strLocAdd + " " + strCity + " " + strAddInfo;
				strAddress = strAddress.Replace( "  " , " " );
	
				try
				{
					((NetworkExtension1)networkRow.Extension).Prefix = drDetails["strPrefix"].ToString();
				}
				catch
				{
				}
				try
				{
					((NetworkExtension1)networkRow.Extension).Suffix = drDetails["strSuffix"].ToString();
				}
				catch
				{
				}
				try
				{
					((NetworkExtension1)networkRow.Extension).UserName = drDetails["strUsername"].ToString();
				}
				catch
				{
				}
				try
				{
					((NetworkExtension1)networkRow.Extension).PassWord = drDetails["strPassword"].ToString();
				}
				catch
				{
				}
			}
		    catch
			{
				// Fallback when building the row fails outside the per-column blocks: an untyped
				// Network with no extension.
				networkRow = new Network();
				networkRow.TypeOfNetwork =  NetworkType.Unknown;
			}

			return networkRow;
		}

		/// <summary>
		/// Expands a dialing pattern character by character. E becomes the country code plus a
		/// space, F the area code plus a space, and G the phone; ? $ @ ! comma and space are copied
		/// as they are. Any other character is copied too, with a space after it when it is the
		/// first output. Example: pattern "9EFG" with country "1", area "20" and phone "123456"
		/// gives "9 1 20 123456".
		/// </summary>
		private string convertCodeToPhone( string code , string countryCode , string areaCode , string phone )
		{
			// Splitting on an empty pattern yields one string per character plus empty strings at
			// the ends, which the loop skips.
			string[] numbers = System.Text.RegularExpressions.Regex.Split(code , "");
		
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for(int i=0; i<numbers.Length; i++)
			{
				if( numbers[i].Equals("") ) continue;

				switch ( numbers[i] )
				{
					case "E":
						sb.Append(countryCode).Append(" ");
						break;
					case "F":
						sb.Append(areaCode).Append(" ");
						break;
					case "G":	
						sb.Append(phone);
						break;
					case "?":
					case "$":
					case "@":
					case "!":
					case ",":
					case " ":
						sb.Append(numbers[i]);
						break;
					default:
						// Only a plain character at the very start gets a separator space; E and F
						// add their own.
						if( sb.ToString().Length == 0 ) // the first char
							sb.Append(numbers[i]).Append(" ");
						else
							sb.Append(numbers[i]);
						break;
				}
			}

			return sb.ToString();
		}

		// Open the profiles and get the ones that are bookmarked
		// for the LAN network type
		private ArrayList getLANBookMarkProfile()
		{
			// Collects the bookmarked LAN profiles, reading the predefined folder before the
			// user-defined one, so the grid lists predefined bookmarks first.
			string[] arrFileEntries;
			string strProfilePath;
			Profile Prof = null;
			ArrayList arrProfiles = null;

			try
			{
				arrProfiles = new ArrayList();

				// Read predefined Profiles
				strProfilePath = System.IO.Path.Combine ( System.IO.Path.Combine(GUIFuncLib.DataHandler.ProfilesMgr.ProfilesRootPath, "PreDefined")  , "LAN" );

				// A folder is read only if it exists and is a directory; a missing folder just
				// contributes nothing.
				if ( ( System.IO.Directory.Exists ( strProfilePath ) ) && ( ( System.IO.File.GetAttributes( strProfilePath )  & System.IO.FileAttributes.Directory ) == System.IO.FileAttributes.Directory ))
				{
					arrFileEntries = System.IO.Directory.GetFiles( strProfilePath , "*.xml" );
					for( int intProfileCount = 0 ; intProfileCount < arrFileEntries.Length ; intProfileCount++ )
					{
						// Load Profile
						try
						{
							// Each XML file is loaded as a LANProfile; a file that fails to load
							// or cast is skipped without logging.
							Prof = (Profile)GUIFuncLib.DataHandler.ProfilesMgr.LoadProfile( arrFileEntries[intProfileCount] , typeof( LANProfile ) );
							
							// Add the profile to return if it's bookmarked
							if( ((ProfileExtension1)((LANProfile)Prof).Extension).IsBookmarkProfile )
								arrProfiles.Add( Prof );
						}
						catch
						{
							continue;
						}
					}
				}

				// read userdefined profiles
				strProfilePath = System.IO.Path.Combine( System.IO.Path.Combine(GUIFuncLib.DataHandler.ProfilesMgr.ProfilesRootPath, "UserDefined") , "LAN" );

				if ( ( System.IO.Directory.Exists ( strProfilePath ) ) && ( ( System.IO.File.GetAttributes( strProfilePath )  & System.IO.FileAttributes.Directory ) == System.IO.FileAttributes.Directory ))
				{
					arrFileEntries = System.IO.Directory.GetFiles( strProfilePath , "*.xml" );

					for( int intProfileCount = 0 ; intProfileCount < arrFileEntries.Length ; intProfileCount++ )
					{
						// Load Profile
						try
						{
							Prof = (Profile)GUIFuncLib.DataHandler.ProfilesMgr.LoadProfile( arrFileEntries[intProfileCount] , typeof( LANProfile ) );
							
							// Add the profile to return if it's bookmarked
							if( ((ProfileExtension1)((LANProfile)Prof).Extension).IsBookmarkProfile )
								arrProfiles.Add( Prof );
						}
						catch
						{
							continue;
						}
					}
				}
			}
			catch ( Exception Ex )
			{
				// Logged without rethrowing; the list gathered up to the failure is still
				// returned.
				GUIFuncLib.ActiveBugsHandler.Log( Ex , false );
			}

			return arrProfiles;
		}		

		// Create array of locator network objects from profiles 
		private void parseProfileInLANNetwork( ArrayList arrProfiles )
		{
			// Turns LAN profiles into LANNetwork entries in ACTIVATION state, measured in packets,
			// with the name and credentials copied from each profile. The array replaces
			// m_locaterNetwork.
			try
			{
				Network[] arrNetworks = new Network[ arrProfiles.Count ];
				for( int intCount = 0 ; intCount < arrProfiles.Count ; intCount++ )
				{
					try
					{
						//Build the network row
						arrNetworks[intCount] = new LANNetwork();

						//Set the row's properties as of the Profile Informations
						arrNetworks[intCount].TypeOfNetwork = NetworkType.LAN;
						arrNetworks[intCount].VolumeUnit = Common.Packets;
						arrNetworks[intCount].State = NetworkStateType.ACTIVATION;
						
						arrNetworks[intCount].Extension = new NetworkExtension1();
						((NetworkExtension1)arrNetworks[intCount].Extension).NetworkName = ((Profile)arrProfiles[intCount]).Name;
						((NetworkExtension1)arrNetworks[intCount].Extension).Domain = ((LANProfile)arrProfiles[intCount]).UserCredentials.Domain;
						((NetworkExtension1)arrNetworks[intCount].Extension).PassWord = ((LANProfile)arrProfiles[intCount]).UserCredentials.Password  ;
						((NetworkExtension1)arrNetworks[intCount].Extension).UserName = ((LANProfile)arrProfiles[intCount]).UserCredentials.UserName;
					}
					catch ( Exception Ex )
					{
						// A profile that fails to map is logged and its slot stays null, so the
						// array keeps one slot per profile.
						GUIFuncLib.ActiveBugsHandler.Log( Ex , false );
					}
				}//eof for
				m_locaterNetwork = arrNetworks;
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , false );
			}
		}

		// Open the profiles and get the ones that are bookmarked
		// for the Dialup network type
		private void getDialupBookMarkProfile()
		{
			// Adds one grid row per bookmarked dial-up profile: the phone number goes in Location
			// and the profile name in Establishment. User-defined profiles are read before
			// predefined ones, the reverse of the LAN order.
			string[] arrFileEntries;
			string strProfilePath;
			Profile Prof = null;
			DataRow drRow;
			ArrayList arrProfiles = null;

			try
			{
				arrProfiles = new ArrayList();

				// read userdefined profiles
				strProfilePath = System.IO.Path.Combine(
					System.IO.Path.Combine(GUIFuncLib.DataHandler.ProfilesMgr.ProfilesRootPath ,
					"UserDefined") ,
					"DIALUP"
					);
				
				// Same existence and directory check as the LAN reader; files that fail to load as
				// DialupProfile are skipped.
				if ( ( System.IO.Directory.Exists ( strProfilePath ) ) && ( ( System.IO.File.GetAttributes( strProfilePath )  & System.IO.FileAttributes.Directory ) == System.IO.FileAttributes.Directory ))
				{
					arrFileEntries = System.IO.Directory.GetFiles( strProfilePath , "*.xml" );

					for( int intProfileCount = 0 ; intProfileCount < arrFileEntries.Length ; intProfileCount++ )
					{
						// Load Profile
						try
						{
							Prof = (Profile)GUIFuncLib.DataHandler.ProfilesMgr.LoadProfile( arrFileEntries[intProfileCount] , typeof( DialupProfile ) );
							
							// Add the profile to return if it's bookmarked
							if( ((ProfileExtension1)Prof.Extension).IsBookmarkProfile )
							{
								drRow =  m_dtBindedTable.NewRow();

								drRow["Location"] = ((DialupProfile)Prof).DialupInformation.Phone;
								drRow["Establishment"] = Prof.Name;
								drRow["ObjProfile"] = Prof;
				
								// The row is added to the grid table and the profile is kept in
								// arrProfiles.
								m_dtBindedTable.Rows.Add( drRow );

								arrProfiles.Add( Prof );
							}
						}
						catch 
						{
							continue;
						}
					}
				}

				// Read predefined Profiles
				strProfilePath = System.IO.Path.Combine ( 
					System.IO.Path.Combine ( GUIFuncLib.DataHandler.ProfilesMgr.ProfilesRootPath , 
					"PreDefined" ) ,
					"DIALUP"
					);

				if ( ( System.IO.Directory.Exists ( strProfilePath ) ) && ( ( System.IO.File.GetAttributes( strProfilePath )  & System.IO.FileAttributes.Directory ) == System.IO.FileAttributes.Directory ))
				{
					arrFileEntries = System.IO.Directory.GetFiles( strProfilePath , "*.xml" );
					for( int intProfileCount = 0 ; intProfileCount < arrFileEntries.Length ; intProfileCount++ )
					{
						// Load Profile
						try
						{
							Prof = (Profile)GUIFuncLib.DataHandler.ProfilesMgr.LoadProfile( arrFileEntries[intProfileCount] , typeof( DialupProfile ) );

							// Add the profile to return if it's bookmarked
							if( ((ProfileExtension1)Prof.Extension).IsBookmarkProfile )
							{
								drRow =  m_dtBindedTable.NewRow();

								drRow["Location"] = ((DialupProfile)Prof).DialupInformation.Phone;
								drRow["Establishment"] = Prof.Name;
								drRow["ObjProfile"] = Prof;
				
								m_dtBindedTable.Rows.Add( drRow );

								arrProfiles.Add( Prof );
							}
						}
						catch 
						{
							continue;
						}
					}
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , false );
			}
		}		

		// Create array of locator network objects from profiles 
		private void parseProfileInDialupNetwork( ArrayList arrProfiles )
		{
			// Maps dial-up profiles to DialupNetwork entries in INITIALIZING state, measured in
			// KB, with the phone number as network name and the credentials copied.
			string strPhoneNumber = "";
			try
			{
				Network[] arrNetworks = new Network[ arrProfiles.Count ];
				for( int intCount = 0 ; intCount < arrProfiles.Count ; intCount++ )
				{
					try
					{
						//Build the network row
						arrNetworks[intCount] = new DialupNetwork();

						//Set the row's properties as of the Profile Informations
						arrNetworks[intCount].TypeOfNetwork = NetworkType.Dialup;
						arrNetworks[intCount].VolumeUnit = Common.KB;
						arrNetworks[intCount].State = NetworkStateType.INITIALIZING;
					
						// Default values
						arrNetworks[intCount].Extension = new NetworkExtension1();
						strPhoneNumber = ((DialupProfile)arrProfiles[intCount]).DialupInformation.Phone;
						((NetworkExtension1)arrNetworks[intCount].Extension).NetworkName = strPhoneNumber;
						((NetworkExtension1)arrNetworks[intCount].Extension).Domain = ((DialupProfile)arrProfiles[intCount]).UserCredentials.Domain;
						((NetworkExtension1)arrNetworks[intCount].Extension).PassWord = ((DialupProfile)arrProfiles[intCount]).UserCredentials.Password  ;
						((NetworkExtension1)arrNetworks[intCount].Extension).UserName = ((DialupProfile)arrProfiles[intCount]).UserCredentials.UserName;
					}
					catch ( Exception Ex )
					{
						GUIFuncLib.ActiveBugsHandler.Log( Ex , false );
					}
				}//eof for
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , false );
			}
		}

		// Create array of locator network objects from Data Table 
		private Network[] parseData2DialNetwork( DataTable dtProfiles )
		{
			// Maps the rows of a profile table to DialupNetwork entries. A null table gives null.
			DataRow drDetails = null;
			Network[] arrNetworks = null;

			try
			{
				if( dtProfiles != null )
				{
					arrNetworks = new Network[ dtProfiles.Rows.Count ];

					for( int intCount = 0 ; intCount < dtProfiles.Rows.Count ; intCount++ )
					{
						try
						{
							// The fields use direct string casts, so a null or non-string column
							// throws; that row is then logged and left with the fields set before
							// the failure.
							drDetails = dtProfiles.Rows[intCount];
							
							//Build the network row
							arrNetworks[intCount] = new DialupNetwork();

							//Set the row's properties as of the Profile Informations
							arrNetworks[intCount].TypeOfNetwork = NetworkType.Dialup;
							arrNetworks[intCount].VolumeUnit = Common.KB;
							arrNetworks[intCount].State = NetworkStateType.INITIALIZING;
							
							// Default values
							arrNetworks[intCount].Extension = new NetworkExtension1();
							((NetworkExtension1)arrNetworks[intCount].Extension).NetworkName = (string)drDetails["strPhone"];
							((NetworkExtension1)arrNetworks[intCount].Extension).Domain = "";
							((NetworkExtension1)arrNetworks[intCount].Extension).UserName = (string)drDetails["strUserName"];
							((NetworkExtension1)arrNetworks[intCount].Extension).PassWord = (string)drDetails["strPassword"];
							((NetworkExtension1)arrNetworks[intCount].Extension).ServiceProvider = (string)drDetails["strProvider"];
							((NetworkExtension1)arrNetworks[intCount].Extension).Prefix = (string)drDetails["strPrefix"];
							((NetworkExtension1)arrNetworks[intCount].Extension).Suffix = (string)drDetails["strSuffix"];
							((NetworkExtension1)arrNetworks[intCount].Extension).AreaCode = (string)drDetails["strAreaCode"];
							((NetworkExtension1)arrNetworks[intCount].Extension).CountryCode = (string)drDetails["intTapiCode"];
					
						}
						catch ( Exception Ex )
						{
							GUIFuncLib.ActiveBugsHandler.Log( Ex , false );
						}
					}//eof for
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , false );
			}

			return arrNetworks;
		}

		// Get the selected item from the list and build a locaternetwwork
		private void getSelectedNetwork()
		{
			// Builds the single DialupNetwork for the chosen grid row from the DialupProfile
			// stored in its ObjProfile column, and makes it the only entry of m_locaterNetwork.
			DataRow drSelected;
			Network selectedNetwork = null;

			try
			{
				// Runs only when a row index is recorded and the table has rows; otherwise
				// m_locaterNetwork is left unchanged.
				if( m_intNetRowIndex > -1 )
				{
					if ( m_dtBindedTable.Rows.Count > 0 )
					{
						drSelected = m_dtBindedTable.Rows[m_intNetRowIndex];

						Profile prof = (Profile)drSelected["ObjProfile"];
						try
						{
							selectedNetwork = new DialupNetwork();
							selectedNetwork.TypeOfNetwork = NetworkType.Dialup;
							selectedNetwork.VolumeUnit = Common.KB;
							selectedNetwork.State = NetworkStateType.INITIALIZING;
							selectedNetwork.Extension = new NetworkExtension1();
							((NetworkExtension1)selectedNetwork.Extension).NetworkName = ((DialupProfile)prof).DialupInformation.Phone;
							((NetworkExtension1)selectedNetwork.Extension).Domain = ((DialupProfile)prof).UserCredentials.Domain;
							((NetworkExtension1)selectedNetwork.Extension).PassWord = ((DialupProfile)prof).UserCredentials.Password;
							((NetworkExtension1)selectedNetwork.Extension).UserName = ((DialupProfile)prof).UserCredentials.UserName;
							
							m_locaterNetwork = new Network[1];
							m_locaterNetwork[0] = selectedNetwork;
						}
						catch ( Exception Ex )
						{
							GUIFuncLib.ActiveBugsHandler.Log( Ex , false );
						}
					}
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Locks the combos and both action buttons and shows the wait cursor, then runs the search
		/// synchronously on the UI thread. The buttons are re-enabled by showPanel, or the dialog
		/// closes after Finish.
		/// </summary>
		private void searchLocations()
		{
			try
			{
				flexComboBoxCountry.Enabled = false;
				flexComboBoxState.Enabled = false;
				flexComboBoxCity.Enabled = false;
				imgButtonMove.Enabled = false;
				imgButtonFinish.Enabled = false;
				this.Cursor = Cursors.WaitCursor;

				runSearchProcesses();
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Queries the location database with the selected ids and the free text. For LAN it shows
		/// the results as a flat tree; for dial-up it parses them into m_locaterNetwork.
		/// </summary>
		private void runSearchProcesses()
		{
			string strMDBFilePath = string.Empty;
			string strOptMedia = string.Empty;
			string strCountry = string.Empty;
			string strState = string.Empty;
			string strCity = string.Empty;
			string fullTextSearch = string.Empty;
			string catFeatures = string.Empty;

			// Clears the views from any earlier search, so a failed query leaves them null.
			dvResults = null;
			dvNetworkNode = null;
			dvTNode = null;

			// Passed to the query as the joining keyword for feature conditions.
			catFeatures = " AND ";

			try
			{
				// The media list uses Common.NetworkTypes numbers: broadband for LAN, and four
				// dial-up-like types for dial-up.
				if ( m_netType == NetworkType.LAN )
					strOptMedia = " ( " + ( (int) Common.NetworkTypes.Broadband ).ToString() + " ) " ;
				else if ( m_netType == NetworkType.Dialup )
					strOptMedia = " ( " + 
						( (int) Common.NetworkTypes.Dialup ).ToString() +
						"," + ( (int) Common.NetworkTypes.Mobile ).ToString() + 
						"," + ( (int) Common.NetworkTypes.Hotspot ).ToString() +
						"," + ( (int) Common.NetworkTypes.Car ).ToString() + " ) " ;

				strMDBFilePath = DatabaseHelper.MdbFileName;

				if( flexComboBoxCountry.SelectedItem != null )
					strCountry = ((FlexListItem)flexComboBoxCountry.SelectedItem).ItemValue;

				if( flexComboBoxState.SelectedItem != null )
					strState = ((FlexListItem)flexComboBoxState.SelectedItem).ItemValue;

				if( flexComboBoxCity.SelectedItem != null )
					strCity = ((FlexListItem)flexComboBoxCity.SelectedItem).ItemValue;

				// Empty text leaves the free-text term as an empty string.
				if( txtFullSearch.Text != "" )
					fullTextSearch = txtFullSearch.Text.Trim();
				dvResults = m_dataHelper.GetLocDbSearchResult( strMDBFilePath , strOptMedia , strCountry , strState , strCity , fullTextSearch , catFeatures , 20 );

				// A null result view leaves the tree and the network array untouched.
				if ( dvResults != null )
					if( m_netType == NetworkType.LAN )
						fillResultTreeView( dvResults );
					else if( m_netType == NetworkType.Dialup )
					{
						CyreZo.Locator.NetworkParser networkParser = new CyreZo.Locator.NetworkParser();

						m_locaterNetwork = networkParser.parseLocaterNetwork( dvResults );
					}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
			finally
			{
				// The finally block pumps messages and restores the cursor; enableCombos
				// re-enables only combos that have items, and Next and Finish stay as
				// searchLocations left them.
				Application.DoEvents();
				this.Cursor = Cursors.Default;
				
				// enable combos
				enableCombos();
			}
		}

		private void onUINotification()
		{
			try
			{
				// Builds the grouped result tree from the views stored by the last search.
				setResultTreeviewOuter( dvResults , dvTNode , dvNetworkNode); 
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
			finally
			{
			}
		}


		#region Treeview methods
		/// <summary>
		/// Shows one tree node per result row, keeping the result order. Rows whose provider starts
		/// with "home", in any case, are skipped.
		/// </summary>
		private void fillResultTreeView( DataView dvResults )
		{
			try
			{
				if( dvResults != null )
				{
					tvResults.Nodes.Clear();
					// The designer turns sorting on; switching it off keeps nodes in query order.
					tvResults.Sorted = false;
					
					System.Windows.Forms.TreeNode node = null;
					
					string strProvider = "";
					
					// The header shows the count of all rows, including the "home" rows that get
					// no node.
					if( dvResults.Table.Rows.Count > 0 )
						lblSearchResult.Text = dvResults.Table.Rows.Count + " Location(s) Found.";
					else
						lblSearchResult.Text = GUIFuncLib.ActiveLang.getString( Common.SearchResults );
					
					for ( int intCount = 0 ; intCount < dvResults.Table.Rows.Count ; intCount++ )
					{
						node = null;
						strProvider = dvResults.Table.Rows[intCount]["strProvider"].ToString();

						if ( !strProvider.ToLower().StartsWith( "home" ) )
						{
							string strTemp = "";
							// Non-empty parts are joined as "name , type, street, address";
							// example: name "Cafe" and street "Main St" give "Cafe , Main St". A
							// row with no parts is shown as "-".
							if ( dvResults[intCount]["strLocationName"].ToString().Trim() != "" )
								strTemp += dvResults[intCount]["strLocationName"].ToString() + " ";
							if ( dvResults[intCount]["intLocationType"].ToString().Trim() != "" )
								strTemp += ", " + dvResults[intCount]["strlocationtype"].ToString();
							if ( dvResults[intCount]["strStreetName"].ToString().Trim() != "" )
								strTemp += ", " + dvResults[intCount]["strStreetName"].ToString();
							if ( dvResults[intCount]["strAddress"].ToString().Trim() != "" )
								strTemp += ", " + dvResults[intCount]["strAddress"].ToString();
				
							if ( strTemp == "" )
								strTemp = "-";
							node = new TreeNode( strTemp );
							// Finish passes this row to fetchRow when the LAN node is selected.
							node.Tag = dvResults[intCount].Row;
						}

						if ( node != null )
							tvResults.Nodes.Add( (TreeNode)node.Clone() );
					}
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}
		
		/// <summary>
		/// Builds a grouped tree: one root labelled with the total count, one child per provider
		/// from the node view (skipping providers starting with "home"), and under each provider
		/// that provider's rows grouped by network type via setResultTreeview.
		/// </summary>
		private void setResultTreeviewOuter( DataView dvResults , DataView dvNodeResults , DataView dvNetworkNode )
		{
			
			DataView dvProviderData;
			System.Windows.Forms.TreeNode tnRoot = null;

			try
			{
				if( dvNodeResults != null )
				{
					tvResults.Nodes.Clear();
					tvResults.Sorted = false;
					
					// The count comes from the full result view, not from the provider rows.
					tnRoot = new TreeNode("Search Results ( " + dvResults.Table.Rows.Count + " )");
					tnRoot.Tag = "Root";
					tvResults.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;

					for( int intRNT = 0 ; intRNT < dvNodeResults.Table.Rows.Count ; intRNT++ )
					{
						try
						{
							string strTemp = "";
							// this table store unique providers depend on network type

							strTemp = "";
							// The label is the provider name followed by the toProvider value in
							// parentheses.
							strTemp = dvNodeResults.Table.Rows[intRNT]["strProvider"].ToString() + " ( " + dvNodeResults.Table.Rows[intRNT]["toProvider"].ToString() + " ) ";

							if ( !strTemp.ToLower().StartsWith("home") )
							{
								TreeNode tnChild = new TreeNode( strTemp );				
								// The provider name in Tag is used for the provider-specific
								// lookup on the next lines, before setResultTreeview replaces it
								// with "Root".
								tnChild.Tag = dvNodeResults.Table.Rows[intRNT]["strProvider"].ToString() ;
								tnChild.NodeFont = GUIFuncLib.ActiveSkin.FONTS_DATA;
								tnChild.ForeColor = GUIFuncLib.ActiveSkin.COLORS_FORE_CAPTION_TEXT;
								tnRoot.Nodes.Add( tnChild );

								dvProviderData = m_dataHelper.GetLocDbSearchResult( dvResults , tnChild );

								setResultTreeview( dvProviderData , dvNetworkNode , tnChild );
							}
						}
						catch ( Exception Ex )
						{
							// A failing provider is skipped without logging, and the loop goes on
							// with the next one.
							Ex.ToString();
						}
					}
				}
				tvResults.Nodes.Add( tnRoot );
				
				// Only the root is expanded here; each provider node is expanded by
				// setResultTreeview.
				tnRoot.Expand();
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}

		}

		/// <summary>
		/// Adds category nodes (Dialup, LAN, WLAN with their counts) under tnRoot, then hangs each
		/// result row under the category whose tag equals the row's network type.
		/// </summary>
		private void setResultTreeview( DataView dvResults , DataView dvNodeResults , TreeNode tnRoot )
		{
			try
			{
				if( dvResults != null )
				{
					DataView dvN = dvResults;

					tnRoot.Tag = "Root";
					tvResults.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;

					long lngDial = 0, lngLAN = 0,lngWLAN = 0;
			
					for( int intRNT=0 ; intRNT < dvN.Count ; intRNT++ )
					{
					
						// Every type other than LAN or wireless LAN is counted as dial-up.
						if( dvN[intRNT]["intNetworktype"].ToString() != ((int)NetworkType.WirelessLAN).ToString() &&
							dvN[intRNT]["intNetworktype"].ToString() != ((int)NetworkType.LAN).ToString() )
							lngDial++;
					
						else if( dvN[intRNT]["intNetworktype"].ToString() == ((int)NetworkType.LAN).ToString() )
							lngLAN++;
					
						else if( dvN[intRNT]["intNetworktype"].ToString() == ((int)NetworkType.WirelessLAN).ToString() )
							lngWLAN++;
	
					}//eof for1

					try
					{
						String strSearchNet;

						// A category node is created only when its count is above zero, tagged
						// with the Common.NetworkTypes value that rows are matched against below.
						if( lngDial > 0 )
						{
							strSearchNet = "Dialup ( " + lngDial + " ) ";
							AddTreenode( tnRoot , strSearchNet , ((int)Common.NetworkTypes.Dialup).ToString() );
						}
						if( lngLAN > 0 )
						{
							strSearchNet = "LAN ( " + lngLAN + " ) ";
							AddTreenode( tnRoot , strSearchNet , ((int)Common.NetworkTypes.Broadband).ToString() );
						}
						if( lngWLAN > 0 )
						{
							strSearchNet = "WLAN ( " + lngWLAN + " ) ";
							AddTreenode( tnRoot , strSearchNet , ((int)Common.NetworkTypes.HotspotWifi).ToString()  );
						}

					} 
					catch ( Exception Ex )
					{
						Ex.ToString();
					}
				}

				for( int intNT=0 ; intNT < dvResults.Count ; intNT++ )
				{

					try
					{
						string strRowResult = "";
						// Dial-up-like rows with an area code read "City    (area) phone"; for
						// example, Paris, 20 and 123456 give "Paris    (20) 123456".
						if( ( dvResults[intNT]["intNetworktype"].ToString() ==  ((int)Common.NetworkTypes.Dialup).ToString() ||
							dvResults[intNT]["intNetworktype"].ToString() ==  ((int)Common.NetworkTypes.Car).ToString() ||
							dvResults[intNT]["intNetworktype"].ToString() ==  ((int)Common.NetworkTypes.Mobile).ToString() ||
							dvResults[intNT]["intNetworktype"].ToString() ==  ((int)Common.NetworkTypes.Hotspot).ToString() )
							&& dvResults[intNT]["strAreaCode"].ToString() != "" )
						{
							strRowResult = dvResults[intNT]["strCityName"].ToString() + "    (" + 
								dvResults[intNT]["strAreaCode"].ToString() + ") " +
								dvResults[intNT]["strPhone"].ToString();
						}
						else if( (dvResults[intNT]["intNetworktype"].ToString() ==  ((int)Common.NetworkTypes.Dialup).ToString() ||
								 dvResults[intNT]["intNetworktype"].ToString() ==  ((int)Common.NetworkTypes.Car).ToString() ||
								 dvResults[intNT]["intNetworktype"].ToString() ==  ((int)Common.NetworkTypes.Mobile).ToString()||
								 dvResults[intNT]["intNetworktype"].ToString() ==  ((int)Common.NetworkTypes.Hotspot).ToString() 
								)
								&& dvResults[intNT]["strAreaCode"].ToString() == "" )
						{
							// Without an area code the row reads city, five spaces and the phone.
							strRowResult = dvResults[intNT]["strCityName"].ToString() + "     " +
								dvResults[intNT]["strPhone"].ToString();
						}
						else
						{
							if ( dvResults[intNT]["strLocationName"].ToString().Trim() != "" )
								strRowResult += dvResults[intNT]["strLocationName"].ToString() + " ";
							if ( dvResults[intNT]["intLocationType"].ToString().Trim() != "" )
								strRowResult += ", " + dvResults[intNT]["strlocationtype"].ToString();
							if ( dvResults[intNT]["strStreetName"].ToString().Trim() != "" )
								strRowResult += ", " + dvResults[intNT]["strStreetName"].ToString();
							if ( dvResults[intNT]["strAddress"].ToString().Trim() != "" )
								strRowResult += ", " + dvResults[intNT]["strAddress"].ToString();
						}
						
						// Two separate nodes are built because a TreeNode can belong to only one
						// parent; tn1 is the extra copy for the dial-up category.
						TreeNode tn = new TreeNode( strRowResult );
						tn.Tag = dvResults[intNT].Row;
						
						TreeNode tn1 = new TreeNode( strRowResult );
						tn1.Tag = dvResults[intNT].Row;

						foreach( TreeNode tnOuterNode in tnRoot.Nodes )
						{
							try
							{
								// Hotspot and mobile rows also go under the category tagged with
								// the NetworkType.Dialup number, in addition to their own
								// category.
								if( ( dvResults[intNT]["intNetworktype"].ToString() == ((int)Common.NetworkTypes.Hotspot).ToString()
									|| dvResults[intNT]["intNetworktype"].ToString() == ((int)Common.NetworkTypes.Mobile).ToString() ) )
									if( tnOuterNode.Tag.ToString() == ((int)NetworkType.Dialup).ToString() )
										tnOuterNode.Nodes.Add( tn1 );
								if( tnOuterNode.Tag.ToString() == dvResults[intNT]["intNetworktype"].ToString() )
									tnOuterNode.Nodes.Add( tn );
							}
							catch ( Exception Ex )
							{
								// Errors are swallowed per category node and per row, so one bad
								// row does not stop the rest.
								Ex.ToString();
							}
						}
					}
					catch ( Exception Ex )
					{
						Ex.ToString();
					}
				}

				tnRoot.Expand();
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}

		}

		/// <summary>
		/// Adds a child styled like the provider nodes, with its Tag holding the network-type
		/// string that setResultTreeview matches rows against.
		/// </summary>
		private void AddTreenode( TreeNode parentNode , String nodeString , String tag)
		{
			TreeNode tNodeChild = new TreeNode(nodeString);
			tNodeChild.NodeFont = GUIFuncLib.ActiveSkin.FONTS_DATA;
			tNodeChild.ForeColor = GUIFuncLib.ActiveSkin.COLORS_FORE_CAPTION_TEXT;
			tNodeChild.Tag = tag;
			parentNode.Nodes.Add( tNodeChild );
		}
		#endregion

		private void lblSearchResult_Click( object sender, System.EventArgs e )
		{
		
		}

		private void imgButtonMove_Click( object sender, System.EventArgs e )
		{
			// On the first page this searches and moves to the results; on the second it goes
			// back.
			if( m_currentPanel == 1 )
			{
				// Pumps pending messages before the wait cursor and the synchronous search.
				Application.DoEvents();
				this.Cursor = Cursors.WaitCursor;
				searchLocations();
				showPanel( 2 );
			}
			else
			{
				Application.DoEvents();
				showPanel( 1 );

				// showPanel(1) disables Next, so it is re-enabled to let the user run the search
				// again with the current selections.
				imgButtonMove.Enabled = true;
			}
		}

		/// <summary>
		/// Resolves the user's choice into m_locaterNetwork according to the mode, then always
		/// closes with OK.
		/// </summary>
		private void imgButtonFinish_Click( object sender, System.EventArgs e )
		{
			try
			{
				// In dial-up mode a chosen bookmark row wins; without one, the combo search runs
				// and its parsed results become the answer.
				if( m_netType == NetworkType.Dialup )
				{
					if ( m_intNetRowIndex > -1 )
					{
						getSelectedNetwork();
						m_strSearchOpt = "B";
					}
					else
					{
						searchLocations();
						m_strSearchOpt = "S";
					}

				}
				else if( m_netType == NetworkType.LAN && tvResults.SelectedNode != null && tvResults.SelectedNode.Tag is DataRow )
				{
					// The location chosen on panel 2 is handed on as the one search result.
					m_locaterNetwork = new Network[1];
					m_locaterNetwork[0] = fetchRow( (DataRow)tvResults.SelectedNode.Tag );
				}
				else if( m_netType == NetworkType.LAN && m_intNetRowIndex > -1 )
				{
					// Otherwise a chosen LAN bookmark is handed on as its network.
					parseProfileInLANNetwork( new ArrayList( new object[] { m_dtBindedTable.Rows[m_intNetRowIndex]["ObjProfile"] } ) );
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
			finally
			{
				// Runs even when nothing was chosen or a step threw, so callers should check
				// SearchResult for null.
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void imgButtonCancel_Click( object sender, System.EventArgs e )
		{
			try
			{
			}
			finally
			{
				// Closes with Cancel and leaves m_locaterNetwork as it is.
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		private void dgDetails_Click( object sender, System.EventArgs e )
		{
			try
			{
				// Clicks on an empty grid are ignored, so m_intNetRowIndex stays -1.
				if( m_dtBindedTable.Rows.Count > 0 )				
					setCurrentNetIndex();
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		/// <summary>
		/// Records the clicked grid row as the bookmark choice, highlights it and enables Finish.
		/// </summary>
		private void setCurrentNetIndex()
		{
			try
			{
				if ( dgDetails.CurrentRowIndex > -1 )
				{
					if ( m_dtBindedTable.Rows.Count > 0 )
					{
						// The row number is taken from the current cell, which is where the click
						// moved the selection.
						m_intNetRowIndex = dgDetails.CurrentCell.RowNumber;
						dgDetails.Select( dgDetails.CurrentCell.RowNumber );

						imgButtonFinish.Enabled = true;
					}
					else
					{
						m_intNetRowIndex = -1;
						imgButtonFinish.Enabled = false;
					}
				}
			}
			catch ( Exception Ex )
			{
				GUIFuncLib.ActiveBugsHandler.Log( Ex , "CyreZo" );
			}
		}

		private void txtFullSearch_TextChanged( object sender , EventArgs e )
		{
			// Any text enables Next; clearing it keeps Next enabled only while some combo still
			// has a selection.
			if( txtFullSearch.Text != "" && !imgButtonMove.Enabled )
			{
				imgButtonMove.Enabled = true;
			}
			else if( txtFullSearch.Text == "" )
			{
				if( flexComboBoxCountry.SelectedItem != null || flexComboBoxState.SelectedItem != null || flexComboBoxCity.SelectedItem != null )
					imgButtonMove.Enabled = true;
				else
					imgButtonMove.Enabled = false;
			}
		}

		/// <summary>
		/// Null until Finish or a search sets it; entries can be null where mapping an item failed.
		/// </summary>
		public Network[] SearchResult
		{
			// Return the locator network array
			get{ return m_locaterNetwork; }
		}

		// Return a string which indicate which search option was used
		public string SearchOpt
		{
			// "B" after Finish used a bookmark row, "S" after Finish ran the dial-up search, and
			// empty in every other case.
			get{ return m_strSearchOpt; }
		}
	}
}
