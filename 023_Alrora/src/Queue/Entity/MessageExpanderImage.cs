/*
 * Three states; None is 0, so a default value is None.
 */
using System.Collections.Generic;

namespace Alrora.Queue.Entity
{
	public enum MessageExpanderImage
	{
		None,
		Collapsed,
		Expanded,
	}
}
