/*
 * Declares the delegate types and table kinds shared by the location database code;
 * WDBWiFiAsyncProcDelegate matches getDistinctValues so WDBHelper can run it through BeginInvoke
 * and EndInvoke.
 */
using System.Collections;

namespace CyreZo
{
	public delegate void FillWaitAsyncProcDelegate();

	/// <summary>
	/// kind of table by the place columns it holds
	/// </summary>
	public enum TableType : int
	{
		Unknown = 0,
		Country = 1,
		CountryState = 2,
		CountryCity = 3,
		CountryStateCity = 4,
	}

	internal delegate bool WDBVoidMethodDelegate();

	internal delegate void WDBVoidMethodDelegate2();

	internal delegate Hashtable WDBWiFiAsyncProcDelegate(BinaryDataTable objBDT,string strKeyColName,string strValColName1,string strValColName2,
										  out string strKeyCol,out string strValCol1,out string strValCol2);

	internal delegate void WDBWiFiDBLoadDelegate(string strPath,bool blnEncrypt);
}
