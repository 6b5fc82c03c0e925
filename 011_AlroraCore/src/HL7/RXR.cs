/*
 * Models an RXR segment: the constructor hands "RXR" to BaseSegment, and six read-only properties
 * each lazily create a CWE for positions 1 to 6. Each getter tags its CWE with that position as
 * Sequence and the base Segment as ParentSegment. The first read creates and caches the object,
 * and later reads return the same one, so no getter returns null.
 */
using Alrora.Core;
using Alrora.Core.HL7;


namespace Alrora.Core.HL7
{
	///<summary>
	/// Represents a RXR.  
	/// </summary>
	public class RXR : BaseSegment
	{
		#region Fields
		/// <summary>
		/// All six fields are single CWE objects; unlike RXO, none is held as a FieldNodeList.
		/// </summary>
		private CWE route;
		private CWE administrationSite;
		private CWE administrationDevice;
		private CWE administrationMethod;
		private CWE routingInstruction;
		private CWE administrationSiteModifier;
		#endregion
		
		/// <summary>
		/// The constructor body is empty; no field exists until its getter runs.
		/// </summary>
		public RXR() : base ("RXR") {
		}
		
		#region Properties
		
		/// <summary>
		/// RXR-1: Route (CWE) 00162
		/// </summary>
		public CWE Route_01
		{
			get
			{
				if (this.route == null)
				{
					// First read only: builds the CWE, sets Sequence 1 and attaches it to the base
					// Segment.
					this.route = new CWE();
					this.route.Sequence = 1;
					this.route.ParentSegment = this.Segment;
				}
				
				return (this.route);
			}
		}
		/// <summary>
		/// RXR-2: Administration Site (CWE) 00163
		/// </summary>
		public CWE AdministrationSite_02
		{
			get
			{
				if (this.administrationSite == null)
				{
					this.administrationSite = new CWE();
					this.administrationSite.Sequence = 2;
					this.administrationSite.ParentSegment = this.Segment;
				}
				
				return (this.administrationSite);
			}
		}
		/// <summary>
		/// RXR-3: Administration Device (CWE) 00164
		/// </summary>
		public CWE AdministrationDevice_03
		{
			get
			{
				if (this.administrationDevice == null)
				{
					this.administrationDevice = new CWE();
					this.administrationDevice.Sequence = 3;
					// Position 3 is written by hand here, so the value must agree with the _03
					// suffix.
					this.administrationDevice.ParentSegment = this.Segment;
				}
				
				return (this.administrationDevice);
			}
		}
		/// <summary>
		/// RXR-4: Administration Method (CWE) 00165
		/// </summary>
		public CWE AdministrationMethod_04
		{
			get
			{
				if (this.administrationMethod == null)
				{
					this.administrationMethod = new CWE();
					this.administrationMethod.Sequence = 4;
					this.administrationMethod.ParentSegment = this.Segment;
				}
				
				return (this.administrationMethod);
			}
		}
		/// <summary>
		/// RXR-5: Routing Instruction (CWE) 00058
		/// </summary>
		public CWE RoutingInstruction_05
		{
			get
			{
				if (this.routingInstruction == null)
				{
					this.routingInstruction = new CWE();
					this.routingInstruction.Sequence = 5;
					this.routingInstruction.ParentSegment = this.Segment;
				}
				
				return (this.routingInstruction);
			}
		}
		/// <summary>
		/// RXR-6: Administration Site Modifier (CWE) 00595
		/// </summary>
		public CWE AdministrationSiteModifier_06
		{
			get
			{
				if (this.administrationSiteModifier == null)
				{
					this.administrationSiteModifier = new CWE();
					this.administrationSiteModifier.Sequence = 6;
					// Last of the six; the class exposes nothing past position 6.
					this.administrationSiteModifier.ParentSegment = this.Segment;
				}
				
				return (this.administrationSiteModifier);
			}
		}
		#endregion
	}
}
