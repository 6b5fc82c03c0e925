/*
 * Marker attribute with no data, usable on any kind of target.
 */
using System;
using System.Linq;

namespace Alrora.Core
{
    [AttributeUsage(AttributeTargets.All)]
    public class HiddenAttribute : Attribute {}
}
