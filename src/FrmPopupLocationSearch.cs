/*
 * Shows a modal location picker with three cascading combo boxes (country, then state, then city),
 * filled from the database file named in DatabaseHelper.MdbFileName. Each fill starts as a
 * delegate BeginInvoke on a pool thread, and both the worker method and its completion callback
 * immediately re-run themselves on the UI thread through Invoke, so every control access happens
 * on the UI thread. A change of country refills the states, and a change of state refills the
 * cities; when a country has no states, its cities are loaded straight from the country. Pressing
 * OK runs one search with the selected ids and the form's network type, turns each result row into
 * a Network, and exposes the array through SearchResult. The selected names go into
 * GUILocationDBPlugin's cache fields, and the next fills use them to preselect the same entries.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace CyreZo
{
	public class FrmPopupLocationSearch : RoundForm
	{
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Chosen by the caller and fixed for the dialog's life; it sets the network-type filter of
        /// the search and decides whether fetchRow builds a DialupNetwork or a plain Network.
        /// </summary>
        NetworkType m_netType;
        private DatabaseHelper dh;
        /// <summary>
        /// Holds the last search result view; it is only read inside OnSearch, right after being
        /// assigned.
        /// </summary>
        private DataView dvResults;
        private FlexComboBox flexComboBoxCity;
        private FlexComboBox flexComboBoxState;
        private FlexComboBox flexComboBoxCountry;
        private System.Windows.Forms.Label lblCity;
        private System.Windows.Forms.Label lblState;
        private System.Windows.Forms.Label lblCountry;
        private ImgButton imgButtonCancel;
        private ImgButton imgButtonOk;
        /// <summary>
        /// Stays null until OK runs a search; parseLocaterNetwork also returns null when the query
        /// yields no view or throws.
        /// </summary>
        private Network[] m_locaterNetwork = null;
        /// <summary>
        /// Read by the caller after the dialog closes; it can still be null when DialogResult is
        /// OK, because OnSearch logs its failures instead of throwing them.
        /// </summary>
        public Network[] SearchResult
        {
            get
            {
                return this.m_locaterNetwork;
            }
        }
        /// <summary>
        /// Sets the localized captions and skin fonts, starts the background country fill, and only
        /// then stores the DatabaseHelper singleton in dh, which OnSearch and fetchRow use later.
        /// </summary>
        public FrmPopupLocationSearch(NetworkType netType)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.m_locaterNetwork = null;
            this.m_netType = netType;
            // Cancel is the default so that closing the window any other way reports no selection;
            // only the OK handler changes it.
            DialogResult = DialogResult.Cancel;
            this.Text = GUIFuncLib.ActiveLang.getString(Common.SelectLocation);
            this.lblCountry.Text = GUIFuncLib.ActiveLang.getString(Common.SelectCountry);
            this.lblCountry.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
            this.lblState.Text = GUIFuncLib.ActiveLang.getString(Common.SelectState);
            this.lblState.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
            this.lblCity.Text = GUIFuncLib.ActiveLang.getString(Common.SelectCity);
            this.lblCity.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
            GUIFuncLib.initCombo(this.flexComboBoxCity);
            GUIFuncLib.initCombo(this.flexComboBoxState);
            GUIFuncLib.initCombo(this.flexComboBoxCountry);

            // State and city stay disabled until their lists are filled by the cascade, so the
            // user cannot choose them before a country is chosen.
            this.flexComboBoxState.Enabled = false;
            this.flexComboBoxCity.Enabled = false;

            GUIFuncLib.initImgButton2(this.imgButtonOk);
            GUIFuncLib.initImgButton2(this.imgButtonCancel);
            this.imgButtonOk.Caption = GUIFuncLib.ActiveLang.getString(Common.Ok);
            this.imgButtonCancel.Caption = GUIFuncLib.ActiveLang.getString(Common.Cancel);

            GUIFuncLib.initDialogImages(this, true, "Select Location",50,this.Height - 65);

            this.dvResults = null;
            // Returns right after the delegate is queued, so the country combo may still be empty
            // when the form first appears.
            OpenIpassDatabase();
            dh = DatabaseHelper.Instance;
		}

        #region COUNTRYSTATECITYDB CODES
        private void OpenIpassDatabase()
        {
            try
            {
                // Every later query, including the state, city and search calls, reads this static
                // file name, so it must be set before any fill starts.
                DatabaseHelper.MdbFileName = DatabaseHelper.Instance.GetFirstDatabaseInFolder();
                //Multihreading to fill the combo; the pool thread hands the fill to the UI thread,
                //which needs the window handle for that.
                if (!this.IsHandleCreated)
                    this.CreateHandle();
                // The delegate instance itself is passed as the async state so that the callback
                // can cast it back and call the matching EndInvoke.
                FillWaitAsyncProcDelegate asyncDelegate = new FillWaitAsyncProcDelegate(AsyncProcFillComboCountries);
                asyncDelegate.BeginInvoke(new AsyncCallback(AsyncCallbackFillComboCountries), asyncDelegate);
            }
            catch (System.Exception ex)
            {
                // Only failures while starting the fill reach this catch; the combos then keep the
                // state set by the constructor.
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        /// <summary>
        /// Entered first on the pool thread; there InvokeRequired is true, so the body runs once on
        /// the UI thread and the pool thread returns.
        /// </summary>
        private void AsyncProcFillComboCountries()
        {
            try
            {
                // The combos belong to the UI thread, so a pool thread hands the fill to it.
                if (this.InvokeRequired)
                {
                    // Invoke blocks the pool thread until the UI-thread fill has finished, so the
                    // completion callback always sees the filled combo.
                    this.Invoke(new FillWaitAsyncProcDelegate(AsyncProcFillComboCountries));
                    return;
                }
                clearCombos();
                this.Cursor = Cursors.WaitCursor;
                // Pumps pending messages so that the wait cursor and the cleared combos are
                // painted before the blocking database query runs.
                System.Windows.Forms.Application.DoEvents();
                fillCountries();
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }
        /// <summary>
        /// Runs on the pool thread after AsyncProcFillComboCountries returns, then re-enters on the
        /// UI thread to finish the fill.
        /// </summary>
        private void AsyncCallbackFillComboCountries(IAsyncResult objResult)
        {
            // Handed to the UI thread before the try, so that its finally runs there too.
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new AsyncCallback(AsyncCallbackFillComboCountries), new object[] { objResult });
                }
                catch (System.Exception ex)
                {
                    GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
                }
                return;
            }
            try
            {
                ((FillWaitAsyncProcDelegate)objResult.AsyncState).EndInvoke(objResult);
                // Preselects the country remembered from the last OK, but only when caching is on
                // and a name was stored.
                if (flexComboBoxCountry.Items.Count > 0)
                    if (GUILocationDBPlugin.isCachedEnabled && GUILocationDBPlugin.cacheCountry.Length > 0)
                        GUIFuncLib.FindByTextInFlexCombo(flexComboBoxCountry, GUILocationDBPlugin.cacheCountry, true);
                // Enables only the combos that hold items; state and city are normally still empty
                // at this point.
                enableCombos();
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
            finally
            {
                // Runs even after an error, so empty combos are reset to their initial look and
                // the wait cursor is always cleared.
                reinitCombos();
                this.Cursor = Cursors.Default;
            }
        }



        /// <summary>
        /// Same two-step hand-off as the country fill; started from the country combo's
        /// SelectedIndexChanged handler only when a country is selected.
        /// </summary>
        private void AsyncProcFillComboState()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new FillWaitAsyncProcDelegate(AsyncProcFillComboState));
                    return;
                }
                // Both child lists are emptied first, so a state or city left over from the
                // previous country can never stay selectable.
                this.flexComboBoxState.Enabled = false;
                this.flexComboBoxState.Items.Clear();
                this.flexComboBoxCity.Enabled = false;
                this.flexComboBoxCity.Items.Clear();
                this.Cursor = Cursors.WaitCursor;
                System.Windows.Forms.Application.DoEvents();
                // The selected country's ItemValue (its intCountryId) is the key for the state
                // query; a null selection here would throw and be logged by the outer catch.
                fillState(((FlexListItem)this.flexComboBoxCountry.SelectedItem).ItemValue);
                // A country with no states gets its cities right away, queried with an empty state
                // id, so the city combo is not left empty.
                if (this.flexComboBoxState.Items.Count < 1)
                    fillCities("", ((FlexListItem)this.flexComboBoxCountry.SelectedItem).ItemValue);
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }


        /// <summary>
        /// Completes the state fill on the UI thread and enables whichever of the two child combos
        /// received items.
        /// </summary>
        private void AsyncCallbackFillComboState(IAsyncResult objResult)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new AsyncCallback(AsyncCallbackFillComboState), new object[] { objResult });
                    return;
                }
                ((FillWaitAsyncProcDelegate)objResult.AsyncState).EndInvoke(objResult);
                if (this.flexComboBoxState.Items.Count > 0)
                {
                    // The cached state is restored only when the cached country equals the
                    // selected country's text, so a state name remembered under a different
                    // country is never looked up.
                    if (flexComboBoxCountry.SelectedItem != null
                        && GUILocationDBPlugin.cacheCountry == ((FlexListItem)this.flexComboBoxCountry.SelectedItem).ItemText
                        && GUILocationDBPlugin.isCachedEnabled && GUILocationDBPlugin.cacheState.Length > 0)
                        GUIFuncLib.FindByTextInFlexCombo(flexComboBoxState, GUILocationDBPlugin.cacheState, true);
                    this.flexComboBoxState.Enabled = true;
                }
                // Cities can exist here only through the no-state path in AsyncProcFillComboState.
                if (this.flexComboBoxCity.Items.Count > 0)
                    this.flexComboBoxCity.Enabled = true;
                this.Cursor = Cursors.Default;
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        /// <summary>
        /// Started by a state selection, or by a cleared country selection; it rebuilds only the
        /// city list.
        /// </summary>
        private void AsyncProcFillComboCity()
        {
            
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new FillWaitAsyncProcDelegate(AsyncProcFillComboCity));
                    return;
                }
                this.flexComboBoxCity.Enabled = false;
                this.flexComboBoxCity.Items.Clear();
                this.Cursor = Cursors.WaitCursor;
                System.Windows.Forms.Application.DoEvents();
                // A state list with items means cities are keyed by state and country; an empty
                // state list means cities are keyed by country alone.
                if (this.flexComboBoxState.Items.Count > 0)
                {
                    // When states exist but none is selected, the city list stays cleared and
                    // disabled.
                    if (this.flexComboBoxState.SelectedItem != null)
                    {
                        try
                        {
                            fillCities(((FlexListItem)this.flexComboBoxState.SelectedItem).ItemValue,
                                    ((FlexListItem)this.flexComboBoxCountry.SelectedItem).ItemValue);

                        }
                        catch (System.Exception ex)
                        {
                            GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
                        }
                    }
                }
                else
                {
                    try
                    {
                        // With neither a state list nor a country selection, nothing is queried
                        // and the city combo stays empty and disabled.
                        if (flexComboBoxCountry.SelectedItem != null)
                            fillCities("", ((FlexListItem)this.flexComboBoxCountry.SelectedItem).ItemValue);
                    }
                    catch (System.Exception ex)
                    {
                        GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
                    }
                }
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        /// <summary>
        /// The cached city is reapplied whenever caching is on, without checking the country or the
        /// state it was stored under.
        /// </summary>
        private void AsyncCallbackFillComboCity(IAsyncResult objResult)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new AsyncCallback(AsyncCallbackFillComboCity), new object[] { objResult });
                    return;
                }
                ((FillWaitAsyncProcDelegate)objResult.AsyncState).EndInvoke(objResult);
                if (this.flexComboBoxCity.Items.Count > 0)
                {
                    if (GUILocationDBPlugin.isCachedEnabled && GUILocationDBPlugin.cacheCity.Length > 0)
                        GUIFuncLib.FindByTextInFlexCombo(flexComboBoxCity, GUILocationDBPlugin.cacheCity, true);
                    this.flexComboBoxCity.Enabled = true;
                }
                this.Cursor = Cursors.Default;
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        /// <summary>
        /// Loads every row of the first table of the country query into the country combo, using
        /// the name as the item text and intCountryId as the item value.
        /// </summary>
        private void fillCountries()
        {
            try
            {
                DataSet ds = DatabaseHelper.Instance.GetUniqueCountries(DatabaseHelper.MdbFileName, ApplicationHelper.StringQuote);
                // A null dataset or one without tables leaves the combo as it was; on the normal
                // path clearCombos has already emptied it.
                if (ds != null)
                    if (ds.Tables.Count > 0)
                    {
                        this.flexComboBoxCountry.Items.Clear();
                        DataTable dt;
                        try
                        {
                            dt = ds.Tables[0];
                            this.flexComboBoxCountry.BeginUpdate();
                            for (int index = 0; index < dt.Rows.Count; index++)
                            {
                                // Unlike the state and city fills, blank country names are not
                                // filtered out here.
                                this.flexComboBoxCountry.Items.Add(new FlexListItem(dt.Rows[index]["strCountryName"].ToString(),
                                    dt.Rows[index]["intCountryId"].ToString(), null, null));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs and rethrows so that the finally still calls EndUpdate; the
                            // outer catch then logs the same failure a second time.
                            BugsHandler.Instance.Log(LogInfoLevel.Error, ex.Message, "CyreZo");
                            throw;
                        }
                        finally
                        {
                            this.flexComboBoxCountry.EndUpdate();
                        }
                    }
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }

        }

        /// <summary>
        /// strState is the selected state's intStateId, or an empty string when the country has no
        /// states; strCountry is always the country's intCountryId.
        /// </summary>
        private void fillCities(string strState, string strCountry)
        {
            try
            {
                try
                {
                    DataSet ds = DatabaseHelper.Instance.GetUniqueCities(DatabaseHelper.MdbFileName, strState,
                                        strCountry);
                    if (ds != null)
                        if (ds.Tables.Count > 0)
                        {
                            this.flexComboBoxCity.Items.Clear();
                            DataTable dt;
                            try
                            {
                                dt = ds.Tables[0];
                                this.flexComboBoxCity.BeginUpdate();
                                for (int index = 0; index < dt.Rows.Count; index++)
                                {
                                    // Rows whose city name is blank or only whitespace are
                                    // skipped, so the combo can end up empty even when the query
                                    // returned rows.
                                    if (dt.Rows[index]["strCityName"].ToString().Trim() != String.Empty)
                                        this.flexComboBoxCity.Items.Add(new FlexListItem(dt.Rows[index]["strCityName"].ToString(),
                                               dt.Rows[index]["intCityId"].ToString(), null, null));
                                }
                            }
                            catch (Exception ex)
                            {
                                BugsHandler.Instance.Log(LogInfoLevel.Error, ex.Message, "CyreZo");
                                throw;
                            }
                            finally
                            {
                                // EndUpdate must pair with the BeginUpdate above, or the combo
                                // would stop repainting; the finally guarantees the pairing even
                                // if a row read throws.
                                this.flexComboBoxCity.EndUpdate();
                            }
                        }
                }
                catch (System.Exception ex)
                {
                    GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
                }

            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        /// <summary>
        /// Fills the state combo for one country id; the item text is the state name and the value
        /// is intStateId, which is later passed to fillCities and the search.
        /// </summary>
        private void fillState(string strCountry)
        {
            try
            {
                try
                {
                    DataSet ds = DatabaseHelper.Instance.GetUniqueStates(DatabaseHelper.MdbFileName, strCountry);
                    if (ds != null)
                        if (ds.Tables.Count > 0)
                        {
                            this.flexComboBoxState.Items.Clear();
                            DataTable dt;
                            try
                            {
                                dt = ds.Tables[0];
                                this.flexComboBoxState.BeginUpdate();
                                for (int index = 0; index < dt.Rows.Count; index++)
                                {
                                    // Whitespace-only state names are dropped; if every row is
                                    // blank, the caller treats the country as having no states and
                                    // falls back to a country-only city fill.
                                    if (dt.Rows[index]["strStateName"].ToString().Trim() != String.Empty)
                                        this.flexComboBoxState.Items.Add(new FlexListItem(dt.Rows[index]["strStateName"].ToString(),
                                            dt.Rows[index]["intStateId"].ToString(), null, null));
                                }
                            }
                            catch (Exception ex)
                            {
                                BugsHandler.Instance.Log(LogInfoLevel.Error, ex.Message, "CyreZo");
                                throw;
                            }
                            finally
                            {
                                this.flexComboBoxState.EndUpdate();
                            }
                        }
                }
                catch (System.Exception ex)
                {
                    GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
                }
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }


        /// <summary>
        /// Used only before the country fill; it disables all three combos so that no selection
        /// event can fire against half-filled lists.
        /// </summary>
        private void clearCombos()
        {
            this.flexComboBoxCountry.Enabled = false;
            this.flexComboBoxCity.Enabled = false;
            this.flexComboBoxState.Enabled = false;
            flexComboBoxCountry.Items.Clear();
            flexComboBoxCity.Items.Clear();
            flexComboBoxState.Items.Clear();
        }

        /// <summary>
        /// Enables each combo only when it has at least one item, so an empty list never becomes
        /// selectable.
        /// </summary>
        private void enableCombos()
        {
            if (this.flexComboBoxCountry.Items.Count > 0)
                this.flexComboBoxCountry.Enabled = true;
            if (this.flexComboBoxCity.Items.Count > 0)
                this.flexComboBoxCity.Enabled = true;
            if (this.flexComboBoxState.Items.Count > 0)
                this.flexComboBoxState.Enabled = true;
        }

        /// <summary>
        /// Calls initCombo again on each empty combo, the same routine the constructor used, so it
        /// is back in its initial state after a failed or empty load.
        /// </summary>
        private void reinitCombos()
        {
            if (this.flexComboBoxCountry.Items.Count == 0)
                GUIFuncLib.initCombo(this.flexComboBoxCountry);
            if (this.flexComboBoxState.Items.Count == 0)
                GUIFuncLib.initCombo(this.flexComboBoxState);
            if (this.flexComboBoxCity.Items.Count == 0)
                GUIFuncLib.initCombo(this.flexComboBoxCity);

        }
        #endregion

        /// <summary>
        /// A selected country starts the state cascade; a cleared selection goes straight to the
        /// city fill, which with no states and no country only empties the city combo.
        /// </summary>
        private void flexComboBoxCountry_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (this.flexComboBoxCountry.SelectedItem != null)
                {
                    FillWaitAsyncProcDelegate asynDelegate = new FillWaitAsyncProcDelegate(AsyncProcFillComboState);
                    // The delegate is again passed as its own async state, so
                    // AsyncCallbackFillComboState can call EndInvoke on it.
                    asynDelegate.BeginInvoke(new AsyncCallback(AsyncCallbackFillComboState), asynDelegate);
                }
                else
                {
                    FillWaitAsyncProcDelegate asynDelegate = new FillWaitAsyncProcDelegate(AsyncProcFillComboCity);
                    asynDelegate.BeginInvoke(new AsyncCallback(AsyncCallbackFillComboCity), asynDelegate);
                }
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

        /// <summary>
        /// Does nothing when the state selection is cleared, so the city list keeps whatever it
        /// last held.
        /// </summary>
        private void flexComboBoxState_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (this.flexComboBoxState.SelectedItem != null)
                {
                    FillWaitAsyncProcDelegate asynDelegate = new FillWaitAsyncProcDelegate(AsyncProcFillComboCity);
                    asynDelegate.BeginInvoke(new AsyncCallback(AsyncCallbackFillComboCity), asynDelegate);
                }
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.flexComboBoxCity = new CyreZo.FlexComboBox();
            this.flexComboBoxState = new CyreZo.FlexComboBox();
            this.flexComboBoxCountry = new CyreZo.FlexComboBox();
            this.lblCity = new System.Windows.Forms.Label();
            this.lblState = new System.Windows.Forms.Label();
            this.lblCountry = new System.Windows.Forms.Label();
            this.imgButtonCancel = new CyreZo.ImgButton();
            this.imgButtonOk = new CyreZo.ImgButton();
            this.SuspendLayout();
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
            this.flexComboBoxCity.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
            this.flexComboBoxCity.Location = new System.Drawing.Point(184, 96);
            this.flexComboBoxCity.Name = "flexComboBoxCity";
            this.flexComboBoxCity.Size = new System.Drawing.Size(144, 21);
            this.flexComboBoxCity.TabIndex = 38;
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
            this.flexComboBoxState.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
            this.flexComboBoxState.Location = new System.Drawing.Point(184, 64);
            this.flexComboBoxState.Name = "flexComboBoxState";
            this.flexComboBoxState.Size = new System.Drawing.Size(144, 21);
            this.flexComboBoxState.TabIndex = 37;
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
            this.flexComboBoxCountry.ItemSelectionMode = CyreZo.FlexListBoxSelMode.HighLight;
            this.flexComboBoxCountry.Location = new System.Drawing.Point(184, 32);
            this.flexComboBoxCountry.Name = "flexComboBoxCountry";
            this.flexComboBoxCountry.Size = new System.Drawing.Size(144, 21);
            this.flexComboBoxCountry.TabIndex = 36;
            this.flexComboBoxCountry.VerticalItemMargin = 0;
            this.flexComboBoxCountry.SelectedIndexChanged += new System.EventHandler(this.flexComboBoxCountry_SelectedIndexChanged);
            // 
            // lblCity
            // 
            this.lblCity.AutoSize = true;
            this.lblCity.BackColor = System.Drawing.Color.Transparent;
            this.lblCity.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCity.Location = new System.Drawing.Point(56, 96);
            this.lblCity.Name = "lblCity";
            this.lblCity.Size = new System.Drawing.Size(70, 17);
            this.lblCity.TabIndex = 35;
            this.lblCity.Text = GUIFuncLib.ActiveLang.getString(Common.SelectCity);
            this.lblCity.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblState
            // 
            this.lblState.AutoSize = true;
            this.lblState.BackColor = System.Drawing.Color.Transparent;
            this.lblState.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblState.Location = new System.Drawing.Point(56, 64);
            this.lblState.Name = "lblState";
            this.lblState.Size = new System.Drawing.Size(78, 17);
            this.lblState.TabIndex = 34;
            this.lblState.Text = GUIFuncLib.ActiveLang.getString(Common.SelectState);
            this.lblState.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCountry
            // 
            this.lblCountry.AutoSize = true;
            this.lblCountry.BackColor = System.Drawing.Color.Transparent;
            this.lblCountry.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCountry.Location = new System.Drawing.Point(56, 32);
            this.lblCountry.Name = "lblCountry";
            this.lblCountry.Size = new System.Drawing.Size(92, 17);
            this.lblCountry.TabIndex = 33;
            this.lblCountry.Text = GUIFuncLib.ActiveLang.getString(Common.SelectCountry);
            this.lblCountry.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // imgButtonCancel
            // 
            this.imgButtonCancel.AutoSize = false;
            this.imgButtonCancel.Caption = "Cancel";
            this.imgButtonCancel.CaptionAtBottom = false;
            this.imgButtonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.imgButtonCancel.ImageOff = null;
            this.imgButtonCancel.ImageOn = null;
            this.imgButtonCancel.Location = new System.Drawing.Point(296, 144);
            this.imgButtonCancel.Name = "imgButtonCancel";
            this.imgButtonCancel.ShowFocusRect = false;
            this.imgButtonCancel.Size = new System.Drawing.Size(80, 24);
            this.imgButtonCancel.TabIndex = 40;
            this.imgButtonCancel.Click += new System.EventHandler(this.imgButtonCancel_Click);
            this.imgButtonCancel.Load += new System.EventHandler(this.imgButtonCancel_Load);
            // 
            // imgButtonOk
            // 
            this.imgButtonOk.AutoSize = false;
            this.imgButtonOk.Caption = "Ok";
            this.imgButtonOk.CaptionAtBottom = false;
            this.imgButtonOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.imgButtonOk.ImageOff = null;
            this.imgButtonOk.ImageOn = null;
            this.imgButtonOk.Location = new System.Drawing.Point(200, 144);
            this.imgButtonOk.Name = "imgButtonOk";
            this.imgButtonOk.ShowFocusRect = false;
            this.imgButtonOk.Size = new System.Drawing.Size(80, 24);
            this.imgButtonOk.TabIndex = 39;
            this.imgButtonOk.Click += new System.EventHandler(this.imgButtonOk_Click);
            // 
            // FrmPopupLocationSearch
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(386, 176);
            this.Controls.Add(this.imgButtonCancel);
            this.Controls.Add(this.imgButtonOk);
            this.Controls.Add(this.flexComboBoxCity);
            this.Controls.Add(this.flexComboBoxState);
            this.Controls.Add(this.flexComboBoxCountry);
            this.Controls.Add(this.lblCity);
            this.Controls.Add(this.lblState);
            this.Controls.Add(this.lblCountry);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "FrmPopupLocationSearch";
            this.Text = "FrmPopupLocationSearch";
            this.ResumeLayout(false);

        }

        #endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void imgButtonCancel_Click(object sender, System.EventArgs e)
        {
            // Sets Cancel explicitly before closing, so SearchResult is not to be trusted even if
            // an earlier OK had filled it.
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void imgButtonCancel_Load(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Runs the search synchronously on the UI thread and then sets OK, which closes the modal
        /// dialog; the wait cursor is not reset here.
        /// </summary>
        private void imgButtonOk_Click(object sender, System.EventArgs e)
        {
            try
            {
                System.Windows.Forms.Application.DoEvents();
                this.Cursor = Cursors.WaitCursor;
                OnSearch();
                // Reached even when the search failed, because OnSearch catches and logs
                // everything inside its try.
                DialogResult = DialogResult.OK;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Builds the network-type filter, reads the three selected ids, runs one database query
        /// and converts its rows into the Network array returned by SearchResult.
        /// </summary>
        private void OnSearch()
        {
            string mdbName = "";
            string networkType = ((int)(m_netType)).ToString();

            // The toll-free modem type widens the filter to four enum values, producing text
            // shaped like " ( a,b,c,d )"; any other type gives " ( n ) " with its single numeric
            // value.
            if (m_netType == NetworkType.Phone_FAX_ToFreeCallModem)
                networkType = " ( " + ((int)(NetworkType.Phone_FAX_ToFreeCallModem)).ToString() + "," +
                    ((int)(NetworkType.Phone_FAX_ToFreeCallModem_Blocking)).ToString() + "," +
                    ((int)(NetworkType.Phone_FAX_ToFreeCallModem_NonBlocking)).ToString() +
                    "," + ((int)(NetworkType.Phone_FAX_ToFreeCallModem_Promotional)).ToString() +
                    " )";
            else
                networkType = " ( " + ((int)(m_netType)).ToString() + " ) ";
            // Locks the inputs and the OK button during the query; the finally re-enables all
            // three combos even if one was empty and disabled before.
            this.flexComboBoxCountry.Enabled = false;
            this.flexComboBoxState.Enabled = false;
            this.flexComboBoxCity.Enabled = false;
            this.imgButtonOk.Enabled = false;
            try
            {

                mdbName = DatabaseHelper.MdbFileName;


                // An id stays empty when its combo has no selection, and that empty string is
                // passed to the search as it is.
                string countryId = "";
                string stateId = "";
                string cityId = "";
                if (this.flexComboBoxCountry.SelectedItem != null)
                {
                    countryId = ((FlexListItem)this.flexComboBoxCountry.SelectedItem).ItemValue;
                    // The selected names are cached at search time, and the fill callbacks later
                    // compare and preselect them by text, not by id.
                    GUILocationDBPlugin.cacheCountry = ((FlexListItem)this.flexComboBoxCountry.SelectedItem).ItemText;
                }
                if (this.flexComboBoxState.SelectedItem != null)
                {
                    stateId = ((FlexListItem)this.flexComboBoxState.SelectedItem).ItemValue;
                    GUILocationDBPlugin.cacheState = ((FlexListItem)this.flexComboBoxState.SelectedItem).ItemText;
                }
                if (this.flexComboBoxCity.SelectedItem != null)
                {
                    cityId = ((FlexListItem)this.flexComboBoxCity.SelectedItem).ItemValue;
                    GUILocationDBPlugin.cacheCity = ((FlexListItem)this.flexComboBoxCity.SelectedItem).ItemText;
                }
                dvResults = dh.GetLocDbSearchResult(mdbName,
                     networkType, countryId, stateId, cityId);
                // The result replaces any earlier array, even with null when the query produced no
                // view.
                this.m_locaterNetwork = parseLocaterNetwork(dvResults);
                
            
            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
            finally
            {
                this.flexComboBoxCountry.Enabled = true;
                this.flexComboBoxState.Enabled = true;
                this.flexComboBoxCity.Enabled = true;
                this.imgButtonOk.Enabled = true;
            }

        }

        /// <summary>
        /// Returns one Network per row, in table order, or null when dvData is null or reading the
        /// rows fails.
        /// </summary>
        private Network[] parseLocaterNetwork(DataView dvData)
        {
            Network[] locaterNetwork = null;
            try
            {
                if (dvData!=null)
                {
                    DataRow drData;
                    // Reads dvData.Table rather than the view's own rows, so any sort or row
                    // filter set on the view does not apply here.
                    locaterNetwork = new Network[dvData.Table.Rows.Count];
                    for (int i = 0; i < dvData.Table.Rows.Count; i++)
                    {

                        drData = dvData.Table.Rows[i];
                        locaterNetwork[i] = fetchRow( drData);

                    }//end of for loop
                }

            }
            catch (System.Exception ex)
            {
                GUIFuncLib.ActiveBugsHandler.Log(ex, "CyreZo");
            }
            return locaterNetwork;
        }

        /// <summary>
        /// Maps one result row onto a Network; each column is copied inside its own try, so a
        /// missing or unreadable column leaves just that field unset.
        /// </summary>
        private Network fetchRow( DataRow drDetails)
		{
			Network locaterNetwork = null;
			string outPhone = "";
            string networkType = "";
            try
			{
                // All four toll-free modem variants produce a DialupNetwork, and every other type
                // produces a plain Network.
                if (m_netType == NetworkType.Phone_FAX_ToFreeCallModem ||
                    NetworkType.Phone_FAX_ToFreeCallModem_Promotional == m_netType ||
                    NetworkType.Phone_FAX_ToFreeCallModem_Blocking == m_netType ||
                    NetworkType.Phone_FAX_ToFreeCallModem_NonBlocking == m_netType)
                {
                    locaterNetwork = new DialupNetwork();
                }
                else
                {
                    locaterNetwork = new Network();
                }

                // The extension object is created first because each region below casts Extension
                // to NetworkExtension1 and writes one field into it.
                locaterNetwork.Extension = new NetworkExtension1();
                #region LOCATION NAME
                try
                {
                    ((NetworkExtension1)locaterNetwork.Extension).Parm1 = drDetails["strLocationName"].ToString();
                }
                catch
                {
                }
                #endregion

                #region LOCATION TYPE
                try
                {
                    ((NetworkExtension1)locaterNetwork.Extension).Parm2 = drDetails["strlocationtype"].ToString();
                }
                catch
                {
                }
                #endregion
                #region STREET NAME
                try
                {
                    ((NetworkExtension1)locaterNetwork.Extension).Parm3 = drDetails["strStreetName"].ToString();
                }
                catch
                {
                }
                #endregion
                #region  PROVIDER
                try
                {
                    ((NetworkExtension1)locaterNetwork.Extension).ServiceProvider= drDetails["strProvider"].ToString();
                }
                catch
                {
                }
                #endregion

                #region COUNTRY CODE
                try
                {
                    ((NetworkExtension1)locaterNetwork.Extension).CountryCode = drDetails["strCountry"].ToString();
                }
                catch
                {
                }
                #endregion
                #region AREA CODE
                try
                {
                    ((NetworkExtension1)locaterNetwork.Extension).AreaCode = drDetails["strAreaCode"].ToString();
                }
                catch
                {
                }
                #endregion
                #region PHONE TRY
                try
                {
                    string strProvName = "CTW Test DB.MDB";
                    outPhone = "";

                    if (strProvName.Trim().ToUpper() == "CTW TEST DB.MDB")
                    {
                        // Rows whose intNetworktype is "1" or "2" skip phone building entirely, so
                        // outPhone stays empty for them.
                        if (drDetails["intNetworktype"].ToString() != "2" &&
                            drDetails["intNetworktype"].ToString() != "1")
                        {
                            string strCountry = drDetails["strCountry"].ToString();
                            string strAreaCode = drDetails["strAreaCode"].ToString();
                            string currentSDR = "";
                            // Toll-free and all-cities rows are built from a dialing rule whenever
                            // an area code exists; rows with an empty area code keep the raw
                            // strPhone value.
                            if (drDetails["media"].ToString() == "TOLLFREE" || drDetails["media"].ToString() == "ALL_CITIES")
                            {
                                if (drDetails["strAreaCode"].ToString() != "")
                                {
                                    // Only US rows ask for an override rule; an empty override
                                    // (always the case for other countries) falls back to the
                                    // row's own SDR column.
                                    if (strCountry == "US")
                                        currentSDR = dh.ConvertOverRideDialingRule(strProvName, strCountry, strAreaCode);

                                    if (currentSDR != "")
                                        outPhone = ConvertCodeToPhone(currentSDR, drDetails["intTapiCode"].ToString(),
                                            drDetails["strAreaCode"].ToString(),
                                            drDetails["strPhone"].ToString()).Trim();
                                    else
                                        outPhone = ConvertCodeToPhone(drDetails["SDR"].ToString(), drDetails["intTapiCode"].ToString(),
                                            drDetails["strAreaCode"].ToString(),
                                            drDetails["strPhone"].ToString()).Trim();
                                }
                                else
                                    outPhone = drDetails["strPhone"].ToString();
                            }
                            else  //Local Numbers
                            {
                                // Local-number rows use a US override rule when one exists, and
                                // otherwise keep strPhone as it is; non-US local rows always keep
                                // strPhone.
                                if (strCountry == "US")
                                {
                                    currentSDR = dh.ConvertOverRideDialingRule(strProvName, strCountry, strAreaCode);
                                    if (currentSDR != "")
                                        outPhone = ConvertCodeToPhone(currentSDR, drDetails["intTapiCode"].ToString(),
                                            drDetails["strAreaCode"].ToString(),
                                            drDetails["strPhone"].ToString()).Trim();
                                    else
                                        outPhone = drDetails["strPhone"].ToString();
                                }
                                else
                                    outPhone = drDetails["strPhone"].ToString();
                            }
                        }
                    }
                    else
                        outPhone = drDetails["strPhone"].ToString();
                }
                catch
                {
                }
                #endregion
                #region NETWORK TYPE
                try
                {
                    // For the toll-free modem variants, the stored type collapses to the base
                    // Phone_FAX_ToFreeCallModem value whatever the row holds; other types take
                    // intNetworktype from the row.
                    if (m_netType == NetworkType.Phone_FAX_ToFreeCallModem ||
                        NetworkType.Phone_FAX_ToFreeCallModem_Promotional == m_netType ||
                        NetworkType.Phone_FAX_ToFreeCallModem_Blocking == m_netType ||
                        NetworkType.Phone_FAX_ToFreeCallModem_NonBlocking == m_netType)
                        networkType = ((int)NetworkType.Phone_FAX_ToFreeCallModem).ToString();
                    else
                        networkType = drDetails["intNetworktype"].ToString();
                }
                catch
                {
                    // A failed column read falls back to "0"; the parse in the finally then runs
                    // on whichever string was set.
                    networkType = "0";
                }
                finally
                {
                    // A non-numeric intNetworktype makes int.Parse throw here, which escapes to
                    // the outer catch and turns the whole row into an Invalid Network.
                    locaterNetwork.TypeOfNetwork = (NetworkType)int.Parse(networkType);
                }

                try
                {
                    // WiFi entries are named by their strSsid, and all others by the phone text
                    // built above, which may be empty.
                    if (locaterNetwork.TypeOfNetwork == NetworkType.WiFi)
                        ((NetworkExtension1)locaterNetwork.Extension).NetworkName = drDetails["strSsid"].ToString();
                    else
                        ((NetworkExtension1)locaterNetwork.Extension).NetworkName = outPhone;
                }
                catch
                {
                }
                #endregion
				#region PREFIX
			    
				try
				{
				    ((NetworkExtension1)locaterNetwork.Extension).Prefix = drDetails["strPrefix"].ToString();
				}
				catch
				{
				}
				#endregion
				#region SUFFIX
			    
				try
				{
				    ((NetworkExtension1)locaterNetwork.Extension).Suffix = drDetails["strSuffix"].ToString();
				}
				catch
				{
				}
				#endregion
				#region USERNAME
			    
				try
				{
				    ((NetworkExtension1)locaterNetwork.Extension).UserName = drDetails["strUsername"].ToString();
				}
				catch
				{
				}
				#endregion
				#region PASSWORD
			    
				try
				{
				    ((NetworkExtension1)locaterNetwork.Extension).PassWord = drDetails["strPassword"].ToString();
				}
				catch
				{
				}
				#endregion
			}
			catch
			{	
				// The outer catch discards the partly filled object and returns a plain Network
				// marked Invalid, so the caller still gets one array slot per row.
				locaterNetwork = new Network();
				locaterNetwork.TypeOfNetwork = NetworkType.Invalid;
			}

			return locaterNetwork;
			
		}


        #region CONVERT CODE TO PHONE
        /// <summary>
        /// Expands a dialing-rule string one character at a time; the caller passes intTapiCode as
        /// countryCode, together with the row's area code and phone.
        /// </summary>
        private string ConvertCodeToPhone(string code,
                                    string countryCode, string areaCode,
                                    string phone)
        {
            string result = "";
            // Splitting on an empty pattern yields each character as its own string, plus empty
            // strings at the ends, which the check below skips.
            foreach (string SDR_MACRO in System.Text.RegularExpressions.Regex.Split(code, ""))
            {
                if (SDR_MACRO == "")
                    continue;
                switch (SDR_MACRO)
                {
                    // Example: code "EFG" with countryCode "44", areaCode "20" and phone "7946"
                    // gives "44 20 7946"; the caller's Trim removes any trailing space.
                    case "E":
                        result += countryCode + " ";
                        break;
                    case "F":
                        result += areaCode + " ";
                        break;
                    case "G":
                        result += phone;
                        break;
                    case "?":
                    case "$":
                    case "@":
                    case "!":
                    // These punctuation characters, and a space, are copied with no separator
                    // added after them.
                    case ",":
                    case " ":
                        result += SDR_MACRO;
                        break;
                    // Any other character is copied followed by a space; for example, code "1FG"
                    // with areaCode "20" and phone "7946" gives "1 20 7946".
                    default:
                        result += SDR_MACRO + " ";
                        break;
                }
            }

            return result;
        }
        #endregion
    }
}
