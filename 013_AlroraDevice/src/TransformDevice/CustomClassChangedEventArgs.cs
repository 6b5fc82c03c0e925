/*
 * Declares a handler delegate receiving a sender and a SnippetBase.
 */
using Alrora.Core;

namespace Alrora.Device.TransformDevice
{
	public delegate void CustomClassChangedEventArgs(object sender, SnippetBase e);
}
