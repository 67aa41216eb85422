/*
 * Checks the DatabaseHelper singleton against Access files that each test builds from scratch in
 * TestDatabase.Folder. xUnit constructs the class again for every test, so the constructor wipes
 * the folder and writes the sample database before any assertion runs. The singleton keeps
 * TypeOfTable and ErrorMessage between calls, so each test reads those properties right after the
 * call that sets them. The tests cover the pick lists, the table-type rule, every search overload,
 * logged failures, lists merged over all database files, dialing rules, profile import and saving.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyreZo;
using CyreZo.Locator;
using Xunit;

namespace LocationDB.Tests
{
	public class DatabaseHelperTests
	{
		/// <summary>
		/// One shared instance serves every test, so state left by one call is still there for the
		/// next. The assembly turns off test parallelization, which stops two tests from using the
		/// instance at the same time.
		/// </summary>
		private readonly DatabaseHelper dh = DatabaseHelper.Instance;
		private readonly string db;

		public DatabaseHelperTests()
		{
			// Reset runs before Create so the folder holds only this test's files. The
			// cross-database test depends on this: it expects exactly three file names.
			TestDatabase.Reset();
			db = TestDatabase.Create("CTW Test DB.mdb", TestDatabase.SampleRows);
		}

		/// <summary>
		/// Returns the column's values as strings in the table's own row order, so an assertion on
		/// the result also checks ordering. A DBNull value becomes an empty string.
		/// </summary>
		private static string[] Column(DataTable table, string column)
		{
			return table.Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();
		}

		[Fact]
		public void ListsComeFromTheChosenDatabase()
		{
			Assert.Equal(new[] { "Germany", "United States" }, Column(dh.GetUniqueCountries(db, "").Tables[0], "strCountryName"));
			// The argument "1" is the id of the United States row. The two states it returns come
			// back in name order.
			Assert.Equal(new[] { "California", "New York" }, Column(dh.GetUniqueStates(db, "1").Tables[0], "strStateName"));
			Assert.Equal(new[] { "New York City" }, Column(dh.GetUniqueCities(db, "1", "1").Tables[0], "strCityName"));
			// The empty state id applies no state filter, and "2" selects Germany. Germany is
			// country id 2, as the Potsdam import further down confirms.
			Assert.Equal(new[] { "Berlin", "Munich" }, Column(dh.GetUniqueCities(db, "", "2").Tables[0], "strCityName"));
			Assert.Equal(new[] { "Airport", "Hotel" }, Column(dh.GetUniqueLocationTypes(db, "").Tables[0], "strLocationType"));
			// The sample database has names at the country, state and city levels, so the calls
			// above leave this type set.
			Assert.Equal(TableType.CountryStateCity, dh.TypeOfTable);
		}

		[Fact]
		public void TableTypeFollowsThePlaceLevelsThatHoldNames()
		{
			// This database has names only at the country level. Each check below repeats
			// GetUniqueCountries so that TypeOfTable reflects the rows just added.
			string countryOnly = TestDatabase.Create("Countries.mdb", "INSERT INTO z_Country VALUES (1,'France','FR','33','EFG');");
			dh.GetUniqueCountries(countryOnly, "");
			Assert.Equal(TableType.Country, dh.TypeOfTable);

			// A city name in tblStandard counts as the city level.
			TestDatabase.Execute(countryOnly, "INSERT INTO tblStandard (strCity) VALUES ('Paris');");
			dh.GetUniqueCountries(countryOnly, "");
			Assert.Equal(TableType.CountryCity, dh.TypeOfTable);

			// After a state row is added, the result is CountryState even though a city still
			// exists, so the state level takes precedence over the city level.
			TestDatabase.Execute(countryOnly, "INSERT INTO z_State VALUES (1,'Alsace',1);");
			dh.GetUniqueCountries(countryOnly, "");
			Assert.Equal(TableType.CountryState, dh.TypeOfTable);
		}

		[Fact]
		public void PopupSearchFindsThePlaceAndTheAllCitiesNumbersOfItsCountry()
		{
			// Spaces inside the network-type list are accepted. The search returns the city's own
			// location and also the country-wide number. The first row carries the city name and
			// the sample's SDR value.
			DataView found = dh.GetLocDbSearchResult(db, " ( 0 ) ", "1", "1", "1");
			Assert.Equal(new[] { "NYC Dial", "US Tollfree" }, TestDatabase.Names(found));
			Assert.Equal("New York City", found[0]["strCityName"]);
			Assert.Equal("EFG", found[0]["SDR"]);
		}

		[Fact]
		public void WizardSearchJoinsFreeTextWordsWithAndOrOrAndKeepsTheFirstRows()
		{
			// The operator is still recognised with surrounding spaces (" AND ") and in lower case
			// ("or"). With AND, only a row that matches both words is returned.
			DataView both = dh.GetLocDbSearchResult(db, "(0,1,2)", "", "", "", "Berlin Hotel", " AND ", 20);
			Assert.Equal(new[] { "Berlin Broadband Hotel" }, TestDatabase.Names(both));

			DataView either = dh.GetLocDbSearchResult(db, "(0,1,2)", "", "", "", "Berlin Hotel", "or", 20);
			Assert.Equal(new[] { "Berlin Broadband Hotel", "Berlin Dial", "Hilton Midtown" }, TestDatabase.Names(either));

			// A limit of 2 keeps two of the three OR matches. The assertion reads first.Table
			// rather than the view, so it checks the order rows were kept in, not a sorted order.
			DataView first = dh.GetLocDbSearchResult(db, "(0,1,2)", "", "", "", "Berlin Hotel", "or", 2);
			Assert.Equal(new[] { "Hilton Midtown", "Berlin Dial" }, Column(first.Table, "strLocationName"));
		}

		[Fact]
		public void FullSearchCountsProvidersAndNetworkTypesAndNarrowsByProvider()
		{
			// Each call below overwrites both views through ref. Only the call just before the
			// count checks is the one those checks read.
			DataView dvNode = null, dvNetworkNode = null;
			DataView hotel = dh.GetLocDbSearchResult(db, "1", "1", "", "", "Hilton", "1", "", ref dvNode, ref dvNetworkNode, "AND");
			Assert.Equal(new[] { "Hilton Midtown" }, TestDatabase.Names(hotel));
			// The same name search finds nothing when "2" is passed where the first call passed
			// "1".
			Assert.Empty(TestDatabase.Names(dh.GetLocDbSearchResult(db, "", "", "", "", "Hilton", "2", "", ref dvNode, ref dvNetworkNode, "AND")));
			// A comma between the words works the same as a space.
			Assert.Equal(new[] { "Berlin Broadband Hotel", "Berlin Dial", "Hilton Midtown" }, TestDatabase.Names(dh.GetLocDbSearchResult(db, "", "", "", "", "", "", "Berlin, Hotel", ref dvNode, ref dvNetworkNode, "OR")));
			// With "1" in the third argument, the OR matches are narrowed to the single row in
			// that place.
			Assert.Equal(new[] { "Hilton Midtown" }, TestDatabase.Names(dh.GetLocDbSearchResult(db, "", "1", "", "", "", "", "Berlin Hotel", ref dvNode, ref dvNetworkNode, "OR")));

			DataView found = dh.GetLocDbSearchResult(db, "", "1", "", "", "", "", "", ref dvNode, ref dvNetworkNode, "AND");
			// Four rows are found. The provider view then counts two rows for each of the two
			// providers, and the network-type view counts two rows for each of types 0 and 1.
			Assert.Equal(4, found.Count);
			Assert.Equal(new[] { "AirNet:2", "DialCo:2" }, dvNode.Table.Rows.Cast<DataRow>().Select(r => r["strProvider"] + ":" + r["toProvider"]).OrderBy(v => v).ToArray());
			Assert.Equal(new[] { "0:2", "1:2" }, dvNetworkNode.Table.Rows.Cast<DataRow>().Select(r => r["intNetworktype"] + ":" + r["totNetworktype"]).OrderBy(v => v).ToArray());

			// The node text is a provider name followed by its count in parentheses, the way the
			// search window labels it. The result narrows the earlier view to that provider's two
			// rows.
			DataView airNet = dh.GetLocDbSearchResult(found, new TreeNode("AirNet (2)"));
			Assert.Equal(new[] { "Hilton Midtown", "LAX Airport" }, TestDatabase.Names(airNet));

			// The V2 overload, given the type list "(0,1)", finds the same four rows.
			DataView v2 = dh.GetLocDbSearchResultV2(db, "(0,1)", "1", "", "", "", "", "", ref dvNode, ref dvNetworkNode, "AND");
			Assert.Equal(4, v2.Count);
		}

		[Fact]
		public void ABadIdOrOperatorOrAMissingFileIsLoggedAndGivesNoResult()
		{
			StringWriter log = new StringWriter();
			// Log output is captured by swapping the handler's writer. The finally block restores
			// Console.Error so later tests do not write into this StringWriter.
			CyreZo.BugsHandler.Instance.Writer = log;
			try
			{
				DataView dvNode = null, dvNetworkNode = null;
				// A non-numeric id does not throw. The search returns null and the FormatException
				// is written to the log.
				Assert.Null(dh.GetLocDbSearchResult(db, "(0)", "abc", "", ""));
				Assert.Contains("FormatException", log.ToString());
				Assert.Null(dh.GetLocDbSearchResult(db, "", " ", "", "", "", "", "", ref dvNode, ref dvNetworkNode, "AND"));
				// An operator other than AND or OR gives null, and the log entry names
				// sqlOperator.
				Assert.Null(dh.GetLocDbSearchResult(db, "", "", "", "", "", "", "Berlin Hotel", ref dvNode, ref dvNetworkNode, "XOR"));
				Assert.Contains("sqlOperator", log.ToString());
				Assert.Null(dh.GetLocDbSearchResult(Path.Combine(TestDatabase.Folder, "missing.mdb"), "(0)", "1", "", "", "", "AND", 0));
				// Searching a missing file returns null and does not create the file.
				Assert.False(File.Exists(Path.Combine(TestDatabase.Folder, "missing.mdb")));
			}
			finally
			{
				CyreZo.BugsHandler.Instance.Writer = Console.Error;
			}
		}

		[Fact]
		public void ProvidersAndAccessPointsOfAllDatabasesComeOnceEach()
		{
			// This file repeats one provider from the sample and adds a new one. IPass.mdb below
			// stores the same access point twice.
			TestDatabase.Create("Other.mdb", "INSERT INTO z_Location (pop,strProvider,strSSID) VALUES (1,'AirNet','AIRNET-NY'), (2,'ZoneNet','ZONE-1');");
			// The file that GetUniqueGISAccessPoint names.
			TestDatabase.Create("IPass.mdb", "INSERT INTO z_Location (pop,strProvider,strSSID) VALUES (1,'AirNet','B-SSID'), (2,'AirNet','A-SSID'), (3,'AirNet','A-SSID');");
			GUILocationDBPlugin plugin = new GUILocationDBPlugin();

			DataSet providers = (DataSet)plugin.PerformAct(100, new object[] { "GETSERVICEPROVIDER" })[0];
			// The plug-in command and the direct call both merge providers from every file in the
			// folder, and each name appears once.
			Assert.Equal(new[] { "AirNet", "DialCo", "NetBerlin", "ZoneNet" }, Column(providers.Tables[0], "strProvider").OrderBy(v => v));
			DataSet unique = (DataSet)dh.GetUniqueServiceProviders()[0];
			Assert.Equal(new[] { "AirNet", "DialCo", "NetBerlin", "ZoneNet" }, Column(unique.Tables[0], "strProvider").OrderBy(v => v));

			DataSet accessPoints = (DataSet)plugin.PerformAct(100, new object[] { "GETGISACCESSPOINT" })[0];
			// An ordinal sort compares character codes: '-' (45) is lower than 'I' (73), so
			// "A-SSID" comes before "AIRNET-LAX". This order does not depend on how a culture
			// treats hyphens.
			Assert.Equal(new[] { "A-SSID", "AIRNET-LAX", "AIRNET-NY", "B-SSID", "ZONE-1" }, Column(accessPoints.Tables[0], "strSSID").OrderBy(v => v, StringComparer.Ordinal));
			DataSet gis = (DataSet)dh.GetUniqueGISAccessPoint()[0];
			// Only IPass.mdb is read here. Its three rows reduce to two, which come back in name
			// order even though B-SSID was inserted first.
			Assert.Equal(new[] { "A-SSID", "B-SSID" }, Column(gis.Tables[0], "strSSID"));

			Hashtable databases = dh.getDatabaseProviders();
			// Each key is a file name without its extension, and each value is the file name with
			// its extension.
			Assert.Equal(new[] { "CTW Test DB", "IPass", "Other" }, databases.Keys.Cast<string>().OrderBy(v => v, StringComparer.Ordinal));
			Assert.Equal("Other.mdb", databases["Other"]);
			Assert.Contains(Path.GetFileName(dh.GetFirstDatabaseInFolder()), databases.Values.Cast<string>());
		}

		[Fact]
		public void DialingRulesBuildTollFreeAndAllCitiesNumbers()
		{
			Assert.Equal("9,EFG", dh.ConvertOverRideDialingRule("CTW Test DB.mdb", "US", "212"));
			// When no override rule matches the area code, the result is an empty string.
			Assert.Equal("", dh.ConvertOverRideDialingRule("CTW Test DB.mdb", "US", "999"));

			// NetworkParser reads the US override rules from the file it names.
			TestDatabase.Create("IPASS.MDB", "INSERT INTO TAPI_State VALUES ('US','800','EFG');");
			Network[] networks = new NetworkParser().parseLocaterNetwork(dh.GetLocDbSearchResult(db, "(0)", "", "", ""));
			string[] names = networks.Select(n => ((NetworkExtension1)n.Extension).NetworkName).OrderBy(v => v).ToArray();
			// The three names are composed in different ways. The country-wide number has country
			// and area codes, the Berlin number has a leading digit before its area code, and one
			// number is the bare phone.
			Assert.Equal(new[] { "0 30 1234567", "1 800 5550199", "5550100" }, names);
			Assert.All(networks, n => Assert.Equal(NetworkType.Dialup, n.TypeOfNetwork));
		}

		[Fact]
		public void NewDialupProfilesBecomeLocationsAndTheirCities()
		{
			ArrayList profiles = new ArrayList();
			DialupProfile potsdam = new DialupProfile();
			potsdam.Name = "GER-Potsdam";
			potsdam.CountryCode = "49";
			potsdam.AreaCode = "331";
			potsdam.DialupInformation.Phone = "5551111";
			profiles.Add(potsdam);
			DialupProfile known = new DialupProfile();
			known.Name = "NYC Dial";
			known.CountryCode = "1";
			known.AreaCode = "212";
			// This profile matches an existing location, so importing it must not add a second
			// row.
			profiles.Add(known);

			new GUILocationDBPlugin().PerformAct(100, new object[] { "UPDATEPROFILEDATA", profiles });

			DataTable city = TestDatabase.Query(db, "select intCityId, intCityCountryId, strCountryCode from z_City where strCityName='Potsdam'");
			// The new city is stored under Germany's id 2 with code DE. Both values are derived
			// from the profile's country code "49".
			Assert.Equal("2 DE", city.Rows[0]["intCityCountryId"] + " " + city.Rows[0]["strCountryCode"]);
			DataTable added = TestDatabase.Query(db, "select * from z_Location where strLocationName='GER-Potsdam'");
			Assert.Equal(1, added.Rows.Count);
			// These are the values the import writes for a new dial-up location. Integer columns
			// come back as long, so the expected values are written 7L, 4L and 2L.
			Assert.Equal(new object[] { 7L, 4L, city.Rows[0]["intCityId"], 2L, "331", "5551111", "MODEM" },
				new[] { "pop", "intNetworkType", "intLocationCityId", "intLocationCountryId", "strAreaCode", "strPhone", "media" }.Select(c => added.Rows[0][c]).ToArray());
			Assert.Single(TestDatabase.Query(db, "select pop from z_Location where strLocationName='NYC Dial'").Rows.Cast<DataRow>());
		}

		[Fact]
		public void SavedUniqueValuesLandInTheStandardTable()
		{
			DataTable rows = new DataTable();
			foreach (string column in "intLocationId strLocationName intNetworktype strStreetName strAddress strAdditionalAddress strCity strState strAreaCode strCountry strLocationType SSID strUserName strPassword strPhone strScript strPrefix strSuffix VPNprofile strZipCode strPrice strCoverage strProvider strCountryName".Split(' '))
				rows.Columns.Add(column, typeof(string));
			DataRow row = rows.NewRow();
			foreach (DataColumn column in rows.Columns)
				row[column] = column.ColumnName == "intLocationId" || column.ColumnName == "intNetworktype" ? "1" : column.ColumnName + "-value";
			rows.Rows.Add(row);

			// GetLocDbUniqueValues runs before every SaveDataTable and names the file that the
			// save writes into.
			dh.GetLocDbUniqueValues("CTW Test DB.mdb");
			dh.SaveDataTable(rows);

			DataTable saved = TestDatabase.Query(db, "select * from tblStandard");
			Assert.Single(saved.Rows.Cast<DataRow>());
			// The string "1" is stored as a number.
			Assert.Equal(1L, saved.Rows[0]["intNetworktype"]);
			Assert.Equal("strCity-value", saved.Rows[0]["strCity"]);
			Assert.Equal("strCountryName-value", saved.Rows[0]["strCountryName"]);
			// After a successful save the connection is closed and no error message is left.
			Assert.False(DatabaseHelper.IsOpen);
			Assert.Null(dh.ErrorMessage);

			rows.Columns.Remove("strCountryName");
			dh.GetLocDbUniqueValues("CTW Test DB.mdb");
			dh.SaveDataTable(rows);
			// When a column is missing, the save reports the column's name in ErrorMessage and
			// adds no row, so the table still holds the single row from before.
			Assert.Contains("strCountryName", dh.ErrorMessage);
			Assert.Single(TestDatabase.Query(db, "select * from tblStandard").Rows.Cast<DataRow>());
		}
	}
}
