/*
 * Parses command-line arguments with Mono.Options into typed properties for running or installing
 * the RemoteAgent. The constructor registers each option with a callback; Parse runs those
 * callbacks in argument order, and they go through private setters that also raise OptionCount. An
 * invalid allowUntrusted value is recorded in an error buffer instead of being set, and Errors
 * exposes that text. GetHelpText lists fixed usage lines, then each registered option's name and
 * description.
 */
using System.Text;
using Mono.Options;
using System.Collections.Generic;
using System;

namespace Alrora.Integrator
{    
    public class CommandLineOptions
    {
        private readonly OptionSet optionSet;
        private readonly StringBuilder errors;
        private string configurationFilePath;
        private string password;
        private string errorsProcessed;
        private string topshelfCommand;
        private bool displayHelp;
        private string certificateUser;
        private bool? allowUntrustedCertificate;
        private List<string> unprocessedArgs;
        /// <summary>
        /// Counts setter calls made while parsing, not distinct options: each recognised option
        /// except password adds one, so "-install -start" gives 2.
        /// </summary>
        private int optionCount;

        public CommandLineOptions(IEnumerable<string> args)
        {
            errors = new StringBuilder();

            // Options that take a value end in '='. The four service commands all write
            // TopShelfCommand, so the last one given wins; for example, "-install -start" leaves
            // "start".
            optionSet = new OptionSet
                        {
                            { "?|help|h", ": Prints out the options.", v => DisplayHelp = (v != null) },
                            { "cr|cxnreg=", "FilePath : Path to the RemoteAgent system configuration file.", v => 
                                    { 
                                        ConfigurationFilePath = v;
                                    } 
                            },
                            { "pwd|password=", "Password : Password of the cxnreg file.", v => password = v},
                            { "au|allowUntrusted=", "true|false : Skip validating certificate (testing only).", c => 
                                    {
                                        bool b;
                                        // On a value that is not true or false, the property stays
                                        // null and OptionCount is not raised. Messages are
                                        // appended without a separator, so several bad values run
                                        // together.
                                        if (!bool.TryParse(c, out b))
                                            errors.AppendFormat("Option: a|allowUntrustedCertificate must be either true or false. {0} is invalid", c);
                                        else
                                            AllowUntrustedCertificate = b;
                                    } 
                            },
                            { "user=", "User : user that will be running the RemoteAgent", v => CertificateUser = v},
                            { "install", ": install RemoteAgent as a Windows Service", v=> TopShelfCommand = "install"},
                            { "uninstall", ": uninstall the RemoteAgent Windows Service", v=> TopShelfCommand = "uninstall"},
                            { "start", ": start the RemoteAgent Service", v=> TopShelfCommand = "start"},
                            { "stop", ": stop the RemoteAgent Service", v=> TopShelfCommand = "stop"},

                        };
            // Parse returns the arguments that match no option. An option that takes a value but
            // is given none makes Parse throw OptionException, which is not caught here.
            UnprocessedArgs = optionSet.Parse(args);
        }

        public List<string> UnprocessedArgs 
        {
            get { return unprocessedArgs; }
            private set { unprocessedArgs = value; }
        }

        public OptionSet OptionSet { get { return optionSet; } }

        public int OptionCount
        {
            get { return optionCount; }
            private set { optionCount = value; }
        }

        public string Errors
        {
            get
            {
                // The first read caches the text. All appends happen inside Parse during
                // construction, so the cached text is already complete.
                return errorsProcessed ?? (errorsProcessed = errors.ToString());
            }
        }

        public string CertificateUser
        {
            get { return certificateUser; }
            private set { OptionCount++; certificateUser = value; }
        }

        public string TopShelfCommand
        {
            get { return topshelfCommand; }
            private set { OptionCount++; topshelfCommand = value; }
        }

        public string ConfigurationFilePath
        {
            get { return configurationFilePath; }
            private set { OptionCount++; configurationFilePath = value;  }
        }

        public bool? AllowUntrustedCertificate
        {
            get { return allowUntrustedCertificate; }
            // This setter is public, so a caller outside parsing also raises OptionCount.
            set { OptionCount++; allowUntrustedCertificate = value; }
        }

        public string Password
        {
            get { return password; }
            private set { OptionCount++; password = value; }
        }

        public bool DisplayHelp
        {
            get { return displayHelp; }
            private set { OptionCount++; displayHelp = value; }
        }

        public string GetHelpText()
        {
            StringBuilder sb = new StringBuilder(2000);
            sb.AppendLine("RemoteAgent.exe -?|help");
            sb.AppendLine("RemoteAgent.exe");
            sb.AppendLine("RemoteAgent.exe -cxnreg:PATH -password:PASSWORD -user:USER [-allowUntrusted]");
            sb.AppendLine("RemoteAgent.exe -user:USER [-allowUntrustedCertificate]");    
            foreach (var option in optionSet)
            {
                sb.AppendLine();
                sb.Append('-');
                // Strips the value marker, so "cr|cxnreg=" prints as "-cr|cxnreg".
                sb.Append(option.Prototype.Trim(new[] { '=' }));
                sb.Append(" ");
                sb.Append(option.Description);
            }

            return sb.ToString();
        }
    }
}
