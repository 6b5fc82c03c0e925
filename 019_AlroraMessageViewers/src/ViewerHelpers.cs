using Microsoft.Win32;
using System;
using Alrora.Core;
using System.IO;

namespace Alrora.MessageViewers
{
    public static class ViewerHelpers
    {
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
                                   true);
            }
        }
    }
}
