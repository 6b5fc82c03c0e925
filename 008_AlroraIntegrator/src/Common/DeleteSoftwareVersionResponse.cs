/*
 * Data contract reporting a delete result; the constructor sets Deleted true only for a positive
 * row count, so 0 gives false.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class DeleteSoftwareVersionResponse
	{
		private bool _deleted;

		public DeleteSoftwareVersionResponse(int rowsAffected)
		{
			Deleted = (rowsAffected > 0);
		}

		[DataMember]
		public bool Deleted
		{
			get { return _deleted; }
			private set { _deleted = value; }
		}
	}
}
