/*
 * Property bag for a region of text shown collapsed, linking an HL7 path and subcomponent to its
 * replacement text and original value.
 */
using System.Windows;
using Alrora.Core.HL7;

namespace Alrora.Core
{
	public class CollapsedRegion
	{
		public string Mime { get; set; }
		public HL7Path Path { get; set; }
		public HL7Subcomponent Node { get; set; }
		public string ReplacementText { get; set; }
		public bool IsMouseOver { get; set; }
		public int ID { get; set; }
		public int TagOffset { get; set; }
		public string OriginalValue { get; set; }
	}
}
