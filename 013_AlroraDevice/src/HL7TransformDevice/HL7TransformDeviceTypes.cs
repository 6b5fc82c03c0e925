using Alrora.Core;
using Alrora.Core.HL7;

namespace Alrora.Device.HL7TransformDevice
{
	/// <summary>
	/// One step in an HL7 transform; it returns the new value for the message.
	/// </summary>
	public interface IHL7Transformer
	{
		string Transform(IMessageContext context, IPathResolver resolver, IMessageChannelDevice messageChannelDevice);
		string Expression { get; set; }
		/// <summary>The WPF FrameworkElement editing this step (object so the type loads without WPF).</summary>
		object Editor { get; }
		/// <summary>The WPF Window of the pop-up editor, if open (object so the type loads without WPF).</summary>
		object PopupEditor { get; set; }
		bool HasValidationErrors { get; set; }
		string ErrorMessage { get; set; }
		bool HasConditionErrors { get; set; }
		string ConditionErrorMessage { get; set; }
		/// <summary>
		/// Text shown for whichever validation or condition error is set.
		/// </summary>
		string ErrorString { get; }
	}

	public enum TransformType
	{
		Expression = 0,
		Table = 1,
		Code = 2,
		Filter = 3,
		Snippet = 4,
		SegmentFilter = 5,
	}
}
