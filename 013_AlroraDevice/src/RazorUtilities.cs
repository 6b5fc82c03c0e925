using System;
using System.IO;

namespace Alrora.Device.Razor
{
    public static class RazorUtilities
    {
        /// <summary>The type named by the template's @model directive; null when it has none.</summary>
        public static string GetTemplateModelType(string template)
        {
            if (string.IsNullOrEmpty(template)) return null;
            using (var reader = new StringReader(template))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.StartsWith("@model ", StringComparison.Ordinal))
                    {
                        return line.Substring(7).Trim();
                    }
                }
            }
            return null;
        }
    }
}
