using System;
using System.Data;

namespace CyreZo
{
	/// <summary>
	/// datatable that is kept in a binary file
	/// </summary>
	[Serializable]
	public class BinaryDataTable : DataTable
	{
		/// <summary>
		/// creates a BinaryDataTable instance
		/// </summary>
		public BinaryDataTable()
		{
		}

		/// <summary>
		/// creates a BinaryDataTable instance
		/// </summary>
		/// <param name="strName">name of the table</param>
		public BinaryDataTable(string strName) : base(strName)
		{
		}
	}
}
