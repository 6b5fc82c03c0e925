/*
 * Maps installer command-line switches onto an InstallConfiguration. The constructor registers
 * options whose setters parse argument text into the shared configuration and return null on
 * success or an error message. Their getters render the current value back as argument text.
 * ConfigureFromCommandLine matches arguments to options and calls the setters;
 * GetCurrentCommandLine and GenerateCommandLineHelp go the other way through BuildCommandLine.
 * Setters write straight into the configuration, so argument order can matter: a later
 * connection-string option may overwrite the database type.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.InstallWizard
{
    public class InstallWizardOptions
    {
        /// <summary>
        /// Registration order decides which option wins a name lookup and the order in which
        /// options appear in help and generated command lines.
        /// </summary>
        private readonly List<CommandLineOption> m_CommandLineOptions;
        /// <summary>
        /// Holds names that matched no option, with leading slashes and dashes already removed. It
        /// is cleared at the start of every ConfigureFromCommandLine call.
        /// </summary>
        private readonly List<string> m_UnknownOptions = new List<string>();
        /// <summary>
        /// Shared by every getter and setter closure below; the setters write into it directly.
        /// </summary>
        private readonly InstallConfiguration m_InstallConfiguration;

        /// <summary>
        /// Setter contract for every option below: receive the raw argument text (null for
        /// parameterless options), update m_InstallConfiguration, and return null on success or a
        /// short message that ConfigureFromCommandLine prefixes with the option's primary name.
        /// </summary>
        public InstallWizardOptions(InstallConfiguration installInstallConfiguration)
        {
            m_InstallConfiguration = installInstallConfiguration;
            m_CommandLineOptions = new List<CommandLineOption>();

            // Takes no parameter, so ConfigureFromCommandLine passes null and the setter ignores
            // it; any of the four aliases, in any letter case, sets IsSilentInstall. The getter
            // returns an empty string rather than null, so BuildCommandLine still writes the flag
            // name followed by a space.
            AddOption(new CommandLineOption(new[] {"Silent", "Quiet", "Q", "S"}, null)
                          {
                              GetFunction = () => "",
                              SetFunction = v =>
                                                {
                                                    IsSilentInstall = true;
                                                    return null;
                                                },
                              HelpText = "When set, the InstallWizard UI is not displayed"
                          });

            // The value is trimmed before it is stored. A whitespace-only argument therefore
            // leaves an empty SiteName in the configuration and reports "SiteName cannot be
            // empty". The getter wraps the value in double quotes so a name with spaces stays one
            // argument when the generated line is reused.
            AddOption(new CommandLineOption("SiteName", "string")
                          {
                              GetFunction = () => string.Format("\"{0}\"", m_InstallConfiguration.SiteName),
                              SetFunction = v =>
                                                {
                                                    m_InstallConfiguration.SiteName = v.Trim();
                                                    return m_InstallConfiguration.SiteName.Length == 0
                                                               ? "cannot be empty"
                                                               : null;
                                                },
                              HelpText = "The name of the site. This is ued when sending email alerts"
                          });

            // Same trim-and-check rule as SiteName; the empty value is still stored when the error
            // is returned.
            AddOption(new CommandLineOption("Licensee", "string")
                          {
                              GetFunction = () => string.Format("\"{0}\"", m_InstallConfiguration.Licensee),
                              SetFunction = v =>
                                                {
                                                    m_InstallConfiguration.Licensee = v.Trim();
                                                    return m_InstallConfiguration.Licensee.Length == 0 ? "cannot be empty" : null;
                                                },
                              HelpText =
                                  "The owner of the license. The Licensee is paired with the LicenseKey and are distributed by Example Vendor Ltd."
                          });

            // The getter prints a fixed placeholder, so the real key never appears in help output
            // or in SettingsBeforeInstall.
            AddOption(new CommandLineOption("LicenseKey", "string")
                          {
                              GetFunction = () => "\"<place LicenseKey here>\"",
                              SetFunction = v =>
                                                {
                                                    m_InstallConfiguration.LicenseKey = v.Trim();
                                                    return m_InstallConfiguration.LicenseKey.Length == 0
                                                               ? "cannot be empty"
                                                               : null;
                                                },
                              HelpText =
                                  "The LicenseKey is required for Alrora to install. The Licensee is paired with the License Key and are distributed by Example Vendor Ltd."
                          });

            // Enum.TryParse without the ignoreCase flag is case-sensitive, so the text must match
            // an enum name's casing exactly. On failure the message lists the valid names and the
            // configuration is left unchanged.
            AddOption(new CommandLineOption("ServiceAccountType", "string")
                          {
                              GetFunction = () => m_InstallConfiguration.AlroraServiceAccountType.ToString(),
                              SetFunction = v =>
                                                {
                                                    ServiceAccountType sat;
                                                    if (
                                                        !Enum.TryParse(v.Trim(), out sat))
                                                    {
                                                        return string.Format("invalid value {0}. It must be one of {1}",
                                                                             v,
                                                                             Enum.GetNames(typeof(ServiceAccountType))
                                                                                 .Stringify());
                                                    }

                                                    m_InstallConfiguration.AlroraServiceAccountType = sat;
                                                    return null;
                                                },
                              HelpText =
                                  string.Format(
                                      "The type of user account that will be used to start the Alrora application. Valid values are: {0}",
                                      Enum.GetNames(typeof(ServiceAccountType)).Stringify())
                          });

            // Stored trimmed with no emptiness check, so an empty account name is accepted; the
            // getter quotes it like SiteName.
            AddOption(new CommandLineOption("ServiceAccount", "string")
                          {
                              GetFunction = () => string.Format("\"{0}\"", m_InstallConfiguration.AlroraServiceAccount.Account),
                              SetFunction =
                                  v => {
                                          m_InstallConfiguration.AlroraServiceAccount.Account = v.Trim();
                                          return null;
                                        },
                              HelpText =
                                  string.Format(
                                      "The account that will be used to start the Alrora application. This only needs to be set if ServiceAccountType = UserAccount")
                          });

            // Unlike the other string options the value is not trimmed, so leading or trailing
            // spaces become part of the password before encryption.
            AddOption(new CommandLineOption("ServiceAccountPassword", "string")
                          {
                              GetFunction =
                                  () => "\"<place ServiceAccountPassword here>\"",
                              SetFunction =
                                  v => {
                                          // The password is stored encrypted, so the getter prints
                                          // a placeholder, not the stored form.
                                          m_InstallConfiguration.AlroraServiceAccount.Password = Encryption.SymmetricEncryptData(v);
                                          return null;
                                        },
                              HelpText =
                                  string.Format(
                                      "The password of the ServiceAccount that will be used to start the Alrora application. This only needs to be set if ServiceAccountType = UserAccount")
                          });

            // Parsing uses the current culture and accepts any Int32 after trimming, e.g. " 9000 "
            // stores 9000. The getter writes the value back with the invariant culture.
            AddOption(new CommandLineOption("PrimaryPort", "integer")
                          {
                              GetFunction =
                                  () => m_InstallConfiguration.AlroraServicePrimaryPort.ToString(CultureInfo.InvariantCulture),
                              SetFunction =
                                  v => {
                                          int p;
                                          if (!int.TryParse(v.Trim(), out p))
                                          {
                                              return string.Format("invalid port number {0}", v);}

                                          m_InstallConfiguration.AlroraServicePrimaryPort = p;
                                          return null;
                                        },
                              HelpText =
                                  "The port that clients will connect to the server on. The default value is 8080"
                          });

            // Same parsing and formatting rules as PrimaryPort, applied to the health check port.
            AddOption(new CommandLineOption("HealthCheckPort", "integer")
                          {
                              GetFunction =
                                  () => m_InstallConfiguration.AlroraHealthCheckPort.ToString(CultureInfo.InvariantCulture),
                              SetFunction =
                                  v => {
                                          int p;
                                          if (!int.TryParse(v.Trim(), out p))
                                          {
                                              return string.Format("invalid port number {0}", v);}

                                          m_InstallConfiguration.AlroraHealthCheckPort = p;
                                          return null;
                                        },
                              HelpText =
                                  "The port that the health check service runs on. The default value is 8088"
                          });

            // Parsed like ServiceAccountType: the enum name must match exactly, and the valid
            // names are listed on failure.
            AddOption(new CommandLineOption("ChangeTrackingMode", "string")
                          {
                              GetFunction =
                                  () => m_InstallConfiguration.AlroraManagementChangeTrackingMode.ToString(),
                              SetFunction = v => {
                                                    Share.Entity.ChangeTrackingMode changeTrackingMode;
                                                    if (!Enum.TryParse(v.Trim(), out changeTrackingMode))
                                                    {
                                                        return string.Format("invalid value {0}. It must be one of {1}", v,
                                                                             Enum.GetNames(
                                                                                 typeof(Share.Entity.ChangeTrackingMode))
                                                                                 .Stringify());
                                                    }

                                                    m_InstallConfiguration.AlroraManagementChangeTrackingMode =
                                                        changeTrackingMode;
                                                    return
                                                        m_InstallConfiguration.AlroraManagementChangeTrackingMode
                                                                              .ToString().Length == 0
                                                            ? "cannot be empty"
                                                            : null;
                                                },
                              HelpText =
                                  string.Format(
                                      "Determines whether users need to enter information each time a configuration change is made. Valid values are: {0}",
                                      Enum.GetNames(typeof(Share.Entity.ChangeTrackingMode)).Stringify())
                          });

            // A later -ConnectionString or -ElevatedConnectionString can overwrite this with
            // ExistingSqlServer, so "-DatabaseType X -ConnectionString ..." may end as
            // ExistingSqlServer. Putting -DatabaseType last keeps the value given here.
            AddOption(new CommandLineOption("DatabaseType", "string")
                          {
                              GetFunction = () => m_InstallConfiguration.TargetDatabaseType.ToString(),
                              SetFunction = v => {
                                                    AlroraDatabaseType ct;
                                                    if (!Enum.TryParse(v.Trim(), out ct))
                                                    {
                                                        return string.Format("invalid value {0}. It must be one of {1}", v,
                                                                             Enum.GetNames(
                                                                                 typeof(AlroraDatabaseType))
                                                                                 .Stringify());
                                                    }

                                                    m_InstallConfiguration.TargetDatabaseType = ct;
                                                    return
                                                        m_InstallConfiguration.TargetDatabaseType
                                                                              .ToString().Length == 0
                                                            ? "cannot be empty"
                                                            : null;
                                                },
                              HelpText =
                                  string.Format(
                                      "Determines the type of database that Alrora will run on. Valid values are: {0}",
                                      Enum.GetNames(typeof(AlroraDatabaseType)).Stringify())
                          });

            // The getter prints ConnectionStringWithoutPassword, so the password is not echoed
            // into help text or SettingsBeforeInstall.
            AddOption(new CommandLineOption("ConnectionString", "string")
                          {
                              GetFunction =
                                  () =>
                                  string.Format("\"{0}\"",
                                                m_InstallConfiguration.AlroraDatabaseAccount.
                                                    ConnectionStringWithoutPassword),
                              SetFunction = v =>
                                                {
                                                    try
                                                    {
                                                        // A malformed string makes the
                                                        // SqlConnectionStringBuilder constructor throw
                                                        // before any account field is written. The catch
                                                        // below reports it and the account keeps its
                                                        // previous values.
                                                        var connectionStringBuilder =
                                                            new SqlConnectionStringBuilder(v);

                                                        // A missing or whitespace catalog is rejected before
                                                        // the prefix rule below, so nothing is written to
                                                        // the account.
                                                        if (string.IsNullOrWhiteSpace(connectionStringBuilder.
                                                            InitialCatalog))
                                                        {
                                                            return
                                                                "no InitialCatalog defined in the connection string";
                                                        }

                                                        // Catalog names are forced to carry the "ELDETOR_"
                                                        // prefix, compared case-insensitively. Example:
                                                        // "Main" becomes "ELDETOR_Main", while "eldetor_Main" is
                                                        // kept as is.
                                                        if (
                                                            !connectionStringBuilder.InitialCatalog.StartsWith("ELDETOR_",
                                                                                                               StringComparison.
                                                                                                                   OrdinalIgnoreCase))
                                                        {
                                                            connectionStringBuilder.InitialCatalog = "ELDETOR_" +
                                                                                                     connectionStringBuilder
                                                                                                         .
                                                                                                         InitialCatalog;
                                                        }

                                                        // Every account field is overwritten from the
                                                        // builder, including keywords absent from the
                                                        // string, which the builder reports as its defaults
                                                        // (false for IntegratedSecurity, empty for UserID
                                                        // and Password).
                                                        m_InstallConfiguration.AlroraDatabaseAccount.
                                                            UseIntegratedSecurity =
                                                            connectionStringBuilder.IntegratedSecurity;
                                                        m_InstallConfiguration.AlroraDatabaseAccount.DataSource =
                                                            connectionStringBuilder.DataSource;
                                                        m_InstallConfiguration.AlroraDatabaseAccount.InitialCatalog
                                                            =
                                                            connectionStringBuilder.InitialCatalog;
                                                        m_InstallConfiguration.AlroraDatabaseAccount.Account =
                                                            connectionStringBuilder.UserID;
                                                        m_InstallConfiguration.AlroraDatabaseAccount.SetPassword(
                                                            connectionStringBuilder.Password);

                                                        // Checked only after the new account values are
                                                        // copied in. Any non-LocalDB target switches the
                                                        // database type to ExistingSqlServer, replacing an
                                                        // earlier -DatabaseType.
                                                        if (!m_InstallConfiguration.AlroraDatabaseAccount.IsLocalDb)
                                                        {
                                                            m_InstallConfiguration.TargetDatabaseType = AlroraDatabaseType.ExistingSqlServer;}
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        return
                                                            string.Format(
                                                                "invalid value '{0}'. {1}.",
                                                                v,
                                                                ex.GetExceptionChain());
                                                    }

                                                    return null;
                                                },
                              HelpText =
                                  "Sets the database connection string that will be used by the Alrora service account to access the database"
                          });

            // Fills InstallAccount with no catalog check or prefix, so the catalog is copied
            // exactly as given, possibly empty.
            AddOption(new CommandLineOption("ElevatedConnectionString", "string")
                          {
                              GetFunction =
                                  () =>
                                  string.Format("\"{0}\"",
                                                m_InstallConfiguration.AlroraDatabaseAccount.ConnectionStringWithoutPassword),
                              SetFunction =
                                  v => {
                                            try
                                            {
                                                var connectionStringBuilder = new SqlConnectionStringBuilder(v);

                                                m_InstallConfiguration.InstallAccount.UseIntegratedSecurity =
                                                    connectionStringBuilder.IntegratedSecurity;
                                                m_InstallConfiguration.InstallAccount.DataSource =
                                                    connectionStringBuilder.DataSource;
                                                m_InstallConfiguration.InstallAccount.InitialCatalog =
                                                    connectionStringBuilder.InitialCatalog;
                                                m_InstallConfiguration.InstallAccount.Account =
                                                    connectionStringBuilder.UserID;
                                                m_InstallConfiguration.InstallAccount.SetPassword(
                                                    connectionStringBuilder.Password);

                                                // This tests AlroraDatabaseAccount, not
                                                // InstallAccount, so the result depends on whether
                                                // -ConnectionString came first.
                                                if (!m_InstallConfiguration.AlroraDatabaseAccount.IsLocalDb)
                                                {
                                                    m_InstallConfiguration.TargetDatabaseType = AlroraDatabaseType.ExistingSqlServer;}
                                            }
                                            catch (Exception ex)
                                            {
                                                return
                                                    string.Format(
                                                        "invalid value '{0}'. {1}.",
                                                        v,
                                                        ex.GetExceptionChain());
                                            }

                                            return null;
                                        },
                              HelpText =
                                  "Sets the elevated connection string for the database used by the installer to create/update the database"
                          });
            // The getter yields an empty string unless IsRemoteInstance is set, so a standalone
            // install still gets the flag written with an empty value.
            AddOption(new CommandLineOption("ExternalInstanceUri", "string")
                          {
                              GetFunction = () => m_InstallConfiguration.IsRemoteInstance 
                                                    ? m_InstallConfiguration.ExternalAlroraUri.ToString() 
                                                    : string.Empty,
                              SetFunction =
                                  v =>
                                      {
                                          var value = v.Trim();

                                          // An empty or whitespace value turns distributed
                                          // services off and returns success without touching the
                                          // URI.
                                          if (string.IsNullOrWhiteSpace(value))
                                          {
                                              m_InstallConfiguration.EnableDistributedServices = false;
                                              return null;
                                          }

                                          // Empty segments are dropped, so "server01:8081" gives
                                          // two parts, while "server01" or ":8081" gives one part
                                          // and fails the check. Anything after a second colon is
                                          // ignored.
                                          var parts = value.Split(new[] {":"}, 
                                                                  StringSplitOptions.RemoveEmptyEntries);
                                          if (parts.Length < 2)
                                          {
                                              return ("Expected format 'host:port' (master.vendor.example:8081)");
                                          }

                                          var host = parts[0];
                                          int port;

                                          // NumberStyles.None rejects signs, spaces and group
                                          // separators, so "+8081" or " 8081" fail while "8081"
                                          // parses.
                                          if (!int.TryParse(parts[1]
                                              ,System.Globalization.NumberStyles.None
                                              , null, out port))
                                          {
                                              return ("Port could not be converted to an integer");
                                          }

                                          var externalUri = new UriBuilder("net.tcp", host, port, 
                                                                           "AlroraV14/0/ChannelService.svc").Uri;

                                          // The three settings are written together only after
                                          // host and port have both parsed, so a rejected value
                                          // leaves earlier remote settings as they were.
                                          m_InstallConfiguration.EnableDistributedServices = true;
                                          m_InstallConfiguration.IsRemoteInstance = true;
                                          m_InstallConfiguration.ExternalAlroraUri = externalUri;

                                          return null;
                                      },
                              HelpText = "Sets the uri of the target (master) Alrora instance in a distributed deployment"
                          });

            // Hidden with ShowToUser false, so it never appears in help text or generated command
            // lines. Trim removes every leading and trailing double quote but not spaces: an
            // argument arriving as "D:\Media" with its quotes is stored as D:\Media.
            AddOption(new CommandLineOption("InstalledFromDirectory", "path")
                          {
                              GetFunction = () => "",
                              SetFunction = v => {
                                                    if (v != null)
                                                    {
                                                        InstalledFromDirectory = v.Trim(new[] {'"'});
                                                    }
                                                    return null;
                                                },
                              HelpText =
                                  "Directory where the installer was launched from. Set by the installer.",
                              ShowToUser = false
                          });

            // Captured once every option is registered, before any argument is applied.
            SettingsBeforeInstall = GetCurrentCommandLine();
        }


        /// <summary>
        /// Reads the four-part version of the assembly containing this class, shown in the help
        /// header.
        /// </summary>
        public static string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Set only by the Silent option's setter, so it stays false unless one of its aliases is
        /// passed.
        /// </summary>
        public bool IsSilentInstall { get; private set; }
        public bool DebuggerBreak { get; private set; }
        /// <summary>
        /// Null until the hidden InstalledFromDirectory option is supplied.
        /// </summary>
        public string InstalledFromDirectory { get; private set; }
        /// <summary>
        /// Captured at the end of the constructor, so it reflects the configuration passed in
        /// before ConfigureFromCommandLine changes anything.
        /// </summary>
        public string SettingsBeforeInstall { get; private set; }

        /// <summary>
        /// Returns the backing list itself, so callers see options in registration order and any
        /// change they make affects parsing and output.
        /// </summary>
        public List<CommandLineOption> CommandLineOptions
        {
            get { return m_CommandLineOptions; }
        }

        /// <summary>
        /// Filled by ConfigureFromCommandLine; read it after that call, since the next call clears
        /// it.
        /// </summary>
        public List<string> UnKnowOptions
        {
            get { return m_UnknownOptions; }
        }

        /// <summary>
        /// Returns every error message collected; an empty list means each recognised option
        /// parsed. Unrecognised names go to UnKnowOptions and are not reported as errors.
        /// </summary>
        public List<string> ConfigureFromCommandLine(string[] args)
        {
            var errorMessages = new List<string>();
            m_UnknownOptions.Clear();

            //Iterate each command-line argument
            for (var i = 0; i < args.Length; i++)
            {
                var s = args[i];
                // Every leading '/' and '-' is removed, so "-SiteName", "/SiteName" and
                // "--SiteName" all look up "SiteName".
                var optionName = s.TrimStart(new[] {'/', '-'});
                // Compares against every alias with an ordinal case-insensitive test and takes the
                // first registered match, so "-q" and "/QUIET" both find the Silent option.
                var option =
                    m_CommandLineOptions.FirstOrDefault(
                        o => o.OptionNames.Any(
                            n => String.Compare(n, optionName, StringComparison.OrdinalIgnoreCase) == 0));

                // An unknown option does not consume the next argument, so "-Foo bar" records both
                // "Foo" and "bar" as unknown.
                if (option == null)
                {
                    m_UnknownOptions.Add(optionName);
                    continue;
                }

                string optionValue = null;
                // A parameterised option always takes the following argument verbatim, even if it
                // starts with a dash. For example, "-SiteName -Silent" sets SiteName to "-Silent".
                if (option.HasParameter)
                {
                    i++;

                    // When the value is missing, the error is recorded and the loop stops. This
                    // can only happen on the last argument, so nothing after it is skipped.
                    if (i >= args.Length)
                    {
                        errorMessages.Add(string.Format("Option: {0} missing parameter", optionName));
                        break;
                    }

                    optionValue = args[i];
                }

                if (option.SetFunction != null)
                {
                    // For a parameterless option, optionValue is still null here.
                    var result = option.SetFunction(optionValue);
                    if (result != null)
                    {
                        // The message uses the primary name rather than the text typed, so
                        // "-sitename" with a single-space value yields "SiteName cannot be empty".
                        errorMessages.Add(string.Format("{0} {1}", option.OptionName, result));
                    }
                }
            }

            return errorMessages;
        }

        /// <summary>
        /// Writes a version header and then one tab-separated "-Name parameter help" line per
        /// visible option, followed by the current settings from BuildCommandLine. An option
        /// without a parameter, like Silent, prints its name, a space and then the tabs.
        /// </summary>
        public string GenerateCommandLineHelp()
        {
            var sb = new StringBuilder(2000);
            sb.AppendFormat("Alrora InstallWizard v{0}\n", Version);

            foreach (var option in CommandLineOptions.Where(o => o.ShowToUser))
            {
                sb.AppendFormat("\t-{0} {1}\t\t{2}\n", option.OptionName, option.ParameterName, option.HelpText);
            }

            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine("Current settings:");
            BuildCommandLine(sb);

            return sb.ToString();
        }

        /// <summary>
        /// Produces only the reconstructed command line without the help text; the constructor uses
        /// it for SettingsBeforeInstall.
        /// </summary>
        public string GetCurrentCommandLine()
        {
            var sb = new StringBuilder(2000);
            BuildCommandLine(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Starts from "InstallWizard.exe" and appends " -Name value" for each visible option in
        /// registration order, using the getter's text, e.g. " -PrimaryPort 8080" for a port of
        /// 8080. Options whose getter returns null are skipped.
        /// </summary>
        private void BuildCommandLine(StringBuilder builder)
        {
            builder.Append("InstallWizard.exe");

            foreach (var option in CommandLineOptions.Where(o => o.ShowToUser))
            {
                if (option.GetFunction == null)
                {
                    builder.Append(" -");
                    builder.Append(option.OptionName);
                    return;
                }

                // The getter runs twice per option: once here to test for null and once below to
                // append its text.
                if (option.GetFunction() == null)
                {
                    continue;
                }

                builder.Append(" -");
                builder.Append(option.OptionName);
                builder.Append(' ');
                builder.Append(option.GetFunction());
            }
        }

        /// <summary>
        /// Appends without checking for duplicate names; if two options shared an alias, lookup
        /// would find the earlier one.
        /// </summary>
        private void AddOption(
            CommandLineOption option)
        {
            m_CommandLineOptions.Add(option);
        }
    }
}
