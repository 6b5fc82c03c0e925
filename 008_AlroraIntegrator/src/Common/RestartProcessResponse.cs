/*
 * Data contract returning restart error text; Errors is null until something assigns it.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
	[DataContract]
	public class RestartProcessResponse
	{
		private string _errors;

		[DataMember]
		public string Errors
		{
			get { return _errors; }
			set { _errors = value; }
		}
	}
}
