/*
 * Checks that location tables survive being saved to and loaded from .wdb files, that WDBHelper
 * lists those files and collects their unique values, that its searches filter rows, and that set
 * security keys encrypt what is saved. Each test calls TestDatabase.Reset first and then writes
 * its own file, so no test depends on files another test left behind. WDBHelper.WDBFileName has to
 * be set before getWiFiValues is called, because that call fills the shared WDBHelper.WiFiValues
 * from the named file.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using CyreZo;
using Xunit;

namespace LocationDB.Tests
{
	/// <summary>
	/// Location tables kept in .wdb files.
	/// </summary>
	public class WdbTests
	{
		/// <summary>
		/// Three WiFi rows (type 1) and one dial-up row (type 0). The German rows have an empty
		/// state, the dial row has a null address, apostrophes test quoting, and the cafe name
		/// holds %, [, ] and * so that searches must treat them as plain text.
		/// </summary>
		public static DataTable Locations()
		{
			DataTable table = new DataTable("WiFi");
			table.Columns.Add("intNetworkType", typeof(int));
			foreach (string column in "strCountryName strCountry strState strCity strLocationName strAddress strLocationType strProvider".Split(' '))
				table.Columns.Add(column, typeof(string));
			table.Rows.Add(1, "United States", "US", "NY", "New York", "Hilton Midtown", "1335 Sixth Ave", "Hotel", "AirNet");
			table.Rows.Add(1, "United States", "US", "IL", "Chicago", "O'Hare Lounge", "10000 W O'Hare Ave", "Airport", "AirNet");
			table.Rows.Add(1, "Germany", "DE", "", "Berlin", "Cafe 50% [off]*", "Unter den Linden", "Cafe", "ZoneNet");
			table.Rows.Add(0, "Germany", "DE", "", "Berlin", "Berlin Dial", DBNull.Value, "", "DialCo");
			return table;
		}

		private static string WriteWdb(string name, DataTable table)
		{
			string path = Path.Combine(TestDatabase.Folder, name);
			LocDbBinaryDataTable.Save(LocDbBinaryDataTable.getBinaryDataTable(table), path, true);
			return path;
		}

		[Fact]
		public void ABinaryTableSavedAndLoadedKeepsColumnsTypesAndRows()
		{
			TestDatabase.Reset();
			DataTable table = Locations();
			BinaryDataTable loaded = LocDbBinaryDataTable.Load(WriteWdb("Saved.wdb", table), true);

			// The loaded object must keep the columns' names, types and order, and every row's
			// values in order.
			Assert.IsType<LocDbBinaryDataTable>(loaded);
			Assert.Equal(table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ":" + c.DataType), loaded.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ":" + c.DataType));
			Assert.Equal(table.Rows.Cast<DataRow>().Select(r => r.ItemArray), loaded.Rows.Cast<DataRow>().Select(r => r.ItemArray));
			Assert.Throws<ApplicationException>(() => LocDbBinaryDataTable.Load(Path.Combine(TestDatabase.Folder, "missing.wdb"), true));

			// A file that holds a serialized Hashtable instead of a table must fail with an
			// ApplicationException that carries the SerializationException.
			string other = Path.Combine(TestDatabase.Folder, "Other.wdb");
			using (FileStream file = File.Create(other))
				new BinaryFormatter().Serialize(file, new Hashtable());
			ApplicationException refused = Assert.Throws<ApplicationException>(() => LocDbBinaryDataTable.Load(other, false));
			Assert.IsType<SerializationException>(refused.InnerException);
		}

		[Fact]
		public void ListedFileLoadsItsUniqueValuesAndFilters()
		{
			TestDatabase.Reset();
			WriteWdb("Hotspots.wdb", Locations());
			// The empty .mdb file must be skipped, so the only provider found maps "Hotspots" to
			// "Hotspots.wdb".
			File.WriteAllText(Path.Combine(TestDatabase.Folder, "Other.mdb"), "");
			Hashtable providers = WDBHelper.Instance.getDatabaseProviders();
			Assert.Equal("Hotspots.wdb", Assert.Single(providers.Cast<DictionaryEntry>()).Value);

			WDBHelper.WDBFileName = (string)providers["Hotspots"];
			Stopwatch watch = Stopwatch.StartNew();
			WDBHelper.Instance.getWiFiValues();
			// The call may return before the values are ready, so the assertions below wait up to
			// one second for them to fill.
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5), "getWiFiValues waited " + watch.Elapsed);
			SpinWait.SpinUntil(() => WDBHelper.WiFiValues.LocationTypes.Count > 0 && WDBHelper.WiFiValues.Providers.Count > 0 && WDBHelper.WiFiValues.Countries.Count > 0, 1000);
			LocDbUniqueValuesType values = WDBHelper.WiFiValues;
			// States are keyed "state-country". Cities are keyed "city-state", but they fall back
			// to the country when the state is empty: Berlin becomes "Berlin-DE", while Chicago
			// becomes "Chicago-IL".
			Assert.Equal(new[] { "IL-US", "NY-US" }, values.States.Keys.Cast<string>().OrderBy(k => k));
			Assert.Equal(new[] { "Berlin-DE", "Chicago-IL", "New York-NY" }, values.Cities.Keys.Cast<string>().OrderBy(k => k));
			Assert.Equal(new[] { "Germany-DE", "United States-US" }, values.Countries.Keys.Cast<string>().OrderBy(k => k));
			Assert.Equal(new[] { "AirNet-US", "DialCo-DE", "ZoneNet-DE" }, values.Providers.Keys.Cast<string>().OrderBy(k => k));
			Assert.Equal(4, values.Locations.Count);
			Assert.Equal(new[] { "Airport-Airport", "Cafe-Cafe", "Hotel-Hotel" }, values.LocationTypes.Keys.Cast<string>().OrderBy(k => k));

			WDBHelper wdb = WDBHelper.Instance;
			// Arguments are file, network type, country, state, city, search text and location
			// type, and an empty string applies no filter. The search text matches the address
			// ("Sixth") or the name ("%"), taken literally.
			Assert.Equal(new[] { "Cafe 50% [off]*" }, TestDatabase.Names(wdb.GetLocDbSearchResult("Hotspots.wdb", "1", "Germany", "", "Berlin", "", "")));
			Assert.Equal(new[] { "Hilton Midtown" }, TestDatabase.Names(wdb.GetLocDbSearchResult("Hotspots.wdb", "", "", "NY", "", "", "Hotel")));
			Assert.Equal(new[] { "Hilton Midtown" }, TestDatabase.Names(wdb.GetLocDbSearchResult("Hotspots.wdb", "", "", "", "", "Sixth", "")));
			Assert.Equal(new[] { "O'Hare Lounge" }, TestDatabase.Names(wdb.GetLocDbSearchResult("Hotspots.wdb", "1", "United States", "", "", "O'Hare", "Airport")));
			Assert.Equal(new[] { "Cafe 50% [off]*" }, TestDatabase.Names(wdb.GetLocDbSearchResult("Hotspots.wdb", "", "", "", "", "%", "")));
			Assert.Equal(new[] { "Cafe 50% [off]*" }, TestDatabase.Names(wdb.GetLocDbSearchResult("Hotspots.wdb", "", "", "", "", "[off]*", "")));
			// No row matches, because the only dial-up row is in Germany.
			Assert.Empty(TestDatabase.Names(wdb.GetLocDbSearchResult("Hotspots.wdb", "0", "United States", "", "", "", "")));
		}

		[Fact]
		public void SecurityKeysNeedALongEnoughVectorAndEncryptWhatIsSaved()
		{
			TestDatabase.Reset();
			// The 16-character vector is accepted, whereas the 10-character one below is refused
			// with "Unable to generate keys.".
			LocDbBinaryDataTable.initSecurity("0123456789abcdef", "salt value", "source");
			string path = WriteWdb("Secret.wdb", Locations());
			// The saved bytes must not contain a name in plain text, yet loading must still return
			// all four rows.
			Assert.DoesNotContain("Hilton Midtown", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(path)));
			Assert.Equal(new[] { "Berlin Dial", "Cafe 50% [off]*", "Hilton Midtown", "O'Hare Lounge" }, TestDatabase.Names(LocDbBinaryDataTable.Load(path, true).DefaultView));
			ApplicationException tooShort = Assert.Throws<ApplicationException>(() => LocDbBinaryDataTable.initSecurity("0123456789", "salt value", "source"));
			Assert.Equal("Unable to generate keys.", tooShort.Message);
		}
	}
}
