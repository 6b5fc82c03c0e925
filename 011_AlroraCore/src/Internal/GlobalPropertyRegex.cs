/*
 * Finds placeholders of the form {Tab.name}, {Group.name} or {System.name}, ignoring case. It maps
 * the prefix to a GlobalSettingScope and returns the name part.
 */
using System;
using System.Text.RegularExpressions;

namespace Alrora.Core.Internal
{
    public static class GlobalPropertyRegex
    {
        public readonly static Regex Regex = new Regex(@"\{(Tab|Group|System)\.(\w*)\}", 
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled | 
            RegexOptions.ECMAScript);

        public static GlobalSettingScope GetGlobalProperty(string tag, out string name)
        {
            Match match = Regex.Match(tag);
            return GetGlobalProperty(match, out name);
        }

        /// <summary>
        /// The scope is chosen by its first letter alone. The regex allows no other prefixes, so
        /// the exception is reached only for a Match from a different pattern. A failed match
        /// leaves the scope empty, and indexing it throws.
        /// </summary>
        public static GlobalSettingScope GetGlobalProperty(Match match, out string name)
        {
            name = match.Groups[2].Value;
            var scope = match.Groups[1].Value;
            
            switch (Char.ToUpperInvariant(scope[0]))
            {
                case 'T': return GlobalSettingScope.Tab;
                case 'G': return GlobalSettingScope.Group;
                case 'S': return GlobalSettingScope.System;
            }
            throw new Exception(string.Format("Unknown GlobalSettingScope {0}", scope));
        }
    }
}
