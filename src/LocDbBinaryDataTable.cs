using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace CyreZo
{
	/// <summary>
	/// binary serialization-deserialization datatable with security
	/// </summary>
	[Serializable]
	public class LocDbBinaryDataTable : BinaryDataTable,ISerializable
	{
		#region PRIVATE CONSTANTS
		/// <summary>
		/// Iteration count passed to PasswordDeriveBytes when deriving the key.
		/// </summary>
		private const int INT_ITERATIONS = 2;   
		/// <summary>
		/// Hash name handed to PasswordDeriveBytes, not a cipher name.
		/// </summary>
		private const string STR_DEFAULT_SYMM_ALGORITHM = "SHA1";   
		private const int INT_KEYSIZE = 128;    
		#endregion
      
		#region PRIVATE MEMBERS
		/// <summary>
		/// Key and IV are shared by every Save and Load in the process and are set only by
		/// initSecurity; while the key is null, Save and Load skip the cipher without error.
		/// </summary>
		private static byte[] m_bytarrKey;
		private static byte[] m_bytarrIV;   
		/// <summary>
		/// Matched by exact type in strToByteArray; any other type falls back to ASCII.
		/// </summary>
		private static Type m_objEncoding=typeof(System.Text.UTF8Encoding);
		/// <summary>
		/// Incremented once per getDistinctValues call, and reset only when MaxCallers is set to 0.
		/// </summary>
		private static int m_intCallers=0;
		private static int m_intMaxCallers=0;
		private static string m_strDBConString="";
		#endregion

		#region PUBLIC STATIC FUNCTIONS
		/// <summary>
		/// The string db connection
		/// </summary>
        public static string DBConString 
        {
            get{return(m_strDBConString);}
            set
            {
                m_strDBConString = value;
            }
        }
                
		/// <summary>
		/// The maxmimum number of asynchronous threads that need to be called
		/// </summary>
		public static int MaxCallers
		{
			get
			{return(m_intMaxCallers);}
			set
			{
				// Same lock object as the counter increment in getDistinctValues, so setting the
				// maximum and counting do not interleave.
				lock(m_intCallers.GetType())
				{
					m_intMaxCallers=value;
					// Setting 0 also zeroes the count, which readies the counter for the next
					// batch of calls.
					if (m_intMaxCallers==0)
						m_intCallers=0;
				}
			}
		}

		/// <summary>
		/// The current number of asynchronous threads that have been called
		/// </summary>
		public static int CurrentCallers
		{
			get{return(m_intCallers);}
		}

		/// <summary>
		/// the encoding to be used
		/// </summary>
		public static Type SecurityEncoding
		{
			get{return(m_objEncoding);}
			set{m_objEncoding=value;}
		}
		#endregion

		#region PRIVATE STATIC FUNCTIONS
		/// <summary>
		/// convert a string to byte array based on encoding set
		/// </summary>
		/// <param name="strSource">string to convert to byte array</param>
		/// <returns>byte array of the string</returns>
		private static byte[] strToByteArray(string strSource)
		{
			byte[] bytSource=new byte[0];
			// Exact type comparison, so a subclass of one of these encodings falls through to
			// ASCII.
			if (m_objEncoding==typeof(System.Text.ASCIIEncoding)) 
			bytSource=(new System.Text.ASCIIEncoding()).GetBytes(strSource);   
			else if(m_objEncoding==typeof(System.Text.UnicodeEncoding))
			bytSource=(new System.Text.UnicodeEncoding()).GetBytes(strSource);   
			else if (m_objEncoding==typeof(System.Text.UTF8Encoding))
			bytSource=(new System.Text.UTF8Encoding()).GetBytes(strSource);   
			else 
			bytSource=(new System.Text.ASCIIEncoding()).GetBytes(strSource);   
			return(bytSource);         
		}

		/// <summary>
		/// generates a key and IV based on the supplied initialization vector, salt value and src using Rfc2898 (=PKCS#5 v2.0) derived bytes
		/// </summary>
		/// <param name="strInitVector">initialization vector</param>
		/// <param name="strSaltValue">salt value</param>
		/// <param name="strSource">string to generate the keys from</param>
		/// <param name="bytarrIV">initialization vector byte array generated</param>
		/// <returns>key byte array</returns>
		private static byte[] generateKeyIV_SHA1(string strInitVector, string strSaltValue, string strSource, out byte[] bytarrIV)
		{
			int intLength;
   
			//check the encoding
			if (m_objEncoding==null)
				throw(new ApplicationException("Encoding not specified."));
                  
			//check the key length
			intLength=strInitVector.Length;
			if (m_objEncoding==typeof(System.Text.ASCIIEncoding))
			{
				if (intLength<16)
					throw(new ApplicationException("Invalid key size. Must be = 16 bytes."));
			}   
			else if (m_objEncoding==typeof(System.Text.UnicodeEncoding))
			{
				if (intLength<8)
					throw(new ApplicationException("Invalid key size. Must be = 8 bytes."));
			}   
			else if (m_objEncoding==typeof(System.Text.UTF8Encoding))
			{
				if (intLength<16)
					throw(new ApplicationException("Invalid key size. Must be = 16 bytes."));
			}
			else
			{
				if (intLength<16)
					throw(new ApplicationException("Invalid key size. Must be = 16 bytes."));
			}
                                 
			PasswordDeriveBytes objPDB;
			byte[] bytarrSaltValue;
			byte[] bytarrKey;
    
			// The IV is the encoded init vector string itself; only the key is derived.
			bytarrIV=strToByteArray(strInitVector);
			bytarrSaltValue=strToByteArray(strSaltValue);
    
			objPDB=new PasswordDeriveBytes(strSource,bytarrSaltValue,STR_DEFAULT_SYMM_ALGORITHM,INT_ITERATIONS);
			// 128 bits / 8 = 16 key bytes.
			bytarrKey=objPDB.GetBytes(INT_KEYSIZE/8);
    
			return(bytarrKey);
		}
		#endregion

		/// <summary>
		/// creates a BinaryDataTable instance
		/// </summary>
		public LocDbBinaryDataTable()
		{
							
		}
		
		/// <summary>
		/// creates a BinaryDataTable instance
		/// </summary>
		/// <param name="strName">name of the table</param>
		public LocDbBinaryDataTable(string strName) : base(strName)
		{
		}

		/// <summary>
		/// called for deserialization
		/// </summary>
		/// <param name="info">serialization info</param>
		/// <param name="context">streaming context</param>
		protected LocDbBinaryDataTable(SerializationInfo info,StreamingContext context)
		{
			int intLoop1;
			ArrayList arrlColumns;
			ArrayList arrlTypes;
			ArrayList arrlRows;
			
			// Keys must match those written in GetObjectData; column names and type names are
			// parallel lists, paired by index.
			arrlColumns=(ArrayList)info.GetValue("BDTCLMN",typeof(ArrayList));
			arrlTypes=(ArrayList)info.GetValue("BDTCLMT",typeof(ArrayList));
			arrlRows=(ArrayList)info.GetValue("BDTR",typeof(ArrayList));
			
			for (intLoop1=0;intLoop1<arrlColumns.Count;intLoop1++)
				Columns.Add(arrlColumns[intLoop1].ToString(),Type.GetType(arrlTypes[intLoop1].ToString()));
			
			// Each row is an object[] holding values in column order.
			for (intLoop1=0;intLoop1<arrlRows.Count;intLoop1++)
				Rows.Add((object[])arrlRows[intLoop1]);
			
			// Marks the restored rows Unchanged rather than Added.
			AcceptChanges();
		}

		/// <summary>
		/// called for serialization
		/// </summary>
		/// <param name="info">serialization info</param>
		/// <param name="context">streaming context</param>
		void ISerializable.GetObjectData(SerializationInfo info,StreamingContext context)
		{
			// Only column names, type names and row values are written; the table name, keys and
			// constraints are not kept.
			ArrayList arrlColumns=new ArrayList();
			ArrayList arrlTypes=new ArrayList();
			ArrayList arrlRows=new ArrayList(); 
                  
			foreach (DataColumn dtCol in Columns)
			{
				arrlColumns.Add(dtCol.ColumnName);
				arrlTypes.Add(dtCol.DataType.FullName);
			}

			foreach (DataRow dtRow in Rows)
				arrlRows.Add(dtRow.ItemArray);
                  
			info.AddValue("BDTCLMN",arrlColumns);
			info.AddValue("BDTCLMT",arrlTypes);
			info.AddValue("BDTR",arrlRows);
		}

		#region PUBLIC STATIC FUNCTIONS
		/// <summary>
		/// initialize the security vectors
		/// </summary>
		/// <param name="strInitVector">initialization vector to use</param>
		/// <param name="strSaltValue">salt value</param>
		/// <param name="strSource">source string</param>
		public static void initSecurity(string strInitVector,string strSaltValue,string strSource)
		{
			try
			{
				// Key and IV are replaced together; callers must run this before Save or Load if
				// they want encryption.
				m_bytarrKey=generateKeyIV_SHA1(strInitVector,strSaltValue,strSource,out m_bytarrIV);                  
			}
			catch(Exception objEx)
			{
				// Any failure, including a null init vector string, surfaces as this exception
				// with the cause inside.
				throw(new ApplicationException("Unable to generate keys.",objEx));   
			}
		}
		/// <summary>
		/// save a binary datatable
		/// </summary>
		/// <param name="objBDT">binary datatable to save</param>
		/// <param name="strPath">path to save to</param>
		/// <param name="blnEncrypt">if should encrypt</param>
		public static void Save(BinaryDataTable objBDT,string strPath,bool blnEncrypt)
		{
			StreamWriter sw=null;
			try 
			{
				// Open the file that the data is serialized to.
				BinaryFormatter bf = new BinaryFormatter();
				
				// The writer is used only for its underlying stream, so its text encoding never
				// applies; an existing file is overwritten.
				sw=new StreamWriter(strPath);
				
				// Serialize the datatable to the file, encrypted when asked and the keys are initialized.
				if (blnEncrypt && m_bytarrKey!=null)
				{
					CryptoStream cs=new CryptoStream(sw.BaseStream,Rijndael.Create().CreateEncryptor(m_bytarrKey,m_bytarrIV),CryptoStreamMode.Write);
					bf.Serialize(cs,objBDT);
					// Writes the last padded block; closing the writer alone would leave it out of
					// the file.
					cs.FlushFinalBlock();
				}
				else
					bf.Serialize(sw.BaseStream,objBDT); 
			}
			catch(Exception objEx)
			{
				throw(new ApplicationException("Unable to save datatable.",objEx));
			}
			finally
			{
				if (sw!=null)
					sw.Close();				
			}
		}

		/// <summary>
		/// load a binary datatable
		/// </summary>
		/// <param name="strPath">path to load from</param>
		/// <param name="blnDecrypt">if should decrypt</param>
		/// <returns>the binary datatable loaded</returns>
		public static BinaryDataTable Load(string strPath,bool blnDecrypt)
		{
			StreamReader sr=null;
			BinaryDataTable objBDT=null;
			try
			{
				// Open the file containing the data that you want to deserialize.
				BinaryFormatter bf = new BinaryFormatter();
				// The binder limits deserialization to the types a saved table holds.
				bf.Binder=new LocDbBinder();
				sr=new StreamReader(strPath);
				Stream objStream=sr.BaseStream;
				// Must match the key and encryption choice used by Save, or deserialization fails
				// and is rethrown wrapped.
				if (blnDecrypt && m_bytarrKey!=null)
					objStream=new CryptoStream(sr.BaseStream,Rijndael.Create().CreateDecryptor(m_bytarrKey,m_bytarrIV),CryptoStreamMode.Read);

				// Deserialize the datatable from the file and 
				// assign the reference to the local variable.
				objBDT = (BinaryDataTable) bf.Deserialize(objStream);
			}
			catch(Exception objEx)
			{
				throw(new ApplicationException("Unable to load datatable.",objEx));
			}
			finally
			{
				if (sr!=null)
					sr.Close();                  
			}
			
			return(objBDT);            
		}

		/// <summary>
		/// create a binary datatable and load it from the supplied datatable
		/// </summary>
		/// <param name="objDT">datatable to load the data from</param>
		/// <returns>the binary datatable created</returns>
		public static BinaryDataTable getBinaryDataTable(DataTable objDT)
		{
			// The copy is a LocDbBinaryDataTable so that it serializes through GetObjectData.
			LocDbBinaryDataTable objBDT=new LocDbBinaryDataTable(); 
			foreach(DataColumn objCol in objDT.Columns)
				objBDT.Columns.Add(new DataColumn(objCol.ColumnName,Type.GetType(objCol.DataType.FullName)));

			foreach(DataRow objRow in objDT.Rows)
			{
				DataRow objNewRow=objBDT.NewRow();
				// Assigning ItemArray copies the values into the new row.
				objNewRow.ItemArray=objRow.ItemArray;
				objBDT.Rows.Add(objNewRow);
			}
			
			return(objBDT);
		}

		/// <summary>
		/// get the latest WIFI databse
		/// </summary>
		/// <returns>the datatable with all wifi locations</returns>
		public static DataTable getLatestWiFiDB()
		{
			SqlConnection objCon=null;
			SqlCommand objComm;
			SqlDataAdapter objDA;
			DataSet objDS;
			DataTable objDT=null;

			objDA=null;
			objComm=null;
			try
			{     
				// DBConString must be set before this call.
				objCon=new SqlConnection(m_strDBConString);
				objCon.Open();
				objComm=new SqlCommand("select * from dbo.getAllWiFiLocs()", objCon); 
				objDA=new SqlDataAdapter(objComm);
				objDS=new DataSet();
				objDA.Fill(objDS);
				// Only the first result table is returned.
				objDT=objDS.Tables[0];                  
			}
			catch(Exception objEx)
			{
				throw(new ApplicationException("Unable to retrieve latest wifi database.",objEx));
			}
			finally
			{
				if (objCon!=null)
					objCon.Close();
				if (objDA!=null)
					objDA.Dispose();
				if (objComm!=null)
					objComm.Dispose();
				if (objCon!=null)
					objCon.Dispose();
			}

			return(objDT);
		}

		/// <summary>
		/// get distinct values for a particular column-s based on other column values
		/// </summary>
		/// <param name="objBDT">binary datatable to operate on</param>
		/// <param name="strKeyColName">column to group on</param>
		/// <param name="strValColName1">if value column with all values of nonblank exists then column to read from</param>
		/// <param name="strValColName2">if value column with blank values also exits then column to read from for blank value of other</param>
		/// <param name="strKeyCol">returns the column to be used for group</param>
		/// <param name="strValCol1">returns column with blank values also</param>
		/// <param name="strValCol2">returns the column with all nonblank values</param>
		/// <returns>a hashtable</returns>
		public static Hashtable getDistinctValues(BinaryDataTable objBDT,string strKeyColName,string strValColName1,string strValColName2,
										  out string strKeyCol,out string strValCol1,out string strValCol2)
		{
			// Entries are keyed "key-value" and hold the value; rows whose key or value is empty
			// are skipped.
			Hashtable objHT=new Hashtable();

			// The outputs echo the inputs so an async callback can tell which column a result
			// belongs to.
			strKeyCol=strKeyColName;
			strValCol1=strValColName1;
			strValCol2=strValColName2;
			
			try
			{
				for (int intLoop1=0;intLoop1<objBDT.Rows.Count;intLoop1++)
					if(!objHT.ContainsKey(objBDT.Rows[intLoop1][strKeyCol].ToString()))
					{
						string strKey=objBDT.Rows[intLoop1][strKeyCol].ToString();
						string strVal;
						// With a second value column, an empty first value falls back to it: city
						// "Paris", state "", country "FR" gives entry "Paris-FR" holding "FR".
						if (strValColName2!=string.Empty)
						{
							if (objBDT.Rows[intLoop1][strValCol1].ToString()==string.Empty)
								strVal=objBDT.Rows[intLoop1][strValCol2].ToString();
							else
								strVal=objBDT.Rows[intLoop1][strValCol1].ToString();
						}
						else
							strVal=objBDT.Rows[intLoop1][strValCol1].ToString();

						if (strKey!=string.Empty && strVal!=string.Empty)
							if (!objHT.ContainsKey(strKey+"-"+strVal))
							objHT.Add(strKey+"-"+strVal,strVal);
					}
			}
			catch(Exception objEx)
			{
				ApplicationException objAppEx=new ApplicationException("Unable to retrieve distinct values. "+strKeyCol,objEx);
				strKeyCol=strValCol1=strValCol2=strValColName1=strValColName2=strKeyColName="";        
				throw(objAppEx);
			}
			finally
			{
				// Counted in finally so a failed call still advances the count toward MaxCallers.
				lock(m_intCallers.GetType())
				{
					m_intCallers++;
				}
			}
			return(objHT);
		}
		#endregion		

		/// <summary>
		/// lets only the types that a saved datatable holds be read from a file
		/// </summary>
		private sealed class LocDbBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName,string typeName)
			{
				// Row lists, DBNull values (through UnitySerializationHolder) and Guid values are
				// the only other types allowed.
				if (typeName==typeof(LocDbBinaryDataTable).FullName)
					return(typeof(LocDbBinaryDataTable));
				// row lists, DBNull values (held by UnitySerializationHolder) and Guid values
				if (typeName==typeof(ArrayList).FullName || typeName=="System.UnitySerializationHolder" || typeName==typeof(Guid).FullName)
					return(typeof(object).Assembly.GetType(typeName));
				throw(new SerializationException("Type not allowed in a datatable file: "+typeName));
			}
		}
	}
}
