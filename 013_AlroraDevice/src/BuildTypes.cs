/*
 * Defines two build kinds whose explicit values, Debug 0 and Release 1, stay fixed if members are
 * reordered.
 */
namespace Alrora.Device
{
  public enum BuildTypes
  {
    Debug=0,
    Release=1,
  }
}
