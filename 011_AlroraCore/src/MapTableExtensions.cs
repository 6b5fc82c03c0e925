/*
 * Fetches a column's extender from key "0", creating and storing one on first call so later calls
 * share it.
 */
using System.Data;

namespace Alrora.Core
{
	public static class MapTableExtensions
	{
		public static DataColumnExtender GetExtender(this System.Data.DataColumn dc)
		{
			var ext = dc.ExtendedProperties["0"] as DataColumnExtender;
			if(ext == null)
			{
				ext = new DataColumnExtender(dc);
				dc.ExtendedProperties["0"] = ext;
			}
			return ext;
		}
	}
}
