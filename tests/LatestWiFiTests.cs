/*
 * Writes a tab-separated file whose header line gives column names, with ":int" after a name to
 * give that column a type. A TDS server is started to serve those rows, and the static connection
 * string is pointed at its port. The latest WiFi table is then read, saved as a binary .wdb file,
 * loaded by WDBHelper, and searched by country. After the server stops, the same read must fail
 * with a fixed message.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using CyreZo;
using SqlServerStandIn;
using Xunit;

namespace LocationDB.Tests
{
	public class LatestWiFiTests
	{
		[Fact]
		public void LatestWiFiLocationsComeFromTheServerAndAreFoundAfterSaveAndLoad()
		{
			TestDatabase.Reset();
			string data = Path.Combine(TestDatabase.Folder, "wifi.tsv");
			File.WriteAllLines(data, new[]
			{
				"intNetworkType:int\tstrCountryName\tstrCountry\tstrState\tstrCity\tstrLocationName\tstrAddress\tstrLocationType\tstrProvider",
				"1\tGermany\tDE\t\tBerlin\tCafe Einstein\tUnter den Linden 42\tCafe\tAirNet",
				"1\tUnited States\tUS\tNY\tNew York\tHilton Midtown\t1335 Sixth Ave\tHotel\tAirNet",
				"\tGermany\tDE\t\tMunich\tAirport Lounge\t\tAirport\tZoneNet",
			});
			TdsServer server = new TdsServer(0, data);
			server.Start();
			// With pooling off, every call opens a new connection, so the read after Stop cannot
			// reuse an old connection.
			string connection = "Data Source=127.0.0.1," + server.Port + ";User ID=sa;Password=stand-in;Pooling=false;Connect Timeout=3";
			try
			{
				LocDbBinaryDataTable.DBConString = connection;
				DataTable latest = LocDbBinaryDataTable.getLatestWiFiDB();
				Assert.Equal(typeof(int), latest.Columns["intNetworkType"].DataType);
				Assert.Equal(new[] { "Cafe Einstein", "Hilton Midtown", "Airport Lounge" }, latest.Rows.Cast<DataRow>().Select(r => r["strLocationName"]));
				// The third data row has an empty cell in the int column, and that cell is read as
				// DBNull.
				Assert.Equal(DBNull.Value, latest.Rows[2]["intNetworkType"]);

				LocDbBinaryDataTable.Save(LocDbBinaryDataTable.getBinaryDataTable(latest), Path.Combine(TestDatabase.Folder, "Latest.wdb"), true);
				// WDBHelper takes the file name from this static field, so it must be set before
				// getWiFiValues loads the file.
				WDBHelper.WDBFileName = "Latest.wdb";
				WDBHelper.Instance.getWiFiValues();
				DataView germany = WDBHelper.Instance.GetLocDbSearchResult("Latest.wdb", "", "Germany", "", "", "", "");
				Assert.Equal(new[] { "Airport Lounge", "Cafe Einstein" }, TestDatabase.Names(germany));
			}
			finally
			{
				server.Stop();
			}

			ApplicationException refused = Assert.Throws<ApplicationException>(() => LocDbBinaryDataTable.getLatestWiFiDB());
			Assert.Equal("Unable to retrieve latest wifi database.", refused.Message);
		}
	}
}
