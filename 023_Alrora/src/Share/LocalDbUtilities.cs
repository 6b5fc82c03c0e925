/*
 * Installs LocalDB on the local machine and runs its command-line tools to create, start, stop and
 * share instances and to grant sysadmin rights. Install is the only instance member: it checks the
 * registry, reuses or downloads an installer that must match a stored hash, runs it silently, and
 * reports status and progress through caller callbacks and LogString. The static helpers each
 * build a ProcessStartInfo, run one external tool on a thread-pool task and wait for it to exit.
 * Call Install before the instance methods, because the tool path they use exists only after
 * installation.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Net;
using System.Security.Cryptography;
using System.Diagnostics;
using Alrora.Core;
using Microsoft.Win32;
using System.Security;

namespace Alrora.Share
{
    /// <summary>
    /// Provides service methods to install, create, start, stop and share a LocalDB SQL instance
    /// </summary>
    public class LocalDbUtilities : ViewModelBase
    {
        /// <summary>
        /// Lowercase hex MD5 digest the installer must match. HasExpectedChecksum compares against
        /// this exact form, so it must have no dashes and no capitals.
        /// </summary>
        private const string _cLocalDbChecksum = "4e3daa9965ce51deab3a3c4c7812be63";
        /// <summary>
        /// Source of the installer download. The file is saved as sqllocaldb.msi under the
        /// application's DB folder.
        /// </summary>
        private const string _cLocalDbInstall = "http://downloads.example/sqllocaldb.msi";
        /// <summary>
        /// A registry key that exists only once LocalDB is installed. GetIsLocalDbInstalled checks
        /// for the key and reads no values from it.
        /// </summary>
        private const string _cLocalDbRegistry = @"SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL12E.LOCALDB\MSSQLServer\CurrentVersion";
        /// <summary>
        /// Full path to SqlLocalDB.exe, set once by the static constructor. CreateInstance,
        /// ShareInstance and InstanceTool all use it.
        /// </summary>
        private static readonly string _mSqlLocalDbPath;

        /// <summary>
        /// Holds the installer's log text. The LogString setter raises a change notification only
        /// when the value changes.
        /// </summary>
        private string _logString;

        static LocalDbUtilities()
        {
            // Strips " (x86)" so that the 64-bit Program Files folder is used. For example,
            // "C:\Program Files (x86)" becomes "C:\Program Files\Microsoft SQL
            // Server\120\Tools\Binn\SqlLocalDB.exe". When PROGRAMFILES(X86) is not set, as on
            // 32-bit Windows, the code falls back to the ProgramFiles folder.
            _mSqlLocalDbPath = Path.Combine((Environment.GetEnvironmentVariable("PROGRAMFILES(X86)") ?? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)).Replace(" (x86)", "").Trim(), "Microsoft SQL Server\\120\\Tools\\Binn\\SqlLocalDB.exe");
        }

        /// <summary>
        /// Gets a <see cref="bool"/> indicating whether the LocalDB is already installed on the local machine
        /// </summary>
        public static bool GetIsLocalDbInstalled()
        {
            try
            {
                // Opens the 64-bit registry view, so a 32-bit process still sees the 64-bit key
                // rather than the redirected one.
                var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var regKey = localKey.OpenSubKey(_cLocalDbRegistry, false);
                // OpenSubKey returns null for a missing key, so null means not installed. Any
                // exception, such as a registry access failure, also counts as not installed.
                return regKey != null;
            }
            catch { return false; }
        }

        private static bool HasExpectedChecksum(string fileName)
        {
            // Hashes the whole file and formats the digest for comparison. BitConverter gives
            // "AB-01", which is turned into "ab01" and then compared to the stored digest.
            using (var fs = new MD5CryptoServiceProvider())
            using (var stream = File.OpenRead(fileName)) { return BitConverter.ToString(fs.ComputeHash(stream)).Replace("-", "").ToLower() == _cLocalDbChecksum; }
        }

        /// <summary>
        /// Gets the messages that have been logged during the installation process
        /// </summary>
        public string LogString { get { return _logString; } set { if (_logString != value) { _logString = value; RaisePropertyChanged("LogString"); } } }

        /// <summary>
        /// Installs the LocalDB Instance on the system
        /// </summary>
        public Task Install(CancellationTokenSource cts, Action<string> statusUpdate = null, Action<double> progressUpdate = null)
        {
            // Replaces missing callbacks with no-op delegates, so the body can call them without
            // null checks.
            statusUpdate = statusUpdate ?? new Action<string>(value => { });
            progressUpdate = progressUpdate ?? new Action<double>(value => { });
            return Task.Run(async () =>
                {
                    try
                    {
                        // If LocalDB is already installed, nothing is done except the final
                        // progressUpdate(1) in the finally block.
                        if (!GetIsLocalDbInstalled())
                        {
                            statusUpdate("Downloading LocalDB...");
                            progressUpdate(0);
                            var appDir = Path.Combine(AssemblyResolver.RootDirectory, "DB\\");
                            if (!Directory.Exists(appDir)) { Directory.CreateDirectory(appDir); }

                            var fileName = Path.Combine(appDir, "sqllocaldb.msi");
                            var msIsThere = File.Exists(fileName);
                            var isMsiCorrect = false;
                            if (msIsThere)
                            {
                                isMsiCorrect = HasExpectedChecksum(fileName);
                            }

                            // An installer that is already present is reused only when its hash
                            // matches. A mismatched file is deleted and downloaded again.
                            if (!msIsThere || !isMsiCorrect)
                            {
                                using (var client = new WebClient())
                                {
                                    if (msIsThere) { File.Delete(fileName); }
                                    client.DownloadProgressChanged += (sender, e) =>
                                    {
                                        Dispatch(() =>
                                        {
                                            // Progress is the fraction of bytes received, and the
                                            // download fills the first half of the overall bar.
                                            // For example, 30 of 60 MB gives 0.5, which reports
                                            // 50% and progress 0.25.
                                            var progress = (double) e.BytesReceived/e.TotalBytesToReceive;
                                            statusUpdate($"Downloading Local DB... ({e.BytesReceived} of {e.TotalBytesToReceive}B - {progress*100:0.#}%)"); progressUpdate(progress*0.5);
                                        });
                                        // Cancellation is checked only when a progress event
                                        // fires. It asks the WebClient to abort the download in
                                        // progress.
                                        if (cts.IsCancellationRequested) { client.CancelAsync(); }
                                    };
                                    await client.DownloadFileTaskAsync(_cLocalDbInstall, fileName);
                                }
                                // A cancelled run returns without error. The finally block still
                                // reports progress 1.
                                if (cts.IsCancellationRequested) { return; }
                                // A freshly downloaded file that fails the hash check is deleted,
                                // so the next run downloads it again.
                                if (!HasExpectedChecksum(fileName))
                                {
                                    File.Delete(fileName);
                                    throw new Exception("The downloaded LocalDB installer does not match the expected checksum");
                                }
                            }
                            statusUpdate("Installing LocalDB...");
                            progressUpdate(0.5);
                            var tempFile = Path.Combine(appDir, "localdb.txt");
                            // Runs the .msi silently (/qn) with no reboot, installs all features,
                            // accepts the license and writes the installer's log to localdb.txt.
                            // The same log is read back afterwards into LogString.
                            var psi = new ProcessStartInfo { FileName = fileName, Arguments = string.Format("/qn /norestart /log \"{0}\" ADDLOCAL=ALL IACCEPTSQLLOCALDBLICENSETERMS=YES", tempFile) };
                            if (cts.IsCancellationRequested) { return; }

                            // ProcessStartInfo uses shell execute by default here, so the .msi
                            // opens with its associated installer.
                            var process = Process.Start(psi);
                            if (process == null) { throw new Exception("Unable to locate installation tool"); }

                            var message = "Installation In Progress";
                            double prog = 0.5;
                            // Polls every 2 seconds. Progress starts at 0.5 and adds 0.025 per
                            // poll, reaching 1 after 20 polls (about 40 seconds), and Math.Min
                            // keeps it at 1 after that. Cancellation kills the installer and
                            // returns.
                            while (!process.HasExited)
                            {
                                if (cts.IsCancellationRequested) { process.Kill(); return; }
                                statusUpdate(message += ".");
                                progressUpdate(Math.Min(1, prog += 0.025));
                                Thread.Sleep(2000);
                            }
                            // The log is loaded before the exit code is checked, so LogString
                            // holds the details even when installation fails.
                            LogString = File.ReadAllText(tempFile);
                            if (process.ExitCode != 0) { throw new Exception("LocalDB installation failed. Details in report below."); }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Shows the failure text to the caller, then rethrows so the returned task
                        // faults.
                        statusUpdate(ex.Message);
                        throw;
                    }
                    finally
                    {
                        progressUpdate(1);
                    }
                });
        }

        /// <summary>
        /// Creates an instance for the specified instancename
        /// </summary>
        public static Task CreateInstance(string instanceName, string user = null, string password = null, string domain = null)
        {
            return Task.Run(() =>
            {
                // The "create" verb with -s also starts the new instance. Setting UserName,
                // Password or Domain needs UseShellExecute false, which is set here.
                var psi = new ProcessStartInfo { FileName = _mSqlLocalDbPath, Arguments = string.Format("create \"{0}\" -s", instanceName), WindowStyle = ProcessWindowStyle.Hidden, LoadUserProfile = true, UseShellExecute = false, Verb = "RunAs" };
                if (user != null) psi.UserName = user;
                if (password != null)
                {
                    // Copies the plain password into a SecureString, because
                    // ProcessStartInfo.Password accepts only that type.
                    var pw = new SecureString();
                    password.ForEach(pw.AppendChar);
                    psi.Password = pw;
                }
                if (domain != null) psi.Domain = domain;
                var process = Process.Start(psi);
                if (process != null) process.WaitForExit();
                else throw new Exception(string.Format("Failed to create the \"{0}\" instance", instanceName));
            });
        }

        /// <summary>
        /// Grants the sysadmin role on the instance to the given account
        /// </summary>
        public static Task SetPermissions(string instanceName, string accountToAdd, string user = null, string password = null, string domain = null)
        {
            return Task.Run(() =>
            {
                // Removes shell metacharacters from the instance name and account before they are
                // inserted into the cmd.exe command line.
                var safeInstance = SanitizeForCommand(instanceName);
                // Doubles single quotes so the account stays one SQL string literal. For example,
                // O'Neil becomes O''Neil inside '…'.
                var safeAccount = SanitizeForCommand(accountToAdd)?.Replace("'", "''");
                // Runs SQLCMD through cmd.exe against the named LocalDB instance and adds the
                // account to the sysadmin server role in master.
                var psi = new ProcessStartInfo { FileName = "cmd.exe", Arguments = string.Format("/c \"SQLCMD -S (localdb)\\{0} -Q \"USE [master] EXEC sp_addsrvrolemember '{1}', 'sysadmin'\"\"", safeInstance, safeAccount), WindowStyle = ProcessWindowStyle.Hidden, LoadUserProfile = true, UseShellExecute = false, Verb = "RunAs" };
                if (user != null) psi.UserName = user;
                if (password != null)
                {
                    var pw = new SecureString();
                    password.ForEach(pw.AppendChar);
                    psi.Password = pw;
                }
                if (domain != null) psi.Domain = domain;
                var process = Process.Start(psi);
                if (process != null) process.WaitForExit();
                else throw new Exception(string.Format("Failed to create the \"{0}\" instance", instanceName));
            });
        }

        /// <summary>
        /// Removes the characters the command interpreter would treat specially
        /// </summary>
        private static string SanitizeForCommand(string value)
        {
            if (value == null) return null;
            // Keeps every character that is not in the set & | < > ^ " %. For example, a&b"c
            // becomes abc.
            return new string(value.Where(c => "&|<>^\"%".IndexOf(c) < 0).ToArray());
        }

        /// <summary>
        /// Shares the instance for the given account
        /// </summary>
        public static Task ShareInstance(string instanceName, string sharedName, string owner)
        {
            return Task.Run(() =>
            {
                // Arguments are filled out of order: the instance, then the shared name, then -o
                // with the owner. Shell execute with the RunAs verb requests elevation, so no
                // alternate credentials are passed.
                var psi = new ProcessStartInfo { FileName = _mSqlLocalDbPath, Arguments = string.Format("share \"{1}\" \"{2}\" -o \"{0}\"", owner, instanceName, sharedName), WindowStyle = ProcessWindowStyle.Hidden, LoadUserProfile = true, UseShellExecute = true, Verb = "RunAs" };
                var process = Process.Start(psi);
                if (process != null) process.WaitForExit();
                else throw new Exception(string.Format("Failed to share the \"{0}\" instance", instanceName));
            });
        }

        /// <summary>
        /// Starts the LocalDB instance for the given account
        /// </summary>
        public static Task StartInstance(string instanceName, string user = null, string password = null, string domain = null)
        {
            // Delegates to InstanceTool with the "start" verb.
            return InstanceTool("start", instanceName, user, password, domain);
        }

        /// <summary>
        /// Stops the LocalDB instance for the given account
        /// </summary>
        public static Task StopInstance(string instanceName, string user = null, string password = null, string domain = null)
        {
            // Delegates to InstanceTool with the "stop" verb.
            return InstanceTool("stop", instanceName, user, password, domain);
        }

        private static Task InstanceTool(string action, string instanceName, string user, string password, string domain)
        {
            return Task.Run(() =>
            {
                // Passes the verb and instance name to SqlLocalDB.exe. The task completes when the
                // tool exits, whatever its exit code.
                var psi = new ProcessStartInfo { FileName = _mSqlLocalDbPath, Arguments = string.Format("{0} {1}", action, instanceName), WindowStyle = ProcessWindowStyle.Hidden, LoadUserProfile = true, UseShellExecute = false };
                if (user != null) psi.UserName = user;
                if (password != null)
                {
                    var pw = new SecureString();
                    password.ForEach(pw.AppendChar);
                    psi.Password = pw;
                }
                if (domain != null) psi.Domain = domain;
                var process = Process.Start(psi);
                if (process != null) process.WaitForExit();
                else throw new Exception("Failed to run the LocalDB instance tool");
            });
        }
    }
}
