/*
 * Holds one exported channel as a data contract: where, by whom and when it was exported, its
 * group and tab, its configuration text with version and timestamps, and its devices.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Core
{
	[DataContract()]
	public class ExportedChannel
	{
		[DataMember()]
		public Guid ChannelKey {
			get;
			set;
		}
		
		[DataMember()]
		public string MachineExportedFrom {
			get;
			set;
		}
		
		[DataMember()]
		public string ExportedBy {
			get;
			set;
		}
		
		[DataMember()]
		public DateTime ExportedDateTime {
			get;
			set;
		}
		
		[DataMember()]
		public string AlroraVersion {
			get;
			set;
		}
		
		[DataMember()]
		public string ChannelGroup {
			get;
			set;
		}
		
		[DataMember()]
		public string Tab {
			get;
			set;
		}

		/// <summary>
		/// The getter creates the list on first use, so Devices is never null, even when the object
		/// was made without running any constructor.
		/// </summary>
		[DataMember]
		public List<ExportedDevice> Devices {
			get { return _Devices ?? (_Devices = new List<ExportedDevice>()); }
		}
		private List<ExportedDevice> _Devices;
		
		[DataMember()]
		public string Configuration {
			get;
			set;
		}
		
		[DataMember()]
		public int ConfigurationVersion {
			get;
			set;
		}
		
		[DataMember()]
		public DateTime ConfigurationModifiedDateTime {
			get;
			set;
		}

		[DataMember()]
		public int Sequence {
			get;
			set;
		}

		[DataMember()]
		public DateTime CreatedDateTime {
			get;
			set;
		}
		
		[DataMember()]
		public DateTime ModifiedDateTime {
			get;
			set;
		}
		
		/// <summary>
		/// Without DataMember, Name is left out when the contract is serialized.
		/// </summary>
		public string Name {
			get;
			set;
		}
	}
}
