using Microsoft.Win32;
using System;
using Alrora.Core;
using System.IO;
using System.Linq;

namespace Alrora.MessageViewers
{
    public static class ViewerHelpers
    {
        /// <summary>
        /// Deletes the temporary files LaunchExternalViewer wrote in earlier sessions
        /// (GetTempFileName() plus an extension: tmp*.tmp.* in the temp folder). Files still open
        /// in a viewer are locked and skipped.
        /// </summary>
        public static void CleanupTempFiles()
        {
            string[] files;
            try
            {
                files = Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp.*");
            }
            catch (Exception)
            {
                return;
            }

            foreach (var file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                    // In use or not ours to delete: left for a later start.
                }
            }
        }

        /// <summary>Removes the trailing white space (line ends included) of the text.</summary>
        public static void TrimEnd(System.Text.StringBuilder text)
        {
            int length = text.Length;
            while (length > 0 && char.IsWhiteSpace(text[length - 1])) length--;
            text.Length = length;
        }

        /// <summary>The XPath of the element from the root, with positions among same-named siblings, e.g. /root/item[2].</summary>
        public static string GetAbsoluteXPath(this System.Xml.Linq.XElement element)
        {
            var path = new System.Text.StringBuilder();
            for (var e = element; e != null; e = e.Parent)
            {
                var siblings = e.Parent == null ? null : e.Parent.Elements(e.Name).ToList();
                var index = siblings != null && siblings.Count > 1 ? "[" + (siblings.IndexOf(e) + 1) + "]" : string.Empty;
                path.Insert(0, "/" + e.Name.LocalName + index);
            }
            return path.ToString();
        }

        public static string GetAbsoluteXPath(this System.Xml.Linq.XAttribute attribute)
        {
            return (attribute.Parent == null ? string.Empty : attribute.Parent.GetAbsoluteXPath()) + "/@" + attribute.Name.LocalName;
        }

        public static void LaunchExternalViewer(string value)
        {
            try
            {
                byte[] bytes = null;
                string type = null;
                try
                {
                    // Base64 is tried first. If decoding succeeds, the decoded bytes are written
                    // even when the MIME type has to be detected from the raw string.
                    bytes = Convert.FromBase64String(value);
                    type = MimeType.GetMimeFromBytes(bytes);
                }
                catch
                {
                }
                
                if (string.IsNullOrEmpty(type)) type = MimeType.GetMimeFromBytes(value);
                // GetTempFileName creates an empty file. The dot is removed from the extension
                // before appending it, giving a name like X.tmp.ext.
                string strFileName = string.Format("{0}.{1}", System.IO.Path.GetTempFileName(),
                                                   MimeType.GetDefaultExtension(type).Replace(".", ""));
                if (bytes != null)
                    File.WriteAllBytes(strFileName, bytes);
                else
                    File.WriteAllText(strFileName, value);
                // Opens the file with the program registered for its extension.
                System.Diagnostics.Process.Start(strFileName);
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user instead of being thrown.
                MessageDialog.Show(string.Format("Failed to launch external viewer: {0}", ex.Message), "Operation Failed",
                                   true, MessageDialogStyle.Ok);
            }
        }
    }
}
