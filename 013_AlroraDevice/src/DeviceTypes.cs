/*
 * Declares build, creation and code-pane option sets, a PDB lookup interface, and the contract for
 * a transform function. That contract evaluates against a message context at a given segment and
 * field repeat, and can create a copy bound to a transform and an optional HL7 path.
 */
using System;
using Alrora.Core;

namespace Alrora.Device
{
	public enum BuildType
	{
		Debug = 0,
		Release = 1,
	}

	public enum CreationType
	{
		CachedObject = 0,
		CachedAssembly = 1,
		Compiled = 2,
	}

	public enum CustomCodeControlPanes
	{
		InOutViewers = 0,
		DebugOutput = 1,
		CompileErrors = 2,
		Attachments = 3,
		CompilerOutput = 4,
		Search = 5,
	}

	public interface IDebuggable
	{
		PdbContainer GetPdbInformation();
	}

	public interface ITransformFunction
	{
		object Editor { get; }
		object PopupEditor { get; }
		string Source { get; set; }
		object Icon { get; }
		string Name { get; }
		string Description { get; }
		ITransformFunction CreateNew(Transform transform, Alrora.Core.HL7.HL7Path? targetPath);
		string Type { get; }
		/// <summary>
		/// The two repeat indexes choose which segment and field occurrence the evaluation reads.
		/// </summary>
		object Evaluate(IMessageContext context, int segmentRepeat, int fieldRepeat);
		Exception ValidationError { get; set; }
		bool SetsTargetPath { get; }
		Transform Transform { get; set; }
	}

	public enum TransformView
	{
		Transform = 0,
		Code = 1,
		Optional1 = 2,
	}
}
