namespace Alrora.License
{
	/// <summary>
	/// Written into keys as a 16-bit value. Add new members at the end so existing keys keep their
	/// meaning.
	/// </summary>
	public enum ProductType : short
	{
		None,
		Alrora,
		HL7Spy,
		Lite,
		Gemini,
		ExternalQueue
	};
}
