/*
 * Checks for and strips characters that the platform's Path class reports as invalid in paths or
 * file names, checks within a time limit whether a directory exists, and creates a new temporary
 * file next to a given path. Each of the four regular expressions is built from those character
 * sets only on first use.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Alrora.Core
{
	public static class FileUtility
	{
	    /// <summary>
	    /// With PublicationOnly, several threads may build the regex at once; the first finished
	    /// instance is kept and shared.
	    /// </summary>
	    private static readonly Lazy<Regex> FullPathValidationRegex = new Lazy<Regex>(() => new Regex(string.Format(CultureInfo.InvariantCulture, @"^[^{0}]+$", string.Join("", Array.ConvertAll(Path.GetInvalidPathChars(), x => Regex.Escape(x.ToString(CultureInfo.InvariantCulture))))), RegexOptions.Compiled), LazyThreadSafetyMode.PublicationOnly);
        private static readonly Lazy<Regex> FileNameValidationRegex = new Lazy<Regex>(() => new Regex(string.Format(CultureInfo.InvariantCulture, @"^[^{0}]+$", string.Join("", Array.ConvertAll(Path.GetInvalidFileNameChars(), x => Regex.Escape(x.ToString(CultureInfo.InvariantCulture))))), RegexOptions.Compiled), LazyThreadSafetyMode.PublicationOnly);
        private static readonly Lazy<Regex> FullPathInvalidCharReplaceRegex = new Lazy<Regex>(() => new Regex(string.Format(CultureInfo.InvariantCulture, @"[{0}]", string.Join("", Array.ConvertAll(Path.GetInvalidPathChars(), x => Regex.Escape(x.ToString(CultureInfo.InvariantCulture))))), RegexOptions.Compiled), LazyThreadSafetyMode.PublicationOnly);
        private static readonly Lazy<Regex> FileNameInvalidCharReplaceRegex = new Lazy<Regex>(() => new Regex(string.Format(CultureInfo.InvariantCulture, @"[{0}]", string.Join("", Array.ConvertAll(Path.GetInvalidFileNameChars(), x => Regex.Escape(x.ToString(CultureInfo.InvariantCulture))))), RegexOptions.Compiled), LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// The pattern needs at least one character, so an empty string fails.
        /// </summary>
        public static bool ValidatePath(string path) { return FullPathValidationRegex.Value.IsMatch(path); }
        public static bool ValidateFileName(string fileName) { return FileNameValidationRegex.Value.IsMatch(fileName); }

        public static string CleanPath(string filePath, string replacement = "") { return FullPathInvalidCharReplaceRegex.Value.Replace(filePath, replacement); }
        /// <summary>
        /// Extension method on string; for example "a:b".CleanFileName("_") gives "a_b" where ':'
        /// is an invalid file name character.
        /// </summary>
        public static string CleanFileName(this string fileName, string replacement = "") { return FileNameInvalidCharReplaceRegex.Value.Replace(fileName, replacement); }

		/// <summary>
		/// Gets the CLSID of the My Computer folder
		/// </summary>
		/// <returns>The CLSID</returns>
		public static string MyComputerFolder {
			get { return "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}"; }
		}

        /// <summary>
        /// Runs Directory.Exists on a pool thread and waits at most timeoutMilliseconds; a timeout
        /// or any exception returns false, and the check keeps running in the background.
        /// </summary>
        public static bool DirectoryAvailable(string path, int timeoutMilliseconds)
        {
            bool result = false;
            var ts = new ManualResetEvent(false);
            ThreadPool.QueueUserWorkItem(c =>
            {
                try { result = Directory.Exists(path); }
                catch { }
                ts.Set();
            });
            ts.WaitOne(timeoutMilliseconds);
            return result;
        }

        /// <summary>
        /// Tries path + "TMP0" through path + "TMP9" and opens the first that does not yet exist
        /// with exclusive access; the returned open stream belongs to the caller.
        /// </summary>
        public static FileStream CreateUniqueFileName(string path)
        {
            for (var i = 0; i < 10; i++)
            {
                var uniqueFilename = path + "TMP" + i;
                try
                {
                    return new FileStream(uniqueFilename, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                }
            }
            // Reached only when all ten attempts raised IOException; other exception types leave
            // the loop at once.
            throw new Exception(string.Format("Error creating temporary file for {0}", path));
        }
	}
}
