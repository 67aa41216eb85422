/*
 * Serves one shared location table to the search screens: OpenWiFiDB loads it from a .wdb file
 * through LocDbBinaryDataTable.Load, GetLocDbSearchResult filters it into a read-only DataView,
 * and getWiFiValues fills WiFiValues with distinct values. getWiFiValues starts six
 * getDistinctValues calls in parallel and blocks on loadingDone; endOfGetWiFiValues stores each
 * result and sets the event once LocDbBinaryDataTable's caller counter reaches MaxCallers. All
 * state is static, so every user of Instance shares one table and one set of values.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Security.Cryptography;

namespace CyreZo
{

	/// <summary>
	/// main entry point for lcoation database
	/// </summary>
	public class WDBHelper
	{
		#region PRIVATE MEMBERS
		/// <summary>
		/// Manual-reset, so a single Set releases the waiting getWiFiValues; created unsignalled by
		/// the private constructor when the static instance is built.
		/// </summary>
		private static ManualResetEvent loadingDone;
		private static readonly WDBHelper instance = new WDBHelper(); 
		
		/// <summary>
		/// main object
		/// </summary>
		static BinaryDataTable m_objBDT;
		
		/// <summary>
		/// all unique values
		/// </summary>
		static LocDbUniqueValuesType m_objUValues;
		
		/// <summary>
		/// name of the current datatbase loaded
		/// </summary>
		static string wdbFileName;
		
		#endregion
		
		#region PUBLIC MEMBERS				
		
		/// <summary>
		/// WDBInstance used for singleton instance
		/// </summary>
		public static WDBHelper Instance
		{
			get
			{
				return instance;
			}
		}
		
		/// <summary>
		/// Values for wifi
		/// </summary>
		public static LocDbUniqueValuesType WiFiValues
		{
			get{return(m_objUValues);}
			set{m_objUValues=value;}
		}		
		
		/// <summary>
		/// File name of the loaded DB
		/// </summary>
		public static string WDBFileName
		{
			get{return(wdbFileName);}
			set{wdbFileName=value;}
		}		
		
		/// <summary>
		/// WiFiDB 
		/// </summary>
		public static BinaryDataTable WiFiDB
		{
			get{return(m_objBDT);}
			set{m_objBDT=value;}
		}	
		
		#endregion
		
		#region PRIVATE MEMBERS
		private WDBHelper()
		{
			loadingDone = new ManualResetEvent(false);
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside its quoted RowFilter literal, e.g.
		/// O'Brien becomes O''Brien.
		/// </summary>
		private static string escapeFilterValue(string strValue)
		{
			return(strValue.Replace("'","''"));
		}

		/// <summary>
		/// Brackets each LIKE wildcard and bracket character so it matches literally, and doubles
		/// quotes, e.g. A*B's becomes A[*]B''s.
		/// </summary>
		private static string escapeLikeValue(string strValue)
		{
			StringBuilder sbValue=new StringBuilder();
			foreach(char chrValue in strValue)
			{
				if (chrValue=='*' || chrValue=='%' || chrValue=='[' || chrValue==']')
					sbValue.Append('[').Append(chrValue).Append(']');
				else if (chrValue=='\'')
					sbValue.Append("''");
				else
					sbValue.Append(chrValue);
			}
			return(sbValue.ToString());
		}
		#endregion
		
		#region PUBLIC FUNCTIONS				
		
		/// <summary>
		/// Get the WiFi Locations from a combination of filters
		/// </summary>
		public DataView GetLocDbSearchResult(string strDataBase, string strNetworkType,string strCountry,string strState,string strCity,string strHotelChain,string strLocationType)
		{
			DataView objDV= null;
			string strFilter="";

			try
			{                  					
				// Each non-empty criterion adds one comparison joined by and; if all are empty the
				// filter stays empty and the view shows every row. Example: France and Paris give
				// strCountryName='France' and strCity = 'Paris'.
				if(strNetworkType !="") 
					strFilter=" intNetworkType="+strNetworkType+"";
				
				if(strCountry !="") 
				{
					if(strFilter!="")					
						strFilter =strFilter +" and  strCountryName='"+ escapeFilterValue(strCountry)+"'";   
					else
						strFilter ="  strCountryName='"+ escapeFilterValue(strCountry)+"'";     
				}

				if(strState !="") 
				{
					if(strFilter!="")					
						strFilter= strFilter+" and  strState='"+escapeFilterValue(strState)+"'";   
					else
						strFilter ="  strState='"+ escapeFilterValue(strState)+"'";                          
				}

				if(strCity !="") 
				{
					if(strFilter!="")
						strFilter = strFilter +" and  strCity = '"+escapeFilterValue(strCity)+"'";     
					else
						strFilter ="  strCity='"+ escapeFilterValue(strCity)+"'";     
				}

				// Matches the text anywhere in the location name or the address; the parentheses
				// keep the or apart from the and terms.
				if(strHotelChain !="")
				{
					if(strFilter!="")
						strFilter = strFilter +"  and ( strLocationName like '%"+escapeLikeValue(strHotelChain)+"%' or strAddress  like '%"+escapeLikeValue(strHotelChain)+"%') ";  
					else
						strFilter =" ( strLocationName like '%"+escapeLikeValue(strHotelChain)+"%' or strAddress  like '%"+escapeLikeValue(strHotelChain)+"%') ";  
					
				}
      
				
				if(strLocationType !="") 
				{
					if(strFilter!="")
						strFilter =strFilter +" and  strLocationType='"+ escapeFilterValue(strLocationType)+"'";   
					else
						strFilter ="  strLocationType='"+ escapeFilterValue(strLocationType) +"'";                   
				}
			

				try
				{                
					// Only records the file name; the rows come from whatever table m_objBDT
					// already holds.
					wdbFileName=strDataBase;
					GUIFuncLib.ActiveBugsHandler.Log(LogInfoLevel.InformOnly ,"Search criteria : " + strFilter.Trim() ,"CyreZo");		
					// A filter that cannot be parsed throws here; the error is logged and null is
					// returned instead of a view.
					objDV=new DataView(m_objBDT,strFilter.Trim(),"",DataViewRowState.CurrentRows);
					// Read-only so a bound grid cannot add, delete or edit rows of the shared
					// table.
					objDV.AllowNew=objDV.AllowDelete=objDV.AllowEdit=false;                  
					
				}       
				catch(Exception objEx)
				{              
					GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");				
				}              
                       
			}
			catch(Exception objEx)
			{
			
				GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");				
			}
			
			return(objDV);
		}

		/// <summary>
		/// Get the list of all Databases 
		/// </summary>
		public Hashtable getDatabaseProviders()
		{

			Hashtable htProviders=null;

			try
			{
				// Looks in GUIPlugins\LocationDB under the program folder; a missing folder or any
				// error yields null.
				string strLocDbFileLocation = Path.Combine(Application.StartupPath,@"GUIPlugins\LocationDB");

				if (Directory.Exists(strLocDbFileLocation))
				{
				htProviders=new Hashtable();
					for(int i=0;i< Directory.GetFiles(strLocDbFileLocation, "*.wdb").Length;i++)
					{
						FileInfo objFileInfo=new FileInfo(Directory.GetFiles(strLocDbFileLocation, "*.wdb")[i].ToString() );
						// The key drops the four-character .wdb extension and the value keeps the
						// full name, e.g. Europe.wdb gives key Europe, value Europe.wdb.
						htProviders.Add(objFileInfo.Name.Substring(0,objFileInfo.Name.Length-4),objFileInfo.Name);
					}
				}
			}
			catch(Exception objEx)
			{
				GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");
			}
			return(htProviders);
		}
		

			
		/// <summary>
		/// getter values as per pre-defined criteria.
		/// </summary>
		public Hashtable getNetworkType()
		{
			Hashtable htNetType=null;
			try
			{                
				htNetType=new Hashtable();
				// The values are numeric codes, which fit the unquoted intNetworkType comparison
				// built by GetLocDbSearchResult.
				htNetType.Add("DIALUP","0");
				htNetType.Add("WLAN","1");
                        
			}
			catch(Exception objEx)
			{
				GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");
			}
			return htNetType;
		}
		
		/// <summary>
		/// getter values as per pre-defined criteria.
		/// </summary>
		public Hashtable getHotelChain()
		{
			Hashtable htHotelChain=null;
			try
			{                
				htHotelChain=new Hashtable();
				// Fixed list whose keys equal their values.
				htHotelChain.Add("Marriot","Marriot");
				htHotelChain.Add("Holiday Inn","Holiday Inn");
				htHotelChain.Add("Hilton","Hilton");
				htHotelChain.Add("Sheraton","Sheraton");
				htHotelChain.Add("Radisson SAS","Radisson SAS");
				htHotelChain.Add("SofiTel","SofiTel");
                         
			}
			catch(Exception objEx)
			{
				GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");
			}
			return htHotelChain;
		}
		
		#endregion
		

		/// <summary>
		/// opens the WiFiDB from file
		/// </summary>
		internal  void OpenWiFiDB()
		{
			try
			{
				// Loads only when no table is held and a file name is set, so a reload needs
				// CloseWiFiDB first; Load decrypts only if initSecurity has set the key.
				if (m_objBDT==null)
				{
					if (WDBFileName!="")
					{
						m_objBDT=LocDbBinaryDataTable.Load(Path.Combine(Path.Combine(Application.StartupPath,@"GUIPlugins\LocationDB"),WDBFileName),true);
					}
				}
				else
					GUIFuncLib.ActiveBugsHandler.Log(LogInfoLevel.InformOnly ,"Binary DataTable not is filled as previous instance is not null.","CyreZo");

			}
			catch(Exception objEx)
			{
				GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");
			}
		}
		
		internal void CloseWiFiDB()
		{

			try
			{
				GUIFuncLib.ActiveBugsHandler.Log(LogInfoLevel.InformOnly ,"Trying to close WiFi Db" ,"CyreZo");
				if(m_objBDT!=null)
				{
					// Nulling the field lets the next OpenWiFiDB load a fresh copy.
					m_objBDT.Dispose();
					m_objBDT=null;
				}
				else
					GUIFuncLib.ActiveBugsHandler.Log(LogInfoLevel.InformOnly ,"Wifi Db already closed" ,"CyreZo");

			}
			catch(Exception objEx)
			{
				GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");
			}
		}

		/// <summary>
		/// get all unique values from WiFi Db
		/// </summary>
		public void getWiFiValues()
		{
			try
			{

				// Close then open forces a reload from the current WDBFileName before values are
				// gathered.
				CloseWiFiDB();	
				OpenWiFiDB();
				
				// Reset before the calls start so a Set left over from the last run cannot end the
				// wait early; MaxCallers 6 matches the six BeginInvoke calls below.
				loadingDone.Reset();
				LocDbBinaryDataTable.MaxCallers=6;
				// These empty tables remain for any kind whose call has not finished when the wait
				// ends.
				m_objUValues=new LocDbUniqueValuesType();

				//States - all
				WDBWiFiAsyncProcDelegate objDel=new WDBWiFiAsyncProcDelegate(LocDbBinaryDataTable.getDistinctValues);
				string strKeyCol,strValCol1,strValCol2;
				// The out arguments here stay unused; endOfGetWiFiValues gets them from EndInvoke.
				// Entries are keyed key-value, e.g. state CA in country US gives CA-US with value
				// US; rows with a blank key or value are skipped.
				objDel.BeginInvoke(m_objBDT,"strState","strCountry","",out strKeyCol,out strValCol1,out	strValCol2,new AsyncCallback(endOfGetWiFiValues),objDel);
				
				//Locations - all
				objDel=new WDBWiFiAsyncProcDelegate(LocDbBinaryDataTable.getDistinctValues);				
				objDel.BeginInvoke(m_objBDT,"strLocationName","strLocationName","",out strKeyCol,out strValCol1,out	strValCol2,new AsyncCallback(endOfGetWiFiValues),objDel);
				
				//Cities  - all
				objDel=new WDBWiFiAsyncProcDelegate(LocDbBinaryDataTable.getDistinctValues);				
				// Cities take the state as value, or the country when the state is blank: Paris
				// with no state in FR gives Paris-FR with value FR.
				objDel.BeginInvoke(m_objBDT,"strCity","strState","strCountry",out strKeyCol,out strValCol1,out	strValCol2,new AsyncCallback(endOfGetWiFiValues),objDel);
				
				//Countries - all
				objDel=new WDBWiFiAsyncProcDelegate(LocDbBinaryDataTable.getDistinctValues);				
				objDel.BeginInvoke(m_objBDT,"strCountryName","strCountry","",out strKeyCol,out strValCol1,out	strValCol2,new AsyncCallback(endOfGetWiFiValues),objDel);

				//Providers - all
				objDel=new WDBWiFiAsyncProcDelegate(LocDbBinaryDataTable.getDistinctValues);				
				objDel.BeginInvoke(m_objBDT,"strProvider","strCountry","",out strKeyCol,out strValCol1,out	strValCol2,new AsyncCallback(endOfGetWiFiValues),objDel);

				//Location Types - all
				objDel=new WDBWiFiAsyncProcDelegate(LocDbBinaryDataTable.getDistinctValues);				
				objDel.BeginInvoke(m_objBDT,"strLocationType","strLocationType","",out strKeyCol,out strValCol1,out	strValCol2,new AsyncCallback(endOfGetWiFiValues),objDel);

				//wait for all the callers to be returned or 10 seconds is over
				loadingDone.WaitOne(10000,true);
			}
			catch(Exception objEx)
			{
				GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");
			}
		}
		
		/// <summary>
		/// to be invoked by async call above when returned
		/// </summary>
		/// <param name="objResult">result of the async call</param>
		public void endOfGetWiFiValues(IAsyncResult objResult)
		{
			try
			{
				string strKeyCol,strValCol1,strValCol2;
				// Runs on a thread pool thread; the delegate comes back through AsyncState because
				// each BeginInvoke passed itself as the state object.
				WDBWiFiAsyncProcDelegate objDel=(WDBWiFiAsyncProcDelegate)objResult.AsyncState;
				// EndInvoke rethrows any getDistinctValues failure, which is logged below; that
				// call still counted, but this callback then skips the completion check.
				Hashtable objHT=objDel.EndInvoke(out strKeyCol,out	strValCol1,out	strValCol2,objResult);

				switch(strKeyCol)
				{
					case "strState" :
						m_objUValues.States=objHT;
						break;					
					case "strLocationName" :
						m_objUValues.Locations=objHT;
						break;					
					case "strCity" :
						m_objUValues.Cities=objHT;
						break;					
					case "strCountryName" :
						m_objUValues.Countries=objHT;
						break;					
					case "strProvider" :
						m_objUValues.Providers=objHT;
						break;					
					case "strLocationType" :
						m_objUValues.LocationTypes=objHT;
						break;					
				}

				//if count  match exit
				if (LocDbBinaryDataTable.CurrentCallers==LocDbBinaryDataTable.MaxCallers)
				{
					LocDbBinaryDataTable.MaxCallers=0;
					loadingDone.Set();
				}
			}
			catch(Exception objEx)
			{
				GUIFuncLib.ActiveBugsHandler.Log(objEx,"CyreZo");
			}

		}
	   
		
	}
}
