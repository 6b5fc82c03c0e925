/*
 * Internal enum of three actions, None, Add and Remove, implicitly numbered 0, 1 and 2.
 */
namespace Alrora.Device.MessageReader
{
  enum ReadStateAction { None, Add, Remove };
}
