/*
 * Runs the location database search window against the DatabaseHelper singleton. The constructor
 * localizes and styles the controls, lists the databases and fills the network-type and
 * hotel-chain lists once. The other lists cascade: a database fills location types and countries
 * and enables searching, a country fills states or else cities, and a state fills cities. A search
 * keeps the helper's row view for the grid, and by ref a per-provider count view for the tree. The
 * tree's nodes then narrow or restore that same row view.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CyreZo
{
	/// <summary>
	/// Location database window. The left side chooses a database and the search criteria, the right
	/// side shows the providers found as a tree and the rows found in a grid. A provider node narrows
	/// the grid to that provider, and the root node shows all rows again.
	/// </summary>
	public class FrmLocationSearch : RoundForm
	{
		/// <summary>
		/// Stays null, which is why Dispose checks it.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private DatabaseHelper dh;
		/// <summary>
		/// The grid's data source; choosing a tree node filters this view instead of rebinding.
		/// </summary>
		private DataView dvResults = null;
		/// <summary>
		/// Provider counts from the last search, filled by ref and read by fillResultTreeView.
		/// </summary>
		private DataView dvNode = null;

		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.Label lblNetworkType;
		private System.Windows.Forms.Label lblHotelChain;
		private System.Windows.Forms.Label lblLocationType;
		private System.Windows.Forms.Label lblCountry;
		private System.Windows.Forms.Label lblState;
		private System.Windows.Forms.Label lblCity;
		private System.Windows.Forms.Label lblSearch;
		private FlexComboBox flexComboBoxDatabase;
		private FlexComboBox flexComboBoxNetworkType;
		private FlexComboBox flexComboBoxHotelChain;
		private FlexComboBox flexComboBoxLocationType;
		private FlexComboBox flexComboBoxCountry;
		private FlexComboBox flexComboBoxState;
		private FlexComboBox flexComboBoxCity;
		private System.Windows.Forms.TextBox txtFullSearch;
		private System.Windows.Forms.RadioButton rbAnd;
		private System.Windows.Forms.RadioButton rbOr;
		private ImgButton imgButtonSearch;
		private System.Windows.Forms.TreeView tvResults;
		private SBDataGrid dgResults;

		public FrmLocationSearch()
		{
			InitializeComponent();

			// Only these labels and texts are localized; the other labels keep their designer
			// texts.
			this.Text = GUIFuncLib.ActiveLang.getString(Common.LocationDataBase);
			this.lblCountry.Text = GUIFuncLib.ActiveLang.getString(Common.SelectCountry);
			this.lblState.Text = GUIFuncLib.ActiveLang.getString(Common.SelectState);
			this.lblCity.Text = GUIFuncLib.ActiveLang.getString(Common.SelectCity);
			this.lblSearch.Text = GUIFuncLib.ActiveLang.getString(Common.Search);
			this.imgButtonSearch.Caption = GUIFuncLib.ActiveLang.getString(Common.Search);
			GUIFuncLib.initCombo(this.flexComboBoxDatabase);
			GUIFuncLib.initCombo(this.flexComboBoxNetworkType);
			GUIFuncLib.initCombo(this.flexComboBoxHotelChain);
			GUIFuncLib.initCombo(this.flexComboBoxLocationType);
			GUIFuncLib.initCombo(this.flexComboBoxCountry);
			GUIFuncLib.initCombo(this.flexComboBoxState);
			GUIFuncLib.initCombo(this.flexComboBoxCity);
			GUIFuncLib.initImgButton2(this.imgButtonSearch);
			GUIFuncLib.initDialogImages(this, true, GUIFuncLib.ActiveLang.getString(Common.LocationDataBase), 50, this.Height - 65);
			this.tvResults.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
			this.dgResults.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;

			// Must be set before the list queries below; network type and hotel chain do not
			// depend on the database, so they are filled once.
			dh = DatabaseHelper.Instance;
			fillDatabases();
			fillCombo(this.flexComboBoxNetworkType, dh.getNetworkType());
			fillCombo(this.flexComboBoxHotelChain, dh.getHotelChain());
		}

		#region Lists
		/// <summary>
		/// Lists the databases of the plug-in's folder; the value of each item is its full path.
		/// </summary>
		private void fillDatabases()
		{
			try
			{
				// Each entry maps a display name to a file name in this folder, e.g. key A and
				// value a.db give text A and value ...\GUIPlugins\LocationDB\a.db; Hashtable order
				// is unspecified.
				string strLocDbFileLocation = Path.Combine(Application.StartupPath, @"GUIPlugins\LocationDB");
				Hashtable databases = dh.getDatabaseProviders();
				if (databases != null)
					foreach (DictionaryEntry database in databases)
						this.flexComboBoxDatabase.Items.Add(new FlexListItem(database.Key.ToString(),
							Path.Combine(strLocDbFileLocation, database.Value.ToString()), null, null));
			}
			catch (Exception ex)
			{
				// The list keeps whatever was added before the failure.
				GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
			}
		}

		private void fillCombo(FlexComboBox combo, Hashtable values)
		{
			// Clearing first prevents duplicates on refill; unlike the DataSet overload, Enabled
			// is left unchanged.
			combo.Items.Clear();
			if (values != null)
				foreach (DictionaryEntry value in values)
					combo.Items.Add(new FlexListItem(value.Key.ToString(), value.Value.ToString(), null, null));
		}

		/// <summary>
		/// Adds a row per item, skipping blank texts, and enables the combo when it has items.
		/// </summary>
		private void fillCombo(FlexComboBox combo, DataSet ds, string textColumn, string valueColumn)
		{
			combo.Items.Clear();
			// A null DataSet or one without tables leaves the list empty and disabled; rows
			// France, blank, Spain add two items.
			if (ds != null && ds.Tables.Count > 0)
				foreach (DataRow row in ds.Tables[0].Rows)
					if (row[textColumn].ToString().Trim() != String.Empty)
						combo.Items.Add(new FlexListItem(row[textColumn].ToString(), row[valueColumn].ToString(), null, null));
			combo.Enabled = combo.Items.Count > 0;
		}

		private string selectedValue(FlexComboBox combo)
		{
			// An unset list passes an empty string to the helper.
			if (combo.SelectedItem == null)
				return "";
			return ((FlexListItem)combo.SelectedItem).ItemValue;
		}

		private void flexComboBoxDatabase_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				string database = selectedValue(this.flexComboBoxDatabase);
				fillCombo(this.flexComboBoxLocationType, dh.GetUniqueLocationTypes(database, ""), "strLocationType", "intLocationTypeId");
				fillCombo(this.flexComboBoxCountry, dh.GetUniqueCountries(database, ""), "strCountryName", "intCountryId");
				// State and city belonged to the old country list, so they are emptied and
				// disabled; the search button, disabled in the designer, becomes usable here.
				this.flexComboBoxState.Items.Clear();
				this.flexComboBoxState.Enabled = false;
				this.flexComboBoxCity.Items.Clear();
				this.flexComboBoxCity.Enabled = false;
				this.imgButtonSearch.Enabled = true;
			}
			catch (Exception ex)
			{
				GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
			}
		}

		/// <summary>
		/// A country loads its states, or its cities where it has no states.
		/// </summary>
		private void flexComboBoxCountry_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				string database = selectedValue(this.flexComboBoxDatabase);
				string country = selectedValue(this.flexComboBoxCountry);
				this.flexComboBoxCity.Items.Clear();
				this.flexComboBoxCity.Enabled = false;
				fillCombo(this.flexComboBoxState, dh.GetUniqueStates(database, country), "strStateName", "intStateId");
				// With no states, fillCombo has already disabled the state list, and cities load
				// by country alone with an empty state.
				if (this.flexComboBoxState.Items.Count < 1)
					fillCombo(this.flexComboBoxCity, dh.GetUniqueCities(database, "", country), "strCityName", "intCityId");
			}
			catch (Exception ex)
			{
				GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
			}
		}

		private void flexComboBoxState_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				// With no state chosen the city list stays as it is.
				if (this.flexComboBoxState.SelectedItem != null)
					fillCombo(this.flexComboBoxCity, dh.GetUniqueCities(selectedValue(this.flexComboBoxDatabase),
						selectedValue(this.flexComboBoxState), selectedValue(this.flexComboBoxCountry)), "strCityName", "intCityId");
			}
			catch (Exception ex)
			{
				GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
			}
		}
		#endregion

		#region Search
		private void imgButtonSearch_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				// Reset before the call; if the call throws, the tree and grid keep the previous
				// search.
				dvNode = null;
				DataView dvNetworkNode = null;
				// Arguments run database, network type, country, state, city, hotel chain,
				// location type, text, the two ref views, then OR if rbOr is checked, else AND
				// (rbAnd starts checked).
				dvResults = dh.GetLocDbSearchResult(selectedValue(this.flexComboBoxDatabase),
					selectedValue(this.flexComboBoxNetworkType), selectedValue(this.flexComboBoxCountry),
					selectedValue(this.flexComboBoxState), selectedValue(this.flexComboBoxCity),
					selectedValue(this.flexComboBoxHotelChain), selectedValue(this.flexComboBoxLocationType),
					this.txtFullSearch.Text, ref dvNode, ref dvNetworkNode, this.rbOr.Checked ? "OR" : "AND");
				fillResultTreeView();
				this.dgResults.DataSource = dvResults;
			}
			catch (Exception ex)
			{
				GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// A root node with the number of rows, and under it one node per row of the count view: its
		/// second column (the provider) and its first (the count), as "provider (count)".
		/// </summary>
		private void fillResultTreeView()
		{
			this.tvResults.Nodes.Clear();
			if (dvResults == null)
				return;
			// Counts all rows of the view's table, so the number does not follow a provider filter
			// set on the view.
			TreeNode tnRoot = new TreeNode(GUIFuncLib.ActiveLang.getString(Common.SearchResults) + " (" + dvResults.Table.Rows.Count + ")");
			tnRoot.Tag = "Root";
			if (dvNode != null)
			{
				foreach (DataRow row in dvNode.Table.Rows)
				{
					// E.g. count row (12, P1) gives text "P1 (12)" and Tag "P1".
					TreeNode tnChild = new TreeNode(row[1].ToString() + " (" + row[0].ToString() + ")");
					tnChild.Tag = row[1].ToString();
					tnChild.ForeColor = GUIFuncLib.ActiveSkin.COLORS_FORE_CAPTION_TEXT;
					tnRoot.Nodes.Add(tnChild);
				}
			}
			this.tvResults.Nodes.Add(tnRoot);
			tnRoot.Expand();
		}

		private void tvResults_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				if (dvResults == null || e.Node == null)
					return;
				// Only the root has no parent; clearing the filter shows all rows again.
				if (e.Node.Parent == null)
					dvResults.RowFilter = "";
				else
					dh.GetLocDbSearchResult(dvResults, e.Node);
			}
			catch (Exception ex)
			{
				GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
			}
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblDatabase = new System.Windows.Forms.Label();
			this.lblNetworkType = new System.Windows.Forms.Label();
			this.lblHotelChain = new System.Windows.Forms.Label();
			this.lblLocationType = new System.Windows.Forms.Label();
			this.lblCountry = new System.Windows.Forms.Label();
			this.lblState = new System.Windows.Forms.Label();
			this.lblCity = new System.Windows.Forms.Label();
			this.lblSearch = new System.Windows.Forms.Label();
			this.flexComboBoxDatabase = new CyreZo.FlexComboBox();
			this.flexComboBoxNetworkType = new CyreZo.FlexComboBox();
			this.flexComboBoxHotelChain = new CyreZo.FlexComboBox();
			this.flexComboBoxLocationType = new CyreZo.FlexComboBox();
			this.flexComboBoxCountry = new CyreZo.FlexComboBox();
			this.flexComboBoxState = new CyreZo.FlexComboBox();
			this.flexComboBoxCity = new CyreZo.FlexComboBox();
			this.txtFullSearch = new System.Windows.Forms.TextBox();
			this.rbAnd = new System.Windows.Forms.RadioButton();
			this.rbOr = new System.Windows.Forms.RadioButton();
			this.imgButtonSearch = new CyreZo.ImgButton();
			this.tvResults = new System.Windows.Forms.TreeView();
			this.dgResults = new CyreZo.SBDataGrid();
			((System.ComponentModel.ISupportInitialize)(this.dgResults)).BeginInit();
			this.SuspendLayout();
			// 
			// labels, one above each list
			// 
			this.lblDatabase.Location = new System.Drawing.Point(8, 8);
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.Size = new System.Drawing.Size(184, 16);
			this.lblDatabase.Text = "Database";
			this.lblNetworkType.Location = new System.Drawing.Point(8, 52);
			this.lblNetworkType.Name = "lblNetworkType";
			this.lblNetworkType.Size = new System.Drawing.Size(184, 16);
			this.lblNetworkType.Text = "Network type";
			this.lblHotelChain.Location = new System.Drawing.Point(8, 96);
			this.lblHotelChain.Name = "lblHotelChain";
			this.lblHotelChain.Size = new System.Drawing.Size(184, 16);
			this.lblHotelChain.Text = "Hotel chain";
			this.lblLocationType.Location = new System.Drawing.Point(8, 140);
			this.lblLocationType.Name = "lblLocationType";
			this.lblLocationType.Size = new System.Drawing.Size(184, 16);
			this.lblLocationType.Text = "Location type";
			this.lblCountry.Location = new System.Drawing.Point(8, 184);
			this.lblCountry.Name = "lblCountry";
			this.lblCountry.Size = new System.Drawing.Size(184, 16);
			this.lblState.Location = new System.Drawing.Point(8, 228);
			this.lblState.Name = "lblState";
			this.lblState.Size = new System.Drawing.Size(184, 16);
			this.lblCity.Location = new System.Drawing.Point(8, 272);
			this.lblCity.Name = "lblCity";
			this.lblCity.Size = new System.Drawing.Size(184, 16);
			this.lblSearch.Location = new System.Drawing.Point(8, 316);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new System.Drawing.Size(184, 16);
			// 
			// lists
			// 
			this.flexComboBoxDatabase.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxDatabase.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
			this.flexComboBoxDatabase.Location = new System.Drawing.Point(8, 26);
			this.flexComboBoxDatabase.Name = "flexComboBoxDatabase";
			this.flexComboBoxDatabase.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxDatabase.TabIndex = 1;
			this.flexComboBoxDatabase.SelectedIndexChanged += new System.EventHandler(this.flexComboBoxDatabase_SelectedIndexChanged);
			this.flexComboBoxNetworkType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxNetworkType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxNetworkType.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
			this.flexComboBoxNetworkType.Location = new System.Drawing.Point(8, 70);
			this.flexComboBoxNetworkType.Name = "flexComboBoxNetworkType";
			this.flexComboBoxNetworkType.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxNetworkType.TabIndex = 2;
			this.flexComboBoxHotelChain.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxHotelChain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxHotelChain.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
			this.flexComboBoxHotelChain.Location = new System.Drawing.Point(8, 114);
			this.flexComboBoxHotelChain.Name = "flexComboBoxHotelChain";
			this.flexComboBoxHotelChain.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxHotelChain.TabIndex = 3;
			this.flexComboBoxLocationType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxLocationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxLocationType.Enabled = false;
			this.flexComboBoxLocationType.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
			this.flexComboBoxLocationType.Location = new System.Drawing.Point(8, 158);
			this.flexComboBoxLocationType.Name = "flexComboBoxLocationType";
			this.flexComboBoxLocationType.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxLocationType.TabIndex = 4;
			this.flexComboBoxCountry.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxCountry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxCountry.Enabled = false;
			this.flexComboBoxCountry.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
			this.flexComboBoxCountry.Location = new System.Drawing.Point(8, 202);
			this.flexComboBoxCountry.Name = "flexComboBoxCountry";
			this.flexComboBoxCountry.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxCountry.TabIndex = 5;
			this.flexComboBoxCountry.SelectedIndexChanged += new System.EventHandler(this.flexComboBoxCountry_SelectedIndexChanged);
			this.flexComboBoxState.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxState.Enabled = false;
			this.flexComboBoxState.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
			this.flexComboBoxState.Location = new System.Drawing.Point(8, 246);
			this.flexComboBoxState.Name = "flexComboBoxState";
			this.flexComboBoxState.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxState.TabIndex = 6;
			this.flexComboBoxState.SelectedIndexChanged += new System.EventHandler(this.flexComboBoxState_SelectedIndexChanged);
			this.flexComboBoxCity.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.flexComboBoxCity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.flexComboBoxCity.Enabled = false;
			this.flexComboBoxCity.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
			this.flexComboBoxCity.Location = new System.Drawing.Point(8, 290);
			this.flexComboBoxCity.Name = "flexComboBoxCity";
			this.flexComboBoxCity.Size = new System.Drawing.Size(184, 21);
			this.flexComboBoxCity.TabIndex = 7;
			// 
			// txtFullSearch, rbAnd, rbOr
			// 
			this.txtFullSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtFullSearch.Location = new System.Drawing.Point(8, 334);
			this.txtFullSearch.MaxLength = 50;
			this.txtFullSearch.Name = "txtFullSearch";
			this.txtFullSearch.Size = new System.Drawing.Size(184, 20);
			this.txtFullSearch.TabIndex = 8;
			this.rbAnd.Checked = true;
			this.rbAnd.Location = new System.Drawing.Point(8, 358);
			this.rbAnd.Name = "rbAnd";
			this.rbAnd.Size = new System.Drawing.Size(60, 20);
			this.rbAnd.TabIndex = 9;
			this.rbAnd.Text = "AND";
			this.rbOr.Location = new System.Drawing.Point(72, 358);
			this.rbOr.Name = "rbOr";
			this.rbOr.Size = new System.Drawing.Size(60, 20);
			this.rbOr.TabIndex = 10;
			this.rbOr.Text = "OR";
			// 
			// imgButtonSearch
			// 
			this.imgButtonSearch.Enabled = false;
			this.imgButtonSearch.Location = new System.Drawing.Point(112, 388);
			this.imgButtonSearch.Name = "imgButtonSearch";
			this.imgButtonSearch.Size = new System.Drawing.Size(80, 24);
			this.imgButtonSearch.TabIndex = 11;
			this.imgButtonSearch.Click += new System.EventHandler(this.imgButtonSearch_Click);
			// 
			// tvResults
			// 
			this.tvResults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tvResults.HideSelection = false;
			this.tvResults.Location = new System.Drawing.Point(208, 8);
			this.tvResults.Name = "tvResults";
			this.tvResults.Size = new System.Drawing.Size(424, 120);
			this.tvResults.TabIndex = 12;
			this.tvResults.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvResults_AfterSelect);
			// 
			// dgResults
			// 
			this.dgResults.BackgroundColor = System.Drawing.Color.White;
			this.dgResults.CaptionVisible = false;
			this.dgResults.DataMember = "";
			this.dgResults.Location = new System.Drawing.Point(208, 136);
			this.dgResults.Name = "dgResults";
			this.dgResults.ReadOnly = true;
			this.dgResults.Size = new System.Drawing.Size(424, 276);
			this.dgResults.TabIndex = 13;
			// 
			// FrmLocationSearch
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(640, 420);
			this.Controls.Add(this.lblDatabase);
			this.Controls.Add(this.lblNetworkType);
			this.Controls.Add(this.lblHotelChain);
			this.Controls.Add(this.lblLocationType);
			this.Controls.Add(this.lblCountry);
			this.Controls.Add(this.lblState);
			this.Controls.Add(this.lblCity);
			this.Controls.Add(this.lblSearch);
			this.Controls.Add(this.flexComboBoxDatabase);
			this.Controls.Add(this.flexComboBoxNetworkType);
			this.Controls.Add(this.flexComboBoxHotelChain);
			this.Controls.Add(this.flexComboBoxLocationType);
			this.Controls.Add(this.flexComboBoxCountry);
			this.Controls.Add(this.flexComboBoxState);
			this.Controls.Add(this.flexComboBoxCity);
			this.Controls.Add(this.txtFullSearch);
			this.Controls.Add(this.rbAnd);
			this.Controls.Add(this.rbOr);
			this.Controls.Add(this.imgButtonSearch);
			this.Controls.Add(this.tvResults);
			this.Controls.Add(this.dgResults);
			this.Name = "FrmLocationSearch";
			this.Text = "FrmLocationSearch";
			((System.ComponentModel.ISupportInitialize)(this.dgResults)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
