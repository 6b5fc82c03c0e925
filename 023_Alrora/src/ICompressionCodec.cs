/// <summary>
/// Codec contract over caller-owned byte arrays addressed by offset and length; each method returns
/// an int. Decode also takes knownOutputLength.
/// </summary>
internal interface ICompressionCodec
{
	string CodecName
	{
		get;
	}

	int Encode(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength);

	int EncodeHighCompression(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength);

	int Decode(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, int outputLength, bool knownOutputLength);
}
