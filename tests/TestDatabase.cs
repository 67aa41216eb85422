using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace LocationDB.Tests
{
	/// <summary>
	/// Location databases that the tests make in the plug-in's folder: the schema the plug-in ships,
	/// and the rows a test gives.
	/// </summary>
	public static class TestDatabase
	{
		public static readonly string Folder = Path.Combine(Application.StartupPath, "GUIPlugins", "LocationDB");

		/// <summary>
		/// A database of every table type's data: the US with states, Germany without; dial-up, toll-free,
		/// all-cities, WLAN and broadband rows of three providers, and one US dialing rule.
		/// </summary>
		public const string SampleRows = @"
INSERT INTO z_Country VALUES (1,'United States','US','1','EFG'), (2,'Germany','DE','49','0FG');
INSERT INTO z_State VALUES (1,'New York',1), (2,'California',1);
INSERT INTO z_City VALUES (1,'New York City','US',1,1), (2,'Los Angeles','US',2,1), (3,'Berlin','DE',NULL,2), (4,'Munich','DE',NULL,2);
INSERT INTO z_LocationType VALUES (1,'Hotel'), (2,'Airport');
INSERT INTO z_Location (pop,strLocationName,intNetworkType,intLocationCountryId,intLocationStateId,intLocationCityId,intLocationType,bitAllCities,strAreaCode,strPhone,strProvider,media,strSSID,strAddress,strUserName,strPassword) VALUES
 (1,'Hilton Midtown',1,1,1,1,1,0,'','','AirNet','','AIRNET-NY','1335 Sixth Avenue','air','secret'),
 (2,'NYC Dial',0,1,1,1,NULL,0,'212','5550100','DialCo','MODEM',NULL,'','dial','pw'),
 (3,'US Tollfree',0,1,1,1,NULL,1,'800','5550199','DialCo','TOLLFREE',NULL,'','dial','pw'),
 (4,'LAX Airport',1,1,2,2,2,0,'','','AirNet','','AIRNET-LAX','1 World Way','air','secret'),
 (5,'Berlin Dial',0,2,NULL,3,NULL,0,'30','1234567','DialCo','ALL_CITIES',NULL,'','dial','pw'),
 (6,'Berlin Broadband Hotel',2,2,NULL,3,1,0,'','','NetBerlin','',NULL,'Unter den Linden 77','net','pw');
INSERT INTO TAPI_State VALUES ('US','212','9,EFG');";

		/// <summary>
		/// Empties the plug-in's folder.
		/// </summary>
		public static void Reset()
		{
			Directory.CreateDirectory(Folder);
			foreach (string file in Directory.GetFiles(Folder))
				File.Delete(file);
		}

		public static string Create(string fileName, string rows)
		{
			string path = Path.Combine(Folder, fileName);
			Execute(path, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocationDB.sql")) + rows);
			return path;
		}

		public static void Execute(string path, string sql)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(sql, connection))
					command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The location names of the view's rows, sorted.
		/// </summary>
		public static string[] Names(DataView view)
		{
			return view.Cast<DataRowView>().Select(row => row["strLocationName"].ToString()).OrderBy(name => name).ToArray();
		}

		public static DataTable Query(string path, string sql)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
			using (SqliteDataAdapter adapter = new SqliteDataAdapter(sql, connection))
			{
				DataTable table = new DataTable();
				adapter.Fill(table);
				return table;
			}
		}
	}
}
