/*
 * Three date-range enums share member names but not numbers, so casting one to another shifts the
 * meaning.
 */
using Alrora.Share;
using Alrora.Core;
using Alrora.Share.Entity;

public enum DateRanges
{
	Today,
	Last_2_Days,
	Last_7_Days,
	Last_30_Days,
	All
}

namespace Alrora.Share
{
	public enum DateRangesWithCustom
	{
		Today,
		Last_2_Days,
		Last_7_Days,
		Last_30_Days,
		Custom
	}

	/// <summary>
	/// All comes first here, so Today is 1, not 0.
	/// </summary>
	public enum DateRangesWithCustomAndAll
	{
		All,
		Today,
		Last_2_Days,
		Last_7_Days,
		Last_30_Days,
		Custom
	}
}
