/*
 * Declares the message reader's file error and file order options, processing instructions, output
 * and reader kinds, and a pluggable reader strategy.
 */
using System.Collections.Generic;
using Alrora.Core;

namespace Alrora.Device.MessageReader
{
	public enum FileErrorAction
	{
		ContinueProcessing = 0,
		StopProcessing = 1,
	}

	public enum FileOrder
	{
		Name_Ascending = 0,
		Name_Descending = 1,
		Age_Ascending = 2,
		Age_Descending = 3,
	}

	/// <summary>
	/// Initialize and Stopping bracket the strategy's life, and GetNextMessage yields contexts from
	/// a FileProcessingState.
	/// </summary>
	public interface IMessageReaderStrategy
	{
		IEnumerable<IMessageContext> GetNextMessage(FileProcessingState state);
		void Initialize();
		void Stopping();
		FileErrorAction FileErrorAction { get; set; }
	}

	public enum MessageReaderProcessInstructionType
	{
		None = 0,
		AbortAndSleep = 1,
		SkipAndProcessLater = 2,
		SkipAndDeleteFile = 3,
	}

	public enum OutputTypes
	{
		HL7_Message = 0,
		String = 1,
		Binary = 2,
	}

	public enum ReaderTypes
	{
		File_Reader = 0,
		Fixed_Width_Reader = 1,
		Delimited_Reader = 2,
	}
}
