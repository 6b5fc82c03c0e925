/*
 * Empty public class in the Alrora.Core namespace, with no members.
 */
using System.Windows;

namespace Alrora.Core
{
    public class BaseGlobal
    {
    }
}
