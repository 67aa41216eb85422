/*
 * Holds six hashtables of distinct location values, each created empty here;
 * WDBHelper.getWiFiValues replaces them with results from LocDbBinaryDataTable.getDistinctValues.
 */
using System.Collections;

namespace CyreZo
{
	/// <summary>
	/// unique values found in the location database
	/// </summary>
	public class LocDbUniqueValuesType
	{
		public Hashtable States;		
		public Hashtable Locations;		
		public Hashtable Cities;				
		public Hashtable Countries;		
		public Hashtable Providers;		
		public Hashtable LocationTypes;		
		
		public LocDbUniqueValuesType()
		{
			States = new Hashtable();
			Locations = new Hashtable();
			Cities = new Hashtable();
			Countries = new Hashtable();
			Providers = new Hashtable();
			LocationTypes = new Hashtable();
		}
	}
}
