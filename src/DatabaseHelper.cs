/*
 * Reads and writes location data held in Access .mdb files through the Jet OLE DB provider, for a
 * folder under the application startup path. One instance, built by the static constructor, shares
 * a single connection and two data adapters kept in static fields. Open points that connection at
 * a file, records the file name, sets bOpen and detects the table layout; Close clears the flag
 * and name. Search methods build WHERE clauses with positional ? placeholders plus a matching
 * parameter list, pick a join shape from the detected layout, and fill read-only DataViews. Other
 * methods merge distinct values across every file on short-lived local connections, fill lookup
 * lists, and insert dial-up profiles and cities with max-plus-one ids.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Text;
using BugsHandler;
using CommonInterfaces;
using GUIFuncLib;



namespace CyreZo
{
	/// <summary>
	/// Helper class for database connection. 
	/// Use this class for insert, update, delete, select functions.
	/// This class is implemented in Singleton pattern to maintain connection with database
	/// and reuse that connection until the connection is explicitly closed.
	/// </summary>
	public class DatabaseHelper
	{
		#region For inserting Tapi Dialups
		/// <summary>
		/// Maps each .mdb file name, minus its last four characters, to the full file name, so
		/// "Main.mdb" becomes key "Main" with value "Main.mdb". Returns null when the root folder
		/// is missing and an empty table when it has no .mdb files. Directory.GetFiles runs again
		/// for the loop test and for each item, so the folder is rescanned on every step. Any
		/// exception is logged and the table as filled so far is returned.
		/// </summary>
		public Hashtable getDatabaseProviders()
		{
			Hashtable databases=null;
			try
			{
				if(Directory.Exists(m_rootPath))
				{
					databases=new Hashtable();
					for(int i=0;i<Directory.GetFiles(m_rootPath,"*.mdb").Length;i++)
					{
						FileInfo databasefile=new FileInfo(Directory.GetFiles(m_rootPath,"*.mdb")[i].ToString());
						databases.Add(databasefile.Name.Substring(0,databasefile.Name.Length-4),databasefile.Name);
					}
				}
			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(exp,"CyreZo");
			}
			return databases;
		}
		/// <summary>
		/// Returns a fixed map from a network type label to its code as a string: DIALUP maps to
		/// "0" and WLAN maps to "1". A new Hashtable is built on each call, so callers may change
		/// it freely.
		/// </summary>
		public Hashtable getNetworkType()
		{
			Hashtable networkType=null;
			try
			{
				networkType=new Hashtable();
				networkType.Add("DIALUP","0");
				networkType.Add("WLAN","1");

			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(exp,"CyreZo");
			}
			return networkType;
		}
		/// <summary>
		/// Returns a fixed set of hotel chain names in which each key equals its value. A new table
		/// is built on each call; Hashtable enumeration order is not the insertion order, so any
		/// list shown from it is unordered.
		/// </summary>
		public Hashtable getHotelChain()
		{
			Hashtable hotelchain=null;
			try
			{
				hotelchain=new Hashtable();		
				hotelchain.Add("Marriot","Marriot");
				hotelchain.Add("Holiday Inn","Holiday Inn");
				hotelchain.Add("Hilton","Hilton");
				hotelchain.Add("Sheraton","Sheraton");
				hotelchain.Add("Radisson SAS","Radisson SAS");
				hotelchain.Add("SofiTel","SofiTel");
			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(exp,"CyreZo");
			}
			return hotelchain;
		}
		/// <summary>
		/// Returns the full path of the first .mdb file in the order Directory.GetFiles gives,
		/// which is not guaranteed to be sorted. Returns null when the folder is missing or holds
		/// no .mdb file. This method has no try block, so IO errors reach the caller.
		/// </summary>
		public string  GetFirstDatabaseInFolder()
		{
			string databasepath=null;
			if(Directory.Exists(m_rootPath))
			{
				
				string[] databaseFiles=Directory.GetFiles(m_rootPath,"*.mdb");
				if(databaseFiles.Length>0)
					databasepath=databaseFiles[0];
			}
			return databasepath;
		}
		/// <summary>
		/// Get the names of all mdb files in the root folder.
		/// </summary>
		private ArrayList getDataBaseFiles()
		{
			// Returns an empty list, not null, when the folder is missing, so the foreach loops in
			// the merge methods run zero times. Entries are bare file names; callers join them
			// with m_rootPath to get full paths.
			ArrayList databases=null;
			try
			{
				databases=new ArrayList();
				if(Directory.Exists(m_rootPath))
				{
					for(int i=0;i<Directory.GetFiles(m_rootPath,"*.mdb").Length;i++)
					{
						FileInfo databasefile=new FileInfo(Directory.GetFiles(m_rootPath,"*.mdb")[i].ToString());
						databases.Add(databasefile.Name);
					}
				}
			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(exp,"CyreZo");
			}
			return databases;
		}
		/// <summary>
		/// Static, so the value is shared by every caller independently of the singleton instance
		/// and of the connection state.
		/// </summary>
		private static string mdbFileName;
		public static string MdbFileName
		{
			get
			{
				return mdbFileName;
			}
			set
			{
				mdbFileName=value;
			}
		}

		/// <summary>
		/// Get All Unique AccessPoint
		/// </summary>
		public object[] GetAllUniqueAccessPoint()
		{
			OleDbConnection oleDbLocalConnection;
			OleDbCommand oleDbLocalCommand;
			OleDbDataAdapter oleDbLocalAdapter;
			DataSet dsallAccesspoints=null,dsserviceproviders;
			DataTable dtNonduplicateProvider=null;
			string DatabaseFullPath,query;
			object[] obj=null;
			try
			{
				// Each .mdb file in the root folder is opened on its own local connection, not the
				// shared one, so bOpen, tableType and the shared connection stay as they were.
				// Every file's distinct SSIDs are merged into one DataSet; the filled tables share
				// the default name and have no primary key, so Merge appends rows and the same
				// SSID coming from two files appears twice until the pass below.
				dsserviceproviders=new DataSet();
				obj=new object[1];
				foreach(string strDatabaseName in getDataBaseFiles())
				{
					DatabaseFullPath=System.IO.Path.Combine(m_rootPath,strDatabaseName);
					using(oleDbLocalConnection=new OleDbConnection())
					{
						// The local open builds the connection string with the password constant
						// and returns false after logging on failure; its result is not checked
						// here, so a failed file surfaces as an exception from Fill, caught by the
						// outer catch.
						open(oleDbLocalConnection,"Microsoft.Jet.OLEDB.4.0","Admin","",DatabaseFullPath,"ReadWrite");
						query="select distinct(strSSID) from z_Location";
						oleDbLocalCommand=new OleDbCommand(query,oleDbLocalConnection);
						oleDbLocalAdapter = new OleDbDataAdapter(oleDbLocalCommand);
						dsallAccesspoints=new DataSet();
						oleDbLocalAdapter.Fill(dsallAccesspoints);
						dsserviceproviders.Merge(dsallAccesspoints);
						oleDbLocalConnection.Close();
						oleDbLocalConnection.Dispose();
						oleDbLocalCommand.Dispose();
						oleDbLocalAdapter.Dispose();
					}
				}
				// With no .mdb files the DataSet has no table, so Tables[0] throws
				// IndexOutOfRangeException; the outer catch logs it and the one-element array is
				// returned with a null element. With a single row there is nothing to
				// de-duplicate, so that row is returned as is, even when null.
				if(dsserviceproviders.Tables[0].Rows.Count>1)
				{
					// A copy is walked while the original table is emptied and refilled, so each
					// SSID is imported once: rows A, B, A from two files become A, B. Rows whose
					// SSID is DBNull are dropped entirely.
					dtNonduplicateProvider=dsserviceproviders.Tables[0].Copy();
					dsserviceproviders.Tables[0].Clear();
					foreach(DataRow dr in dtNonduplicateProvider.Rows)
					{
						try
						{
							if(dr["strSSID"].Equals(System.DBNull.Value)==false)
							{
								// Single quotes are removed from the value before it is put in the
								// filter literal, so the filter expression stays well-formed;
								// Select then finds any row already imported with that value.
								DataRow[] drFiltered=dsserviceproviders.Tables[0].Select("strSSID = '"+dr["strSSID"].ToString().Replace("'","")+"'");
								if(drFiltered!=null && drFiltered.Length==0)
								{
									try
									{
										dsserviceproviders.Tables[0].ImportRow(dr);
									}
									catch(Exception exp)
									{
										ActiveBugsHandler.Log(exp,"CyreZo");
									}
								}
							}
						}
						catch(Exception exp)
						{
							ActiveBugsHandler.Log(exp,"CyreZo");
						}
					}
				}
				obj[0]=dsserviceproviders;
			}
			catch(Exception ex)
			{
				ActiveBugsHandler.Log(ex,"CyreZo");
			}
			// Callers read element 0; it holds the merged DataSet on success and stays null when
			// any step before the assignment failed.
			return obj;
		}

		/// <summary>
		/// Same flow as GetAllUniqueAccessPoint, but for distinct strProvider values, and without
		/// the per-row try blocks: an exception from Select or ImportRow on any row ends the whole
		/// method through the outer catch, leaving element 0 null.
		/// </summary>
		public object[] GetAllUniqueServiceProviders()
		{
			OleDbConnection oleDbLocalConnection;
			OleDbCommand oleDbLocalCommand;
			OleDbDataAdapter oleDbLocalAdapter;
			DataSet dsallProviders=null,dsserviceproviders;
			DataTable dtServiceProviders=null;
			string DatabaseFullPath,query;
			object[] obj=null;
			try
			{
				dsserviceproviders=new DataSet();
				obj=new object[1];
				foreach(string strDatabaseName in getDataBaseFiles())
				{
					DatabaseFullPath=System.IO.Path.Combine(m_rootPath,strDatabaseName);
					using(oleDbLocalConnection=new OleDbConnection())
					{
						open(oleDbLocalConnection,"Microsoft.Jet.OLEDB.4.0","Admin","",DatabaseFullPath,"ReadWrite");
						query="select distinct(strProvider) from z_Location";
						oleDbLocalCommand=new OleDbCommand(query,oleDbLocalConnection);
						oleDbLocalAdapter = new OleDbDataAdapter(oleDbLocalCommand);
						dsallProviders=new DataSet();
						oleDbLocalAdapter.Fill(dsallProviders);
						dsserviceproviders.Merge(dsallProviders);
						oleDbLocalConnection.Close();
						oleDbLocalConnection.Dispose();
						oleDbLocalCommand.Dispose();
						oleDbLocalAdapter.Dispose();
					}
				}
				if(dsserviceproviders.Tables[0].Rows.Count>1)
				{
					dtServiceProviders=dsserviceproviders.Tables[0].Copy();
					dsserviceproviders.Tables[0].Clear();
					foreach(DataRow dr in dtServiceProviders.Rows)
					{
						if(dr["strProvider"].Equals(System.DBNull.Value)==false)
						{
							DataRow[] drFiltered=dsserviceproviders.Tables[0].Select("strProvider = '"+dr["strProvider"].ToString().Replace("'","")+"'");
							if(drFiltered!=null && drFiltered.Length==0)
								dsserviceproviders.Tables[0].ImportRow(dr);
						}
					}
				}
				obj[0]=dsserviceproviders;
			}
			catch(Exception ex)
			{
				ActiveBugsHandler.Log(ex,"CyreZo");
			}
			return obj;
		}

		/// <summary>
		/// Get all unique service providers from the mdb files.
		/// </summary>
		/// <returns>Array holding a DataSet of unique service providers</returns>
		public object[] GetUniqueServiceProviders()
		{
			OleDbConnection oleDbLocalConnection;
			OleDbCommand oleDbLocalCommand;
			OleDbDataAdapter oleDbLocalAdapter;
			DataSet dsallProviders=null,dsserviceproviders;
			DataTable dtServiceProviders=null;
			string DatabaseFullPath,query;
			object[] obj=null;
			try
			{
				// Runs the same provider query and de-duplication as GetAllUniqueServiceProviders,
				// but a failure on one row is logged and skipped, so the remaining rows still
				// reach the result.
				dsserviceproviders=new DataSet();
				obj=new object[1];
				foreach(string strDatabaseName in getDataBaseFiles())
				{
					DatabaseFullPath=System.IO.Path.Combine(m_rootPath,strDatabaseName);
					using(oleDbLocalConnection=new OleDbConnection())
					{
						open(oleDbLocalConnection,"Microsoft.Jet.OLEDB.4.0","Admin","",DatabaseFullPath,"ReadWrite");
						query="select distinct(strProvider) from z_Location";
						oleDbLocalCommand=new OleDbCommand(query,oleDbLocalConnection);
						oleDbLocalAdapter = new OleDbDataAdapter(oleDbLocalCommand);
						dsallProviders=new DataSet();
						oleDbLocalAdapter.Fill(dsallProviders);
						dsserviceproviders.Merge(dsallProviders);
						oleDbLocalConnection.Close();
						oleDbLocalConnection.Dispose();
						oleDbLocalCommand.Dispose();
						oleDbLocalAdapter.Dispose();
					}
				}
				if(dsserviceproviders.Tables[0].Rows.Count>1)
				{
					dtServiceProviders=dsserviceproviders.Tables[0].Copy();
					dsserviceproviders.Tables[0].Clear();
					foreach(DataRow dr in dtServiceProviders.Rows)
					{
						try
						{
							if(dr["strProvider"].Equals(System.DBNull.Value)==false)
							{
								DataRow[] drFiltered=dsserviceproviders.Tables[0].Select("strProvider = '"+dr["strProvider"].ToString().Replace("'","")+"'");
								if(drFiltered!=null && drFiltered.Length==0)
								{
									try
									{
										dsserviceproviders.Tables[0].ImportRow(dr);
									}
									catch(Exception exp)
									{
										ActiveBugsHandler.Log(exp,"CyreZo");
									}
								}
							}
						}
						catch(Exception exp)
						{
							ActiveBugsHandler.Log(exp,"CyreZo");
						}
					}
				}
				obj[0]=dsserviceproviders;
			}
			catch(Exception ex)
			{
				ActiveBugsHandler.Log(ex,"CyreZo");
			}
			return obj;
		}

		/// <summary>
		/// Get all access point from IPass.mdb only.
		/// </summary>
		/// <returns></returns>
		public object[] GetUniqueGISAccessPoint()
		{
			string DatabaseFullPath;
			OleDbConnection oleDbLocalConnection;
			OleDbCommand oleDbLocalCommand;
			OleDbDataAdapter oleDbLocalAdapter;
			DataSet dsserviceproviders=null;
			object[] obj=new object[1];
			try
			{
				// When the shared connection is closed, or open on another file, a temporary local
				// connection opens the fixed file in the root folder and is closed afterwards.
				// When the shared connection is already on that file, compared case-insensitively
				// against the bare name that Open stored, it is reused and left open. Either way
				// the SSIDs come back sorted, unlike the merged variants.
				if(!bOpen || (bOpen && m_dbNameConnected.ToLower()!="ipass.mdb"))
				{
					DatabaseFullPath=System.IO.Path.Combine(m_rootPath,"IPass.mdb");
						using(oleDbLocalConnection=new OleDbConnection())
					{
						open(oleDbLocalConnection,"Microsoft.Jet.OLEDB.4.0","Admin","",DatabaseFullPath,"ReadWrite");
						oleDbLocalCommand=new OleDbCommand("select distinct (strSSID) from z_Location order by strSSID",oleDbLocalConnection);
						oleDbLocalAdapter = new OleDbDataAdapter(oleDbLocalCommand);
						dsserviceproviders=new DataSet();
						oleDbLocalAdapter.Fill(dsserviceproviders);
						obj[0]=dsserviceproviders;
						oleDbLocalConnection.Close();
					}
				}
				else
				{
					oleDbLocalCommand=new OleDbCommand("select distinct (strSSID) from z_Location order by strSSID",m_oleDbConnection);
					oleDbLocalAdapter = new OleDbDataAdapter(oleDbLocalCommand);
					dsserviceproviders=new DataSet();
					oleDbLocalAdapter.Fill(dsserviceproviders);
					obj[0]=dsserviceproviders;
				}
			}
			catch(Exception ex)
			{
				ActiveBugsHandler.Log(ex,"CyreZo");
			}
			return obj;
		}
		/// <summary>
		/// Builds one WHERE clause from the non-empty filters joined with AND and sends every value
		/// as a positional ? parameter in placeholder order, then runs up to three queries on the
		/// shared connection: grouped counts into dvNode, counts per network type into
		/// dvNetworkNode (default layout only), and the detail rows returned. Here strNetworkType
		/// is a single value bound as text. The ref views are set only when their queries run, so
		/// on failure callers keep earlier values and get null back.
		/// </summary>
		public DataView GetLocDbSearchResult(string strDataBase,string strNetworkType,string strCountry,string strState,string strCity,string strHotelChain,string strLocationType,string strFullTextSearch,ref DataView dvNode,ref DataView dvNetworkNode,string sqlOperator)
		{
			DataView dvResults=null;
			DataView dvNodeResults=null;
			DataView dvNWNodeResults=null;

			string query="";
			string strAMQuery="";
			string strAccessType="";
			ArrayList parameters=new ArrayList();
			try
			{
				// OLE DB ignores parameter names here, so order is all that links a value to its
				// ?; every branch below appends its values in the same step that appends its
				// placeholders, which keeps the two in step.
				if(strNetworkType != "")
				{
					query=" intNetworkType=?";
					parameters.Add(strNetworkType);
				}

				if(strCountry != "")
				{
					if(query != "")
						query=query+" and  intLocationCountryId="+NumberParameter(parameters,strCountry)+"";
					else
						query="  intLocationCountryId="+NumberParameter(parameters,strCountry)+"";
				}



				if(strState != "")
				{
					if(query != "")
						query=query+" and  intLocationStateId="+NumberParameter(parameters,strState)+"";
					else
						query="  intLocationStateId="+NumberParameter(parameters,strState)+"";
				}

				// A city filter also admits rows flagged bitAllCities for the country, so the
				// country value is bound a second time. With country "44" and city "7" the clause
				// gains " and ( intLocationCityId = ? Or (bitAllCities=1 and
				// intLocationCountryId=?))" and the parameters become 44, 7, 44. A city therefore
				// needs a country: int.Parse("") throws and the outer catch returns null.
				if(strCity != "")
				{
					if(query != "")					
						query=query + " and  ( intLocationCityId = " +  NumberParameter(parameters,strCity) + " Or (bitAllCities=1 and intLocationCountryId=" + NumberParameter(parameters,strCountry) + "))";					
					else
						query="  intLocationCityId=" +  NumberParameter(parameters,strCity) + " Or (bitAllCities=1 and intLocationCountryId=" + NumberParameter(parameters,strCountry) + ")";					
				}

				// The chain text is matched as a substring of the location name or the address;
				// AddSearchParameters adds "%text%" twice, one per placeholder, so "inn" binds
				// "%inn%" and "%inn%".
				if(strHotelChain != "")	
				{
					if(query != "")
						query=query + "  and ( strLocationName like ? or strAddress  like ?) ";
					else
						query="  ( strLocationName like ? or strAddress  like ?) ";
					AddSearchParameters(parameters,strHotelChain,2);
				}
				// The location type must be an integer string; NumberParameter parses it and a
				// non-numeric value throws, which the outer catch logs before returning null.
				if(strLocationType != "")	
				{
					if(query != "")				
						query=query + " and  intLocationType="+NumberParameter(parameters,strLocationType);					
					else
						query="  intLocationType="+NumberParameter(parameters,strLocationType);					
				}				
				if(strFullTextSearch.Trim() != "")
				{
					string searchTerms="";
					char[] separators={' ',','};
					// Consecutive separators produce no empty terms. For example, "a, b" splits into
					// "a", "b". After other criteria the terms are bracketed as one group, so an OR
					// between terms does not widen those criteria.
					string[] strCommonLocations =strFullTextSearch.Split(separators,StringSplitOptions.RemoveEmptyEntries);					
					// Each term expands to seven LIKE tests OR'd together with seven copies of
					// "%term%". Terms after the first are joined by LogicalOperator, which throws
					// ArgumentException unless sqlOperator is AND or OR in any case; a one-term
					// search never checks it. "hotel, airport" with a country and OR gives "...=?
					// And ((seven tests) OR (seven tests))" and 1 + 14 parameters; the closing
					// bracket is appended after the loop.
					for(int i=0;i<strCommonLocations.Length;i++)
					{
						if(searchTerms!="")
						{
							
							searchTerms+=LogicalOperator(sqlOperator)+"  (strLocationType like ? OR strLocationName like ? OR strAddress  like  ? OR strCityName like ? OR intLocationStateId like ? OR  strCountryName like ? OR strPhone like ? )";
						}
						else if(query!="")
						{
							searchTerms=" And ((strLocationType like ? OR strLocationName like ? OR strAddress  like  ? OR strCityName like ? OR intLocationStateId like ? OR  strCountryName like ? OR strPhone like ? )";
						}
						else
						{
							searchTerms=" (strLocationType like ? OR strLocationName like ? OR strAddress  like  ? OR strCityName like ? OR intLocationStateId like ? OR  strCountryName like ? OR strPhone like ? ) ";
						}
						AddSearchParameters(parameters,strCommonLocations[i],7);
					}
					if(query!="")
						query+=searchTerms+")";
					else
						query=searchTerms;
					
				}
				try
				{
					// Open closes any earlier session on the shared connection, points it at
					// strDataBase and re-detects tableType, so the join shapes chosen below match
					// this file. Open rethrows after logging, so a bad path lands in the inner
					// catch, which logs and calls Close.
					Open("Microsoft.Jet.OLEDB.4.0","Admin","",strDataBase,"ReadWrite");
					if(query.Trim() != "")
					{
						// The CountryState layout joins states instead of cities and returns an
						// empty strcityname column, keeping column names the same for consumers.
						// Both counts in the first two branches group by provider and network type
						// but select only the type, so one row comes per provider and type pair.
						// The final else covers Unknown, Country and CountryStateCity and adds a
						// separate count per network type.
						if(tableType==TableType.CountryState)
						{
							strAMQuery="select count(*) as totNetworktype, intNetworktype "+
								" From (((z_Location m inner join z_country cn on cn.intCountryID=m.intLocationCountryID)"+
								"left outer join z_State st on st.intStateid=m.intLocationStateID) "+
								"left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)  where "+query.Trim()+
								" group by strProvider,intNetworktype ";
							query=" select m.*,''  as strcityname,st.strStateName as strstatename,t.strLocationtype as strLocationtype,cn.*   "+
								"From (((z_Location m inner join z_country cn on cn.intCountryID=m.intLocationCountryID)"+
								"left outer join z_State st on st.intStateid=m.intLocationStateID) "+
								"left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)  where "+query.Trim();
						}
						else if(tableType==TableType.CountryCity)
						{
							strAMQuery="select count(*) as totNetworktype, intNetworktype "+
								" From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)"+
								" where "+query.Trim()+
								" group by strProvider,intNetworktype ";
							query=" select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,cn.*   From "+
								"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype) "+
								" where "+query.Trim();

						}
						else
						{
							strAMQuery="select count(*) as toProvider, strProvider "+
								" From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)"+
								" where "+query.Trim()+
								" group by strProvider";
							strAccessType="select count(*) as totNetworktype, intNetworktype "+
								" From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)"+
								" where "+query.Trim()+
								" group by intNetworktype ";
							query=" select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,cn.*   From "+
								"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype) "+
								" where "+query.Trim();
						}
					}
					else
					{
						// With no criteria every location row is returned through the city join
						// whatever the layout, and the counts are grouped by provider and network
						// type; strAccessType stays empty, so dvNetworkNode is left untouched and
						// the parameter list is empty.
						strAMQuery="select count(*) as toProvider, strProvider "+
							" From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
							"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)"+
							" "+
							" group by strProvider,intNetworktype ";
						query=" select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,cn.*   From "+
							"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
							"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)";
					}
					// bOpen is true after a successful Open. The same parameter list is bound to
					// every query, which is correct because each one embeds the same WHERE text.
					// Each view is made read-only so callers cannot add, edit or delete rows
					// through it.
					if(bOpen)
					{
						oleDbNodeDataAdapter.SelectCommand = CreateCommand(strAMQuery, parameters);
						DataTable dataTableNode = new DataTable("FilteredNodeData");
						oleDbNodeDataAdapter.Fill(dataTableNode);
						dvNodeResults=dataTableNode.DefaultView;
						dvNodeResults.AllowDelete=dvNodeResults.AllowEdit=dvNodeResults.AllowNew=false;
						dvNode=dvNodeResults;
						if(strAccessType!="")
						{
							oleDbNodeDataAdapter.SelectCommand = CreateCommand(strAccessType, parameters);
							DataTable dataTableNWNode = new DataTable("FilteredNWNodeData");
							oleDbNodeDataAdapter.Fill(dataTableNWNode);
							dvNWNodeResults=dataTableNWNode.DefaultView;
							dvNWNodeResults.AllowDelete=dvNWNodeResults.AllowEdit=dvNWNodeResults.AllowNew=false;
							dvNetworkNode=dvNWNodeResults;
						}
						
						m_oleDbDataAdapter.SelectCommand=CreateCommand(query,parameters);
						DataTable dataTableResults = new DataTable("FilteredMdbData");
						m_oleDbDataAdapter.Fill(dataTableResults);
						dvResults=dataTableResults.DefaultView;
						dvResults.AllowDelete=dvResults.AllowEdit=dvResults.AllowNew=false;
						
						
						// The DataTables are disconnected copies, so the views stay usable after
						// the shared connection is closed here.
						Close();
					}
				}
				catch(Exception oldbExp)
				{
					ActiveBugsHandler.Log(oldbExp,"CyreZo");
					Close();
				}
			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
			return dvResults;
		}
		//Used for Tapi implementation
		public DataView GetLocDbSearchResultV2(string strDataBase,string strNetworkType,string strCountry,string strState,string strCity,string strHotelChain,string strLocationType,string strFullTextSearch,ref DataView dvNode,ref DataView dvNetworkNode,string sqlOperator)
		{
			DataView dvResults=null;
			DataView dvNodeResults=null;
			DataView dvNWNodeResults=null;

			string query="";
			string strAMQuery="";
			string strAccessType="";
			ArrayList parameters=new ArrayList();
			try
			{
				// Same flow as the first search overload except the network type takes a list such
				// as "(0,1)" or "0,1", which NumberListParameter turns into "in (?,?)" with one
				// integer parameter per item. All other criteria, the layout choice and the three
				// result sets behave the same way.
				if(strNetworkType != "")
					query=" intNetworkType in "+NumberListParameter(parameters,strNetworkType)+" ";

				if(strCountry != "")
				{
					if(query != "")
						query=query+" and  intLocationCountryId="+NumberParameter(parameters,strCountry)+"";
					else
						query="  intLocationCountryId="+NumberParameter(parameters,strCountry)+"";
				}



				if(strState != "")
				{
					if(query != "")
						query=query+" and  intLocationStateId="+NumberParameter(parameters,strState)+"";
					else
						query="  intLocationStateId="+NumberParameter(parameters,strState)+"";
				}

				if(strCity != "")
				{
					if(query != "")					
						query=query + " and  ( intLocationCityId = " +  NumberParameter(parameters,strCity) + " Or (bitAllCities=1 and intLocationCountryId=" + NumberParameter(parameters,strCountry) + "))";					
					else
						query="  intLocationCityId=" +  NumberParameter(parameters,strCity) + " Or (bitAllCities=1 and intLocationCountryId=" + NumberParameter(parameters,strCountry) + ")";					
				}

				if(strHotelChain != "")	
				{
					if(query != "")
						query=query + "  and ( strLocationName like ? or strAddress  like ?) ";
					else
						query="  ( strLocationName like ? or strAddress  like ?) ";
					AddSearchParameters(parameters,strHotelChain,2);
				}
				if(strLocationType != "")	
				{
					if(query != "")				
						query=query + " and  intLocationType="+NumberParameter(parameters,strLocationType);					
					else
						query="  intLocationType="+NumberParameter(parameters,strLocationType);					
				}				
				if(strFullTextSearch.Trim() != "")
				{
					string searchTerms="";
					char[] separators={' ',','};
					string[] strCommonLocations =strFullTextSearch.Split(separators,StringSplitOptions.RemoveEmptyEntries);					
					for(int i=0;i<strCommonLocations.Length;i++)
					{
						if(searchTerms!="")
						{
							
							searchTerms+=LogicalOperator(sqlOperator)+"  (strLocationType like ? OR strLocationName like ? OR strAddress  like  ? OR strCityName like ? OR intLocationStateId like ? OR  strCountryName like ? OR strPhone like ? )";
						}
						else if(query!="")
						{
							searchTerms=" And ((strLocationType like ? OR strLocationName like ? OR strAddress  like  ? OR strCityName like ? OR intLocationStateId like ? OR  strCountryName like ? OR strPhone like ? )";
						}
						else
						{
							searchTerms=" (strLocationType like ? OR strLocationName like ? OR strAddress  like  ? OR strCityName like ? OR intLocationStateId like ? OR  strCountryName like ? OR strPhone like ? ) ";
						}
						AddSearchParameters(parameters,strCommonLocations[i],7);
					}
					if(query!="")
						query+=searchTerms+")";
					else
						query=searchTerms;
					
				}
				try
				{
					Open("Microsoft.Jet.OLEDB.4.0","Admin","",strDataBase,"ReadWrite");
					if(query.Trim() != "")
					{
						if(tableType==TableType.CountryState)
						{
							strAMQuery="select count(*) as totNetworktype, intNetworktype "+
								" From (((z_Location m inner join z_country cn on cn.intCountryID=m.intLocationCountryID)"+
								"left outer join z_State st on st.intStateid=m.intLocationStateID) "+
								"left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)  where "+query.Trim()+
								" group by strProvider,intNetworktype ";
							query=" select m.*,''  as strcityname,st.strStateName as strstatename,t.strLocationtype as strLocationtype,cn.*   "+
								"From (((z_Location m inner join z_country cn on cn.intCountryID=m.intLocationCountryID)"+
								"left outer join z_State st on st.intStateid=m.intLocationStateID) "+
								"left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)  where "+query.Trim();
						}
						else if(tableType==TableType.CountryCity)
						{
							strAMQuery="select count(*) as totNetworktype, intNetworktype "+
								" From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)"+
								" where "+query.Trim()+
								" group by strProvider,intNetworktype ";
							query=" select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,cn.*   From "+
								"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype) "+
								" where "+query.Trim();

						}
						else
						{
							strAMQuery="select count(*) as toProvider, strProvider "+
								" From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)"+
								" where "+query.Trim()+
								" group by strProvider";
							strAccessType="select count(*) as totNetworktype, intNetworktype "+
								" From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)"+
								" where "+query.Trim()+
								" group by intNetworktype ";
							query=" select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,cn.*   From "+
								"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
								"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype) "+
								" where "+query.Trim();
						}
					}
					else
					{
						strAMQuery="select count(*) as toProvider, strProvider "+
							" From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
							"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)"+
							" "+
							" group by strProvider,intNetworktype ";
						query=" select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,cn.*   From "+
							"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
							"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)";
					}
					if(bOpen)
					{
						oleDbNodeDataAdapter.SelectCommand = CreateCommand(strAMQuery, parameters);
						DataTable dataTableNode = new DataTable("FilteredNodeData");
						oleDbNodeDataAdapter.Fill(dataTableNode);
						dvNodeResults=dataTableNode.DefaultView;
						dvNodeResults.AllowDelete=dvNodeResults.AllowEdit=dvNodeResults.AllowNew=false;
						dvNode=dvNodeResults;
						if(strAccessType!="")
						{
							oleDbNodeDataAdapter.SelectCommand = CreateCommand(strAccessType, parameters);
							DataTable dataTableNWNode = new DataTable("FilteredNWNodeData");
							oleDbNodeDataAdapter.Fill(dataTableNWNode);
							dvNWNodeResults=dataTableNWNode.DefaultView;
							dvNWNodeResults.AllowDelete=dvNWNodeResults.AllowEdit=dvNWNodeResults.AllowNew=false;
							dvNetworkNode=dvNWNodeResults;
						}												
						m_oleDbDataAdapter.SelectCommand=CreateCommand(query,parameters);
						DataTable dataTableResults = new DataTable("FilteredMdbData");
						m_oleDbDataAdapter.Fill(dataTableResults);
						dvResults=dataTableResults.DefaultView;
						dvResults.AllowDelete=dvResults.AllowEdit=dvResults.AllowNew=false;
						
						
						Close();
					}
				}
				catch(Exception oldbExp)
				{
					ActiveBugsHandler.Log(oldbExp,"CyreZo");
					Close();
				}
			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
			return dvResults;
		}
		/// <summary>
		/// Filters an existing view in place from a tree node and returns that same view. Views
		/// with a strProvider column are filtered on the node text before its first "(", so "X(12)"
		/// gives strProvider = 'X', with quotes doubled for the RowFilter literal. Otherwise, with
		/// an intNetworktype column, the node Tag is placed in the filter as is. Text with no "("
		/// makes IndexOf return -1 and Substring throw; the error is logged and the view keeps its
		/// previous filter.
		/// </summary>
		public DataView GetLocDbSearchResult(DataView dvResults,TreeNode tNode)
		{
			string strFilter="";
			try
			{
				if(dvResults.Table.Columns.Contains("strProvider"))
					strFilter="strProvider = '"+tNode.Text.Substring(0,tNode.Text.IndexOf("(")).Replace("'","''")+"'";
				else if(dvResults.Table.Columns.Contains("intNetworktype"))
					strFilter="intNetworktype = "+tNode.Tag;
				dvResults.RowFilter=strFilter;
			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
			return dvResults;
		}
		/// <summary>
		/// Builds the same network type, country, state and city criteria as
		/// GetLocDbSearchResultV2, without hotel chain, location type or text search, and fills one
		/// read-only view. Rows with criteria are ordered by provider, network type and location
		/// name; the no-criteria query has no ORDER BY. Failure after Open logs and closes, and
		/// null is returned.
		/// </summary>
		public DataView GetLocDbSearchResult(string strDataBase,string strNetworkType,string strCountry,string strState,string strCity)
		{
				DataView dvResults=null;
				ArrayList parameters=new ArrayList();


			string query="";
			try
			{
				
						
						if(strNetworkType != "")
							query=" intNetworkType in "+NumberListParameter(parameters,strNetworkType)+" ";

						if(strCountry != "")
						{
							if(query != "")
								query=query+" and  intLocationCountryId="+NumberParameter(parameters,strCountry)+"";
							else
								query="  intLocationCountryId="+NumberParameter(parameters,strCountry)+"";
						}
						
						if(strState != "")
						{
							if(query != "")
								query=query+" and  intLocationStateId="+NumberParameter(parameters,strState)+"";
							else
								query="  intLocationStateId="+NumberParameter(parameters,strState)+"";
						}

						if(strCity != "")
						{
							if(query != "")					
								query=query + " and  ( intLocationCityId = " +  NumberParameter(parameters,strCity) + " Or (bitAllCities=1 and intLocationCountryId=" + NumberParameter(parameters,strCountry) + "))";					
							else
								query="  intLocationCityId=" +  NumberParameter(parameters,strCity) + " Or (bitAllCities=1 and intLocationCountryId=" + NumberParameter(parameters,strCountry) + ")";					
						}




						
						try
						{
							Open("Microsoft.Jet.OLEDB.4.0","Admin","",strDataBase,"ReadWrite");
							if(query.Trim() != "")
							{
								if(tableType==TableType.CountryState) 
									query=" select  m.*,''  as strcityname,st.strStateName as strstatename,t.strLocationtype as strLocationtype,cn.*   "+
										"From (((z_Location m inner join z_country cn on cn.intCountryID=m.intLocationCountryID)"+
										"left outer join z_State st on st.intStateid=m.intLocationStateID) "+
										"left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)  where "+query.Trim()+" "+
										"order by strProvider,intNetworktype,strLocationName ";
								else if(tableType==TableType.CountryCity) 
									query=" select  m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,cn.*   From "+
										"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
										"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype) "+
										"where "+query.Trim()+" order by strProvider,intNetworktype,strLocationName ";
								else
									query=" select  m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,cn.*   From "+
										"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
										"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype) "+
										"where "+query.Trim()+" order by strProvider,intNetworktype,strLocationName ";
							}
							else
								query=" select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,cn.*   From "+
									"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
									"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype) "+
									"";
							if(bOpen)
							{																
								m_oleDbDataAdapter.SelectCommand=CreateCommand(query,parameters);
								DataTable dataTableResults = new DataTable("FilteredMdbData");
								m_oleDbDataAdapter.Fill(dataTableResults);
								dvResults=dataTableResults.DefaultView;
								dvResults.AllowDelete=dvResults.AllowEdit=dvResults.AllowNew=false;
						
								Close();
							}
						}
						catch(Exception oldbExp)
						{
							ActiveBugsHandler.Log(oldbExp,"CyreZo");
							Close();
						}
			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
			return dvResults;
		}
		/// <summary>
		/// GIS
		/// </summary>
		public DataView GetLocDbSearchResult(string strDataBase,string strNetworkType,string strCountry,string strState,string strCity,string strFullTextSearch,string sqlOperator,int toprecords)
		{
			DataView dvResults=null;
			string orderbyquery="",querycriteria="",query="";
			ArrayList parameters=new ArrayList();
			try
			{			
				// Rows are ordered by provider, then bitAllCities descending, then location name,
				// but the order is only applied when toprecords is positive, through a wrapping
				// select top: with 50 the SQL becomes " select top 50 * from( select ... where ...
				// order by ... ) a". With zero or less every matching row comes back with no ORDER
				// BY.
				orderbyquery=" order by strProvider,bitAllCities DESC,strLocationName ";
				if(strNetworkType != "")
					querycriteria=" intNetworkType in "+NumberListParameter(parameters,strNetworkType)+" ";

				if(strCountry != "")
				{
					if(querycriteria != "")
						querycriteria=querycriteria+" and  intLocationCountryId="+NumberParameter(parameters,strCountry)+"";
					else
						querycriteria="  intLocationCountryId="+NumberParameter(parameters,strCountry)+"";
				}				

				if(strState != "")
				{
					if(querycriteria != "")
						querycriteria=querycriteria+" and  intLocationStateId="+NumberParameter(parameters,strState)+"";
					else
						querycriteria="  intLocationStateId="+NumberParameter(parameters,strState)+"";
				}

				if(strCity != "")
				{
					if(querycriteria != "")					
						querycriteria=querycriteria + " and  ( intLocationCityId = " +  NumberParameter(parameters,strCity) + " Or (bitAllCities=1 and intLocationCountryId=" + NumberParameter(parameters,strCountry) + "))";					
					else
						querycriteria="  intLocationCityId=" +  NumberParameter(parameters,strCity) + " Or (bitAllCities=1 and intLocationCountryId=" + NumberParameter(parameters,strCountry) + ")";					
				}	
		
				// The text search works as in the other search overloads: seven LIKE tests per
				// term joined by the validated operator, and the group opened with "And ((" when
				// network, country, state or city criteria came first.
				if(strFullTextSearch.Trim() != "")
				{
					string searchTerms="";
					char[] separators={' ',','};
					string[] strCommonLocations =strFullTextSearch.Split(separators,StringSplitOptions.RemoveEmptyEntries);					
					for(int i=0;i<strCommonLocations.Length;i++)
					{
						if(searchTerms!="")
						{
							
							searchTerms+=LogicalOperator(sqlOperator)+"  (strLocationType like ? OR strLocationName like ? OR strAddress  like  ? OR strCityName like ? OR intLocationStateId like ? OR  strCountryName like ? OR strPhone like ? )";
						}
						else if(querycriteria!="")
						{
							searchTerms=" And ((strLocationType like ? OR strLocationName like ? OR strAddress  like  ? OR strCityName like ? OR intLocationStateId like ? OR  strCountryName like ? OR strPhone like ? )";
						}
						else
						{
							searchTerms=" (strLocationType like ? OR strLocationName like ? OR strAddress  like  ? OR strCityName like ? OR intLocationStateId like ? OR  strCountryName like ? OR strPhone like ? ) ";
						}
						AddSearchParameters(parameters,strCommonLocations[i],7);
					}
					if(querycriteria!="")
						querycriteria+=searchTerms+")";
					else
						querycriteria=searchTerms;
					
				}
					try
					{
						Open("Microsoft.Jet.OLEDB.4.0","Admin","",strDataBase,"ReadWrite");
						// Unlike the other search overloads, only the detail query runs here; no
						// count views are produced, so only the shared detail adapter is used.
						if(querycriteria.Trim() != "")
						{
							if(tableType==TableType.CountryState)
							{
								query="select m.*,''  as strcityname,st.strStateName as strstatename,"+
									"t.strLocationtype as strLocationtype,cn.*   "+
									"From (((z_Location m inner join z_country cn on cn.intCountryID=m.intLocationCountryID)"+
									"left outer join z_State st on st.intStateid=m.intLocationStateID) "+
									"left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)  where "+querycriteria.Trim();
							}
							else if(tableType==TableType.CountryCity)
							{
								query="select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,"+
									"cn.*   From "+
									"(((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) inner join z_country cn "+
									"on cn.intCountryID=m.intLocationCountryID) left outer join z_Locationtype t on t.intlocationtypeid=m.intlocationtype)"+
									"  where "+querycriteria.Trim();
							}
							else
							{
								query="select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,"+
									"cn.*   From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) "+
									"inner join z_country cn on cn.intCountryID=m.intLocationCountryID) left outer join "+
									"z_Locationtype t on t.intlocationtypeid=m.intlocationtype)  where "+querycriteria.Trim();
							}
						}
						else 
							query="select m.*,c.strCityName  as strcityname,t.strLocationtype as strLocationtype,"+
								"cn.*   From (((z_Location m inner join z_city c on c.intCityId=m.intLocationCityId ) "+
								"inner join z_country cn on cn.intCountryID=m.intLocationCountryID) left outer join "+
								"z_Locationtype t on t.intlocationtypeid=m.intlocationtype) "; 
						if(toprecords>0)
							query=" select top "+toprecords.ToString()+" * from( "+query+orderbyquery+" ) a";
						else
							query=" "+query;
						if(bOpen)
						{							
							m_oleDbDataAdapter.SelectCommand=CreateCommand(query,parameters);
							DataTable dataTableResults = new DataTable("FilteredMdbData");
							m_oleDbDataAdapter.Fill(dataTableResults);
							dvResults=dataTableResults.DefaultView;
							dvResults.AllowDelete=dvResults.AllowEdit=dvResults.AllowNew=false;						
							Close();
						}
					}
					catch(Exception oldbExp)
					{
						ActiveBugsHandler.Log(oldbExp,"CyreZo");
						Close();
					}
			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
			return dvResults;
		}
		/// <summary>
		/// Tapi
		/// </summary>
		public string ConvertOverRideDialingRule(string database,string countryCode,string areaCode)
		{
			DataTable overrideData;	
			string dialingRule="";
			string query="";
			try
			{
				// The database name is resolved under StartupPath\GUIPlugins\LocationDB, the same
				// folder as m_rootPath, and the shared connection is reopened on it. The result is
				// the tapiDialCode of the first TAPI_State row matching both codes, or an empty
				// string when no row matches or any step throws. Null codes are sent as empty
				// strings so AddWithValue always gets a value.
				string mdbfilename=System.IO.Path.Combine(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath,@"GUIPlugins\LocationDB"),database);
				Open("Microsoft.Jet.OLEDB.4.0","Admin","",mdbfilename,"ReadWrite");
				query=" select tapiDialCode From TAPI_State where tapiCountryCode=? and tapiAreaCode=?";
				m_oleDbDataAdapter.SelectCommand=new OleDbCommand(query,m_oleDbConnection);
				m_oleDbDataAdapter.SelectCommand.Parameters.AddWithValue("?",countryCode ?? "");
				m_oleDbDataAdapter.SelectCommand.Parameters.AddWithValue("?",areaCode ?? "");
				overrideData = new DataTable("dialingrule");
				m_oleDbDataAdapter.Fill(overrideData);
				if(overrideData.Rows.Count>0)
					dialingRule=overrideData.Rows[0]["tapiDialCode"].ToString();
				Close();
			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(exp,"CyreZo");				
			}
			return dialingRule;
		}
		/// <summary>
		/// Tapi
		/// </summary>
		public void GetLocDbUniqueValues(string strDataBase)
		{
			try
			{
				// Only opens the shared connection on the named file under the LocationDB folder
				// and leaves it open with bOpen set. Methods that use the shared connection
				// without opening it, such as GetLocDbUniqueValue and SaveDataTable, need a prior
				// Open such as this one.
				string mdbfilename=System.IO.Path.Combine(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath,@"GUIPlugins\LocationDB"),strDataBase);
				Open("Microsoft.Jet.OLEDB.4.0","Admin","",mdbfilename,"ReadWrite");				
			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
		}

		/// <summary>
		/// Tapi
		/// </summary>
		private Hashtable GetLocDbUniqueValue(string strKeyField,string strValueField1,string strValueField2)
		{						
			DataTable dataTableResults;				
			Hashtable hashResults=new Hashtable();
			try
			{
				int i;
				string strKey,strValue;
				// The field names are spliced verbatim into "SELECT distinct key, value1[, value2]
				// FROM tblStandard", so they must be real column names. Each pair is stored as
				// "key-value" mapped to value, so key "UK" with value "London" gives entry
				// "UK-London" mapped to "London", and one key with several values yields one entry
				// per value. The value falls back to the second field when the first is empty;
				// rows with an empty key or value are skipped.
				string strQuery = " SELECT " ;
				strQuery = strQuery + " distinct " +  strKeyField;
				strQuery = strQuery +"," + strValueField1;
				if(strValueField2.Trim() != "")
					strQuery = strQuery + ","+ strValueField2;
				strQuery = strQuery +" FROM tblStandard " ;
			
				// When the shared connection is not open the query is skipped and an empty table
				// is returned rather than null.
				if(bOpen)
				{
					m_oleDbDataAdapter.SelectCommand = new OleDbCommand (strQuery, m_oleDbConnection);																
					dataTableResults = new DataTable("UniqueData");
					m_oleDbDataAdapter.Fill(dataTableResults);										
					for(i=0;i<dataTableResults.Rows.Count;i++)
					{							
						if(!hashResults.ContainsKey(dataTableResults.Rows[i][strKeyField].ToString()))
						{
							strKey=dataTableResults.Rows[i][strKeyField].ToString();
							if(strValueField2!=string.Empty)
							{
								if(dataTableResults.Rows[i][strValueField1].ToString()==string.Empty)
									strValue=dataTableResults.Rows[i][strValueField2].ToString();
								else
									strValue=dataTableResults.Rows[i][strValueField1].ToString();
							}
							else
								strValue=dataTableResults.Rows[i][strValueField1].ToString();							
							if(strKey!=string.Empty && strValue!=string.Empty && !hashResults.ContainsKey(strKey+"-"+strValue)) 						
								hashResults.Add(strKey+"-"+strValue,strValue);						
						}
					}					
				}				
			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
			return hashResults;
		}
		
		public void SaveDataTable(DataTable dt)
		{
			string strQuery,strSQL;
			// Cleared first so ErrorMessage reports only this save; it stays null when the save
			// succeeds.
			error=null;
			try
			{
				DataTable dtNewData = new DataTable ("mytab");
				// Appends every row of dt to tblStandard on the shared connection, which must
				// already be open, since this method does not call Open; the finally block closes
				// it whatever happens. Filling from this select gives dtNewData the table's
				// columns together with its existing rows, which stay Unchanged; only the rows
				// added below are in the Added state, so Update sends just those through
				// InsertCommand.
				strQuery = "select * from tblStandard ";
	
				//Get a dataset of all columns and an empty row.
				m_oleDbDataAdapter.SelectCommand = new OleDbCommand (strQuery, m_oleDbConnection);						
				// OleDb binds parameters by position, so the @names only mark places. The 24
				// parameters are added in the same order as the column list, and each reads,
				// through its SourceColumn, the same-named column of the row being inserted; all
				// go as VarChar up to 255 characters.
				strSQL="Insert into tblStandard (intLocationId,strLocationName,intNetworktype,strStreetName,strAddress,strAdditionalAddress,strCity,strState,strAreaCode,strCountry,strLocationType,SSID,strUserName,strPassword,strPhone,strScript,strPrefix,strSuffix,VPNprofile,strZipCode,strPrice,strCoverage,strProvider,strCountryName) values(@intLocationId,@strLocationName,@intNetworktype," +
					"@strStreetName,@strAddress,@strAdditionalAddress,@strCity,@strState,@strAreaCode,@strCountry,@strLocationType,@SSID,@strUserName,@strPassword,@strPhone,@strScript," +
					"@strPrefix,@strSuffix,@VPNprofile,@strZipCode,@strPrice,@strCoverage,@strProvider,@strCountryName)";
				
				m_oleDbDataAdapter.InsertCommand=new OleDbCommand(strSQL,m_oleDbConnection);
				m_oleDbDataAdapter.InsertCommand.CommandText=strSQL;
				m_oleDbDataAdapter.InsertCommand.CommandType=CommandType.Text;
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@intLocationId",OleDbType.VarChar,255,"intLocationId"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strLocationName",OleDbType.VarChar,255,"strLocationName"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@intNetworktype",OleDbType.VarChar,255,"intNetworktype"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strStreetName",OleDbType.VarChar,255,"strStreetName"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strAddress",OleDbType.VarChar,255,"strAddress"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strAdditionalAddress",OleDbType.VarChar,255,"strAdditionalAddress"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strCity",OleDbType.VarChar,255,"strCity"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strState",OleDbType.VarChar,255,"strState"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strAreaCode",OleDbType.VarChar,255,"strAreaCode"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strCountry",OleDbType.VarChar,255,"strCountry"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strLocationType",OleDbType.VarChar,255,"strLocationType"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@SSID",OleDbType.VarChar,255,"SSID"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strUserName",OleDbType.VarChar,255,"strUserName"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strPassword",OleDbType.VarChar,255,"strPassword"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strPhone",OleDbType.VarChar,255,"strPhone"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strScript",OleDbType.VarChar,255,"strScript"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strPrefix",OleDbType.VarChar,255,"strPrefix"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strSuffix",OleDbType.VarChar,255,"strSuffix"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@VPNprofile",OleDbType.VarChar,255,"VPNprofile"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strZipCode",OleDbType.VarChar,255,"strZipCode"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strPrice",OleDbType.VarChar,255,"strPrice"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strCoverage",OleDbType.VarChar,255,"strCoverage"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strProvider",OleDbType.VarChar,255,"strProvider"));
				m_oleDbDataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("@strCountryName",OleDbType.VarChar,255,"strCountryName"));
				m_oleDbDataAdapter.Fill(dtNewData);

				// Set values for the dataset
				for(int i=0;i<dt.Rows.Count;i++)
				{
					// dt must contain all 24 columns; a missing one throws ArgumentException on
					// the first row, before Update, so nothing is written. Update runs without a
					// transaction, so if a row fails partway, rows already sent stay in the table.
					DataRow dr=dt.Rows[i];
					DataRow newrow;				
					newrow = dtNewData.NewRow();					
					newrow["intLocationId"]=dr["intLocationId"];
					newrow["strLocationName"]=dr["strLocationName"];
					newrow["intNetworktype"]=dr["intNetworktype"];
					newrow["strStreetName"]=dr["strStreetName"];
					newrow["strAddress"]=dr["strAddress"];
					newrow["strAdditionalAddress"]=dr["strAdditionalAddress"];
					newrow["strCity"]=dr["strCity"];
					newrow["strState"]=dr["strState"];
					newrow["strAreaCode"]=dr["strAreaCode"];
					newrow["strCountry"]=dr["strCountry"];
					newrow["strLocationType"]=dr["strLocationType"];
					newrow["SSID"]=dr["SSID"];
					newrow["strUserName"]=dr["strUserName"];
					newrow["strPassword"]=dr["strPassword"];
					newrow["strPhone"]=dr["strPhone"];
					newrow["strScript"]=dr["strScript"];
					newrow["strPrefix"]=dr["strPrefix"];
					newrow["strSuffix"]=dr["strSuffix"];
					newrow["VPNprofile"]=dr["VPNprofile"];
					newrow["strZipCode"]=dr["strZipCode"];
					newrow["strPrice"]=dr["strPrice"];
					newrow["strCoverage"]=dr["strCoverage"];
					newrow["strProvider"]=dr["strProvider"];
					newrow["strCountryName"]=dr["strCountryName"];
					dtNewData.Rows.Add(newrow);
				}
				
				//Now update the database with this data				
				m_oleDbDataAdapter.Update(dtNewData);				
				dtNewData.AcceptChanges();
			}
			catch(OleDbException oleExp)
			{
			// The provider message is kept for ErrorMessage and also logged; the general catch
			// below does the same for other exceptions.
			error=oleExp.Message;
			ActiveBugsHandler.Log(oleExp,"CyreZo");
			}
			catch(Exception exp)
			{
			error=exp.Message;
			ActiveBugsHandler.Log(exp,"CyreZo");
			}
			finally
			{
				this.Close();
			}
		}
		#endregion

		#region "Private method to perform database operation"

		/// <summary>
		/// open a mdb passing arguments
		/// </summary>
		/// <param name="localConnection">a OleDbconnection instance</param>
		/// <param name="Provider">Reference of microsoft jet provider</param>
		/// <param name="UserID">User login</param>
		/// <param name="Password">Password of mdb</param>
		/// <param name="DatabaseName">Full path to an mdb</param>
		/// <param name="Mode">Read/Write mode</param>
		/// <returns>true or false</returns>
		private bool open(OleDbConnection localConnection,string Provider,string	 UserID,string Password,string DatabaseName,string Mode)
		{
			// Builds a Jet connection string whose database password is the MDB_PASSWORD constant,
			// assigns it to the given local connection and opens it. Returns true on success; on
			// failure the message is logged and false is returned. The shared connection and bOpen
			// are not touched, which lets the merge methods run alongside an open shared session.
			bool b=false;
			try
			{
				StringBuilder sbConnection = new StringBuilder();												 
				sbConnection.AppendFormat("Provider={0};Jet OLEDB:Database Password=\"{1}\";User ID={2};Data Source={3};Mode={4}",
					Provider,MDB_PASSWORD,UserID,DatabaseName,Mode);				
				localConnection.ConnectionString	= sbConnection.ToString();
				localConnection.Open();										
				return	true;
			}
			catch(Exception ex)
			{
				BugsHandler.Instance.Log(LogInfoLevel.ERROR,ex.Message,"CyreZo");
			}
			return b;
		}

		/// <summary>
		/// Open a mdb passing arguments
		/// </summary>
		/// <param name="Provider">Reference of microsoft jet provider</param>
		/// <param name="UserID">User login</param>
		/// <param name="Password">Password of mdb</param>
		/// <param name="DatabaseName">Full path to an mdb</param>
		/// <param name="Mode">Read/Write mode</param>
		internal void Open(string Provider,string UserID,string Password,string DatabaseName,string Mode)
		{
			try
			{
				StringBuilder sbConnection = new StringBuilder();												 
				sbConnection.AppendFormat("Provider={0};Jet OLEDB:Database Password=\"{1}\";User ID={2};Data Source={3};Mode={4}",
					Provider,MDB_PASSWORD,UserID,DatabaseName,Mode);				
				// ConnectionString can only be changed on a closed connection, so a connection
				// still open from an earlier call is closed first. After opening, the bare file
				// name is recorded, bOpen is set and setTableType runs its queries on the new
				// connection; that order matters because the search methods read tableType to pick
				// their joins. Errors are logged and rethrown so callers' catch blocks run.
				if(m_oleDbConnection!=null && m_oleDbConnection.State == ConnectionState.Open)
					m_oleDbConnection.Close();
				m_oleDbConnection.ConnectionString	= sbConnection.ToString();
				m_oleDbConnection.Open();
				m_dbNameConnected=getDBname(DatabaseName);
				bOpen=true;
				setTableType();
			}
			catch(Exception exp)
			{
				BugsHandler.Instance.Log(LogInfoLevel.ERROR,exp.Message,"CyreZo");
				throw;
			}			
		}
		/// <summary>
		/// Close the connection
		/// </summary>
		internal void Close()
		{	
			
			try
			{
				// Resets bOpen and the connected name so lookup methods such as GetUniqueCountries
				// know they must open the file themselves. tableType is not reset, so TypeOfTable
				// still reports the last opened file.
				if(m_oleDbConnection!=null)	
					m_oleDbConnection.Close();
				bOpen=false;
				m_dbNameConnected=string.Empty;
			}
			catch(Exception exp)
			{
				BugsHandler.Instance.Log(LogInfoLevel.ERROR,exp.Message,"CyreZo");
				throw;
			}				
		}

		/// <summary>
		/// Adds a search value wrapped in wildcards the given number of times.
		/// </summary>
		private static void AddSearchParameters(ArrayList parameters,string value,int count)
		{
			// Adds the value wrapped in % wildcards count times, once per LIKE placeholder the
			// caller wrote: value "inn" with count 2 adds "%inn%" twice.
			for(int i=0;i<count;i++)
				parameters.Add("%"+value+"%");
		}

		/// <summary>
		/// Creates a command on the open connection with positional parameters.
		/// </summary>
		private static OleDbCommand CreateCommand(string query,ArrayList parameters)
		{
			// Binds every value in list order under the name "?", so the list order must match the
			// order of ? marks in the query. The command is made on the static shared connection,
			// which must be open when the command runs, not when it is created.
			OleDbCommand cmd=new OleDbCommand(query,m_oleDbConnection);
			foreach(object value in parameters)
				cmd.Parameters.AddWithValue("?",value);
			return cmd;
		}

		/// <summary>
		/// Adds a numeric value as positional parameter and returns its placeholder.
		/// </summary>
		private static string NumberParameter(ArrayList parameters,string value)
		{
			// The value is trimmed and parsed as an int: an empty or non-numeric string throws
			// FormatException and an out-of-range one throws OverflowException, both handled by
			// the caller's catch. Returning "?" lets callers splice the placeholder in the same
			// expression that adds the value, keeping both in order.
			parameters.Add(int.Parse(value.Trim()));
			return "?";
		}

		/// <summary>
		/// Adds each value of a list such as (0,1) as positional parameter and returns the placeholder list.
		/// </summary>
		private static string NumberListParameter(ArrayList parameters,string values)
		{
			// Leading "(" and trailing ")" are stripped and the rest split on commas; each item is
			// trimmed and single quotes removed before parsing. "(0,1)" and "('0','1')" both yield
			// "(?,?)" with 0 and 1 added, while "(0,)" throws because its empty item cannot be
			// parsed.
			string[] items=values.Trim().TrimStart('(').TrimEnd(')').Split(',');
			StringBuilder list=new StringBuilder("(");
			for(int i=0;i<items.Length;i++)
			{
				if(i>0)
					list.Append(",");
				list.Append(NumberParameter(parameters,items[i].Trim().Trim('\'')));
			}
			return list.Append(")").ToString();
		}

		/// <summary>
		/// Returns the logical operator used to join search terms.
		/// </summary>
		private static string LogicalOperator(string sqlOperator)
		{
			// Null counts as empty and is rejected with the rest; only AND or OR pass, in any case
			// and with surrounding spaces, so " or " returns " OR " padded for splicing.
			string op=(sqlOperator ?? "").Trim().ToUpperInvariant();
			if(op!="AND" && op!="OR")
				throw new ArgumentException("sqlOperator");
			return " "+op+" ";
		}

		/// <summary>
		/// For GUI purpose.
		/// </summary>
		public DataSet GetUniqueCountries(string dbFilePath, string country)
		{
			bool bClose = false;
			OleDbCommand oleDbLocalCommand;
			OleDbDataAdapter oleDbLocalAdapter;
			DataSet dsCountry = null;

			try
			{
				// Opens the given file only when the shared connection is closed, and then closes
				// it in finally; when a session is already open, the query runs against whatever
				// file is open and that session is left open for its owner.
				if(!bOpen)
				{
					Open("Microsoft.Jet.OLEDB.4.0","Admin","",dbFilePath,"ReadWrite");
					bClose = true;
				}

				oleDbLocalCommand = new OleDbCommand("select intCountryId,strCountryName from z_Country order by strCountryName", m_oleDbConnection);
				oleDbLocalAdapter = new OleDbDataAdapter(oleDbLocalCommand);
				dsCountry = new DataSet();
				oleDbLocalAdapter.Fill(dsCountry);
			}
			catch(Exception ex)
			{
				ActiveBugsHandler.Log(ex,"CyreZo");
			}
			finally
			{
				if(bClose)
					Close();
			}
			return dsCountry;
		}

		/// <summary>
		/// Functions for generating ids in the MDB.
		/// </summary>
		private int GetID( string query)
		{
			// ExecuteScalar returns the first column of the first row, so with "order by ... desc"
			// it yields the current maximum and the result is that plus one: a maximum pop of 120
			// gives 121. An empty table gives null and so -1; a DBNull or non-Int32 value makes
			// the cast throw, which is logged and also gives -1. Callers skip the insert on -1.
			int id = -1;
			object val = null;
			try
			{
				OleDbCommand sqlCommand= new OleDbCommand(query,m_oleDbConnection);
				val = sqlCommand.ExecuteScalar();
				if(val!=null)
					id = (int) val + 1;				
			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(LogInfoLevel.ERROR,exp.Message,"CyreZo");
			}
			return id;
			
		}

		/// <summary>
		/// Function to get international id.
		/// </summary>
		private string GetStringID( string query)
		{
			// Returns the first column of the first row as a string, or null when there is no row.
			// A DBNull or non-string value makes the cast throw, which is logged and also returns
			// null.
			try
			{
				object val = null;
				OleDbCommand sqlCommand= new OleDbCommand(query, m_oleDbConnection);
				val = sqlCommand.ExecuteScalar();
				if(val!=null)
					return (string) val;
				else
					return null;
			}
			catch(Exception exp)
			{
				BugsHandler.Instance.Log(LogInfoLevel.ERROR,exp.Message,"CyreZo");
				return null;
			}

		}

		/// <summary>
		/// Get the country id for the given country code.
		/// </summary>
		private int GetCountryID(string countryCode)
		{
			// The code is compared with LIKE; without wildcards that works as an equality test on
			// the text. Returns the id of the first matching country, or -1 when none matches, the
			// value is DBNull, or the query fails.
			int countryID = -1 ;
			try
			{
				object val = null;
				string query = "select intCountryID from z_Country where intTapiCode like ?" ;
				OleDbCommand sqlCommand= new OleDbCommand(query, m_oleDbConnection);
				sqlCommand.Parameters.AddWithValue("?",countryCode ?? "");
				val = sqlCommand.ExecuteScalar();
				if(val!=null && !val.Equals(System.DBNull.Value))
					countryID = (int)val ;
			}
			catch(Exception exp)
			{
				BugsHandler.Instance.Log(LogInfoLevel.ERROR,exp.Message,"CyreZo");
			}
			return countryID;
		}

		/// <summary>
		/// Get an id for the given city, creating the city when it does not exist.
		/// </summary>
		private int GetCityID(string cityName, string countryCode, int  stateID, int countryID )
		{
			int cityId = -1;
			try
			{
				object val = null;
				// countryID is an int, so concatenating it yields a plain number in the SQL, while
				// the city name goes as a parameter.
				string query = "select intCityID from z_CITY where intCityCountryID = " + countryID +  
					" AND strCityName like ?";
				OleDbCommand sqlCommand= new OleDbCommand(query, m_oleDbConnection);
				sqlCommand.Parameters.AddWithValue("?",cityName ?? "");
				val = sqlCommand.ExecuteScalar();
				// A missing city is created on the spot. InsertCityData reopens the shared
				// connection on the same file, so later commands in the caller run against it.
				if(val!= null )
					cityId = (int) val;
				else
					cityId = InsertCityData(cityName,countryCode, stateID, countryID);
			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(LogInfoLevel.ERROR,exp.Message,"CyreZo");
			}
			// -1 comes back when the lookup fails, or when InsertCityData fails or cannot compute
			// a new id.
			return cityId;
		}
		private ArrayList GetNewProfiles(ArrayList list)
		{
			// Builds one ? per profile for the IN list: three profiles give "IN (?,?,?)". Every
			// list item must be a DialupProfile; the cast happens before the try block, so any
			// other item throws to the caller. An empty list yields an empty IN clause; that query
			// fails, is logged, and the list returns unchanged.
			string profileNames = "";			
			for(int i=0; i< list.Count; i++)
			{	
				DialupProfile profile = (DialupProfile) list[i];
				if(i == (list.Count-1))
					profileNames = profileNames + "?";
				else
					profileNames = profileNames + "?,";
			}
			try
			{				
				string query = "select strLocationName from z_Location where strLocationName IN (" + profileNames + ")"; 
				OleDbCommand sqlCommand= new OleDbCommand(query, m_oleDbConnection);
				for(int i=0; i< list.Count; i++)
					sqlCommand.Parameters.AddWithValue("?",((DialupProfile)list[i]).Name ?? "");
				OleDbDataAdapter sqlDataAdapter = new OleDbDataAdapter(sqlCommand);
				System.Data.DataSet ds = new System.Data.DataSet();
				sqlDataAdapter.Fill(ds);
				// The list passed in is changed in place and the same instance is returned,
				// without the profiles whose Name already exists as a location name.
				if(ds.Tables.Count>= 0)
				{
					for(int i=0; i< ds.Tables[0].Rows.Count; i++)
					{						
						// For each existing name, the first match found from the end is removed
						// and the inner loop stops, so a name repeated in the list loses one copy
						// per matching row. Walking backward keeps earlier indices valid after
						// RemoveAt.
						for(int j=list.Count-1;j>=0;j--)
						{							
							DataRow sRow = ds.Tables[0].Rows[i];
							if(((DialupProfile)list[j]).Name == sRow[0].ToString())
							{
								list.RemoveAt(j);
								break;
							}
						}
					}
				}
				return list;
			}
			catch(Exception ex)
			{
				BugsHandler.Instance.Log(LogInfoLevel.ERROR,ex.Message,"CyreZo");
				return list;
			}

		}
		/// <summary>
		/// Looks for a location with the profile's country id, area code and phone and an empty
		/// provider, each compared with LIKE; the country id is sent as text. Returns whether a row
		/// came back. Any exception, including a null DialupInformation, is logged and the method
		/// returns true, so a failed check counts as an existing profile.
		/// </summary>
		private bool doesProfileExist( DialupProfile profile)
		{
			OleDbTransaction transaction = null;
			try
			{
				object val = null;
				int countryID = GetCountryID(profile.CountryCode);
				string areaCode = profile.AreaCode;
				string phone = profile.DialupInformation.Phone;
				string query = "select pop from z_Location where intLocationCountryID like ? AND strAreaCode like ? AND strPhone like ? AND strProvider like ''";				
				// The read runs inside a transaction on the shared connection that is committed
				// right after the scalar is read.
				transaction=m_oleDbConnection.BeginTransaction();
				OleDbCommand sqlCommand= new OleDbCommand(query,m_oleDbConnection, transaction);
				sqlCommand.Parameters.AddWithValue("?",countryID.ToString());
				sqlCommand.Parameters.AddWithValue("?",areaCode ?? "");
				sqlCommand.Parameters.AddWithValue("?",phone ?? "");
				sqlCommand.CommandTimeout=120;
				val = sqlCommand.ExecuteScalar();
				transaction.Commit();
				if(val!= null)		
					return true;
				else
					return false;
			}
			catch(Exception exp)
			{
				BugsHandler.Instance.Log(LogInfoLevel.ERROR,exp.Message,"CyreZo");
				return true;
			}
		}
		/// <summary>
		/// Opens the shared connection on a fixed file in the LocationDB folder, drops profiles
		/// whose name already exists, then inserts each remaining profile as a z_Location row in
		/// its own transaction. A profile that fails is rolled back and logged and the loop moves
		/// to the next one, so one bad profile does not stop the rest. The shared connection is
		/// left open afterwards with bOpen set.
		/// </summary>
		public object[] InsertProfileData(ArrayList list)
		{
			string insertQuery;	
			object[] errorIds=null;
			OleDbTransaction transaction = null;
			OleDbCommand sqlCommand = null;			
			try
			{
				string mdbfilename=System.IO.Path.Combine(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath,@"GUIPlugins\LocationDB"),"CTW Test DB.MDB");
				Open("Microsoft.Jet.OLEDB.4.0","Admin","",mdbfilename,"ReadWrite");
				list = GetNewProfiles(list);
							
				//for all the profiles in the given arraylist, extract the location data and
				//insert.
				for(int i=0; i<list.Count; i++)
				{
					try
					{
						transaction=null;
						// The next pop is computed for each profile as the current maximum plus
						// one before its insert, so the ids rise by one per inserted row; when
						// GetID returns -1 the profile is skipped without an insert.
						DialupProfile dp = (DialupProfile) list[i];
						//Get the id for the location name
						int id = GetID("select pop from z_location order by pop desc");
						
						//Get the id for the location country
						int countryId  = GetCountryID(dp.CountryCode);					
				
						// The name is cleaned before the city lookup: "AMR - Chicago Tollfree" is
						// marked toll free, loses "Tollfree" and "AMR", becomes " - Chicago ", and
						// the text after the first "-" trimmed gives "Chicago". The stored
						// location name later uses the original dp.Name, not this cleaned one.
						string profileName = dp.Name;
						string locationType = "MODEM";
						int tollfree = 0;
				
						//If the location is toll free, set the dial up profile fields accordingly.
						if(profileName.IndexOf("Tollfree") > 0 )
						{
							locationType="TOLLFREE";								
							tollfree=1;
							profileName=profileName.Replace("Tollfree","");
						}	
						if(profileName.IndexOf("AMR") > -1 )
							profileName=profileName.Replace("AMR","");
						if(profileName.IndexOf("GAR") > -1 )
							profileName=profileName.Replace("GAR","");
						if(profileName.IndexOf("GER") > -1 )
							profileName=profileName.Replace("GER","");						
						// The country code text is looked up from the id; for an unknown country
						// the id is -1, no row matches and countryCode is null, which later
						// compares unequal to "UK".
						string countryCode = GetStringID("select strCountry from z_COUNTRY where intCountryID like '" +  countryId + "'"); 
						// With no "-" in the name IndexOf returns -1, the start becomes 0 and the
						// whole trimmed name is kept.
						profileName=profileName.Substring(profileName.IndexOf("-")+1).Trim();
						
						//Get the id for the state (important for insertion into cyrezo DB format).
						int stateId = -1;
						// The state id is the area code as an int when it parses; otherwise the
						// conversion error is swallowed and it stays -1. A null area code passes
						// the check and Convert.ToInt32 turns it into 0.
						if(dp.AreaCode != "")
						{
							try
							{
								stateId= Convert.ToInt32(dp.AreaCode);
							}
							catch(Exception)
							{}
						}
						//Get the id for the city.
						int cityId  = GetCityID(profileName, countryCode, stateId,countryId);
						string areaCode = dp.AreaCode;
						// Non-toll-free rows whose country code is "UK" get the location type
						// ALL_CITIES; the bitAllCities column of the insert is filled from
						// tollfree, not from this type.
						if(countryCode == "UK" && locationType != "TOLLFREE")
							locationType = "ALL_CITIES";						
						if(id != -1)
						{							
							// Values computed in this method are written into the SQL directly:
							// id, cityId as quoted text, countryId, locationType and fixed
							// numbers. Name, area code and phone go as three ? parameters in that
							// order, with null sent as an empty string.
							string phone = dp.DialupInformation.Phone;
							//insert a new record in the mdb
							insertQuery= " insert into z_Location ([pop],[strLocationName],[intNetworkType],[intLocationCityId],[intLocationCountryId],[strAreaCode]," +
								"[strPhone],[strProvider],[media],[media_acsess_type],[isdn],[bitAllCities])values(" + 
								id +",?,4,'"+cityId +"',"+ countryId+",?,?"+
								",'','"+locationType+"',"+4+","+0+"," + tollfree +")" ;
							// The transaction is begun only after GetCityID has run, because that
							// call may reopen the shared connection through InsertCityData; a
							// transaction begun earlier would belong to the closed session.
							transaction=m_oleDbConnection.BeginTransaction();
							sqlCommand= new OleDbCommand();
							sqlCommand.CommandText=insertQuery;
							sqlCommand.Parameters.AddWithValue("?",dp.Name ?? "");
							sqlCommand.Parameters.AddWithValue("?",areaCode ?? "");
							sqlCommand.Parameters.AddWithValue("?",phone ?? "");
							sqlCommand.Connection=m_oleDbConnection;
							sqlCommand.Transaction=transaction;
							sqlCommand.CommandType=CommandType.Text;
							sqlCommand.ExecuteNonQuery();
							sqlCommand=null;
							transaction.Commit();
						}
					}
					catch(Exception exp)
					{
						// transaction is reset to null at the top of each iteration, so a rollback
						// happens only when this profile's transaction was begun.
						if(transaction!=null)
							transaction.Rollback();
						ActiveBugsHandler.Log(exp,"CyreZo");
					}
				}
				return errorIds;
			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(exp,"CyreZo");
				return errorIds;
			}
						
		}
		/// <summary>
		/// Inserts a new city name into data base and function gets the id
		/// of the new city if the given city does not exist.
		/// </summary>
		/// <param name="cityName"></param>
		/// <param name="countryCode"></param>
		/// <param name="stateID"></param>
		/// <param name="countryID"></param>
		/// <returns></returns>
		private int InsertCityData(string cityName, string countryCode, int stateID, int countryID)
		{
			string cityInsertQuery;
			OleDbTransaction transaction = null;
			OleDbCommand sqlCommand = null;
			try
			{
				//open the mdb file.
				string mdbfilename=System.IO.Path.Combine(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath,@"GUIPlugins\LocationDB"),"CTW Test DB.MDB");
				// This reopens the shared connection on the file that the profile inserts use.
				Open("Microsoft.Jet.OLEDB.4.0","Admin","",mdbfilename,"ReadWrite");
				
				//Get the id for the city.
				int cityId  = GetID("select intCityID from z_CITY order by intCityID desc");
					
				// The new city id is the current maximum plus one; with -1 nothing is inserted and
				// -1 is returned. stateID and countryID are ints written directly into the SQL, so
				// a stateID of -1 is stored as -1, while the name and country code go as
				// parameters. The insert is committed in its own transaction.
				if(cityId != -1)
				{
					//insert a new record in the mdb
					cityInsertQuery=" insert into z_CITY ([intCityID],[strCityName],[strCountryCode],[intcityStateID],[intCityCountryID])values(" + 
						cityId +",?,?," + stateID + ","+countryID +")" ;

					transaction=m_oleDbConnection.BeginTransaction();
					sqlCommand= new OleDbCommand();
					sqlCommand.CommandText=cityInsertQuery;
					sqlCommand.Parameters.AddWithValue("?",cityName ?? "");
					sqlCommand.Parameters.AddWithValue("?",countryCode ?? "");
					sqlCommand.Connection=m_oleDbConnection;
					sqlCommand.Transaction=transaction;
					sqlCommand.CommandType=CommandType.Text;
					sqlCommand.ExecuteNonQuery();
					sqlCommand=null;
					transaction.Commit();
				}
				return cityId;
			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(exp,"CyreZo");
				return -1;
			}
		}
		#endregion 
		public DataSet GetUniqueStates(string strDataBase,string country)
		{
			string strDBPath;
			bool bClose = false;
			OleDbCommand oleDbLocalCommand;
			OleDbDataAdapter oleDbLocalAdapter;
			DataSet dsCountry = null;

			try
			{
				// Opens the given file only when no session is open and then closes it in finally.
				// The country value is parsed as an int, so a non-numeric value throws, is logged,
				// and null is returned.
				if(!bOpen)
				{
					strDBPath=strDataBase;
					Open("Microsoft.Jet.OLEDB.4.0","Admin","",strDBPath,"ReadWrite");
					bClose = true;
				}

				ArrayList parameters=new ArrayList();
				oleDbLocalCommand = CreateCommand("select intStateId,strStateName from z_State " +" where intStateCountryId =" + NumberParameter(parameters,country) +" order by strStateName", parameters);
				oleDbLocalAdapter = new OleDbDataAdapter(oleDbLocalCommand);
				dsCountry = new DataSet();
				oleDbLocalAdapter.Fill(dsCountry);

			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
			finally
			{
				if(bClose)
					Close();
			}
			return dsCountry;

		}

		public DataSet GetUniqueCities(string strDataBase,string state,string country)
		{
			string strDBPath;
			bool bClose = false;
			OleDbCommand oleDbLocalCommand;
			OleDbDataAdapter oleDbLocalAdapter;
			DataSet dsCity = null;

			try
			{
				if(!bOpen)
				{
					bClose = true;
					strDBPath=strDataBase;
					Open("Microsoft.Jet.OLEDB.4.0","Admin","",strDBPath,"ReadWrite");
				}

				ArrayList parameters=new ArrayList();
				// With a state, cities of that state or with no state in the country are returned;
				// without one, only stateless cities. State "3" and country "44" bind 3 then 44,
				// matching the order of the two placeholders.
				if(state != "")
					oleDbLocalCommand = CreateCommand("select intCityId,strCityName from z_city " +
						" where  (intCityStateId is null or intCityStateId=" + NumberParameter(parameters,state)+") and intCityCountryId = " + NumberParameter(parameters,country) +" order by strCityName ", parameters);
				else
					oleDbLocalCommand = CreateCommand("select intCityId,strCityName from z_city " +
						" where  intCityStateId is null and intCityCountryId = " + NumberParameter(parameters,country) +" order by strCityName ", parameters);
				oleDbLocalAdapter = new OleDbDataAdapter(oleDbLocalCommand);
				dsCity = new DataSet();
				oleDbLocalAdapter.Fill(dsCity);

			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
			finally
			{
				if(bClose)
					Close();
			}
			return dsCity;

		}

		public DataSet GetUniqueLocationTypes(string strDataBase,string country)
		{
			string strDBPath;
			bool bClose = false;
			OleDbCommand oleDbLocalCommand;
			OleDbDataAdapter oleDbLocalAdapter;
			DataSet dsLocationType = null;

			try
			{
				// Same open-if-closed pattern as the other lookups; the location types come back
				// sorted by name, whatever the country.
				if(!bOpen)
				{
					strDBPath=strDataBase;
					Open("Microsoft.Jet.OLEDB.4.0","Admin","",strDBPath,"ReadWrite");
					bClose = true;
				}

				oleDbLocalCommand = new OleDbCommand("select intLocationTypeId, strLocationType from z_LocationType order by strLocationType", m_oleDbConnection);
				oleDbLocalAdapter = new OleDbDataAdapter(oleDbLocalCommand);
				dsLocationType = new DataSet();
				oleDbLocalAdapter.Fill(dsLocationType);

			}
			catch(Exception oldbExp)
			{
				ActiveBugsHandler.Log(oldbExp,"CyreZo");
			}
			finally
			{
				if(bClose)
					Close();
			}
			return dsLocationType;

		}

		#region Variable declaration and Constructor

		/// <summary>
		/// Both open methods put this constant into the connection string as the Jet database
		/// password; the Password arguments they receive are not used there.
		/// </summary>
		private const string MDB_PASSWORD = "<MDB_PASSWORD>"; 
		#region singleton pattern
		/// <summary>
		/// Set once by the static constructor; if the private constructor throws, the exception is
		/// swallowed, this stays null and Instance returns null.
		/// </summary>
		private static readonly DatabaseHelper instance;
		

		static DatabaseHelper()
		{
			try
			{
				instance=new DatabaseHelper();
			}
			catch
			{}
		}
		private DatabaseHelper()
		{
			// Root folder for every .mdb lookup: StartupPath\GUIPlugins\LocationDB. The file
			// listing and merge methods join file names with it.
			m_rootPath=System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath,System.IO.Path.Combine("GUIPlugins","LocationDB"));
				

			// The adapters and connection are static fields assigned here, so they exist only
			// after the singleton is built; the static CreateCommand reads m_oleDbConnection and
			// so depends on this having run.
			m_oleDbDataAdapter=new OleDbDataAdapter();
			oleDbNodeDataAdapter=new OleDbDataAdapter();
			m_oleDbConnection= new OleDbConnection();

		}
		#endregion
		/// <summary>
		/// Bare file name of the file the shared connection is on, set by Open and emptied by
		/// Close; GetUniqueGISAccessPoint compares against it to decide whether the open session
		/// can be reused.
		/// </summary>
		private string m_dbNameConnected;
	
		/// <summary>
		/// Data adapter for all type of sql operation.
		/// </summary>
		private static OleDbDataAdapter m_oleDbDataAdapter;
		/// <summary>
		/// Runs only the count queries of the two main search methods, so the detail adapter's
		/// select command is set separately for the detail query.
		/// </summary>
		private static OleDbDataAdapter oleDbNodeDataAdapter;
		
		/// <summary>
		/// Hold connection object.
		/// </summary>
		private static OleDbConnection m_oleDbConnection;
		private string error;
		/// <summary>
		/// Static flag set by Open and cleared by Close. Lookup methods read it to decide whether
		/// to open and close the file themselves, and the search methods read it before filling.
		/// </summary>
		private static bool bOpen;
		//Private variable for state.
		private static TableType tableType;
		/// <summary>
		/// Reports the layout detected for the file last opened; Close does not reset it, so it
		/// keeps that value after the connection closes.
		/// </summary>
		public TableType TypeOfTable
		{
			get
			{
				return tableType;
			}
		}
		/// <summary>
		/// Starts at Unknown and climbs while data exists: any non-empty country name gives
		/// Country; a non-empty state name then gives CountryState, and a non-empty city name too
		/// gives CountryStateCity. With countries but no states, non-empty strCity values in
		/// tblStandard give CountryCity. A query that fails, for example on a missing table, is
		/// logged and the type stays at the last level reached.
		/// </summary>
		private void setTableType()
		{
			tableType=TableType.Unknown;
			try
			{
				object val;
				OleDbCommand cmd = new OleDbCommand("select count(*)  from z_Country where strCountry<>\"\"  ", m_oleDbConnection);
				cmd.CommandType=CommandType.Text;
				val = cmd.ExecuteScalar();
				if( (int)val > 0 )
				{
					tableType = TableType.Country;
					cmd = new OleDbCommand("select count(*)  from z_State where strStateName<>\"\"  ", m_oleDbConnection);
					cmd.CommandType=CommandType.Text;
					val = cmd.ExecuteScalar();
					if((int)val > 0)
					{
						tableType = TableType.CountryState;
						cmd = new OleDbCommand("select count(*)  from z_City where strCityName<>\"\"  ", m_oleDbConnection);
						cmd.CommandType=CommandType.Text;
						val = cmd.ExecuteScalar();
						if((int)val > 0)
							tableType = TableType.CountryStateCity;
					}
					else
					{
						cmd = new OleDbCommand("select count(*)  from (select   distinct strCity from tblStandard where strCity<>\"\")  ", m_oleDbConnection);
						cmd.CommandType=CommandType.Text;
						val = cmd.ExecuteScalar();
						if((int)val > 0)
							tableType = TableType.CountryCity;
					}		
				}		
			}
			catch(Exception exp)
			{
				ActiveBugsHandler.Log(exp,"CyreZo");
			}
		}
		/// <summary>
		/// Returns the text after the last directory separator, so "C:\Data\Main.mdb" gives
		/// "Main.mdb". A path with no separator makes LastIndexOf return -1 and the whole string
		/// comes back; a null path throws inside the try and an empty string is returned.
		/// </summary>
		private string getDBname(string dbFullPath)
		{
			int dbSeparator=-1;
			string strDBname=string.Empty;
			try
			{
				dbSeparator=dbFullPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar.ToString());
				strDBname=dbFullPath.Substring(dbSeparator+1,dbFullPath.Length-(dbSeparator+1));
			}
			catch{}
			return strDBname;
		}
		
		/// <summary>
		/// Used to indicate the root path for mdb files.
		/// </summary>
		private string m_rootPath;
		#endregion
		
        /// <summary>
		/// Returns the error message.
		/// </summary>
		public string ErrorMessage
		{
			// Holds the message of the last failed SaveDataTable call, or null after a successful
			// one.
			get{ return error;	}
		}
			

		/// <summary>
		/// Return instance of DatabaseHelper class.
		/// </summary>
		public static DatabaseHelper Instance
		{
			get
			{
				// Always the same object created by the static constructor, or null when that
				// construction failed.
				return instance;
			}
		}
        
        /// <summary>
        /// Returns true if connected to Database.
        /// </summary>
        public static bool IsOpen
        {
            get
            {
                // Reports the shared flag only; it does not query the connection's actual State,
                // so it reflects the last Open or Close made through this class.
                return bOpen;
            }
        }

	}
}
