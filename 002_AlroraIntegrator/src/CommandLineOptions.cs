/*
 * Parses command-line arguments with a Mono.Options OptionSet built in the constructor, whose
 * callbacks write each recognised switch into the matching property. Arguments that match no
 * option are returned by Parse and kept in UnprocessedArgs. The path, password, service-command
 * and help setters each increment OptionCount, so callers can tell how many of those switches
 * appeared. GetHelpText prints fixed usage lines, then one line per registered option.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mono.Options;

namespace Alrora.Integrator
{
    public class CommandLineOptions
    {
        public CommandLineOptions(IEnumerable<string> args)
        {
            errorBuilder = new System.Text.StringBuilder();
            // A trailing "=" in a prototype, as in cxnreg= and password=, makes that option take a
            // value. The other options are flags. The install, uninstall, start and stop flags all
            // write TopShelfCommand, so when several are given the last one wins. Restart and
            // initialize set auto-properties that do not touch OptionCount.
            optionSet = new Mono.Options.OptionSet {
                                { "?|help|h", ": Prints out the options.", v => DisplayHelp = (v != null) },
                                { "cr|cxnreg=", "FilePath : Path to the RemoteAgent system configuration file.",
                                  v => ConfigurationFilePath = v },
                                { "pwd|password=", "Password : Password of the cxnreg file.",
                                  v => Password = v },
                                { "install", ": install RemoteAgent as a Windows Service", v => TopShelfCommand = @"install"},
                                { "uninstall", ": uninstall the RemoteAgent Windows Service", v => TopShelfCommand = @"uninstall"},
                                { "start", ": start the RemoteAgent Service", v => TopShelfCommand = @"start"},
                                { "stop", ": stop the RemoteAgent Service", v => TopShelfCommand = @"stop"},
                                { "restart", ": restart the RemoteAgent Service", v => RestartService = true},
                                { "initialize", ": run the RemoteAgent initialization routine", v => Initialize = true , true},
                            };

            // Parse runs the callbacks in argument order while it walks the arguments, so every
            // property is set once the constructor returns.
            UnprocessedArgs = optionSet.Parse(args);
        }

        public bool Initialize { get; private set; }
        public bool RestartService { get; private set; }

        #region Fields
        private readonly Mono.Options.OptionSet optionSet;
        private readonly StringBuilder errorBuilder;

        private string configurationFilePath;
        private string password;
        private string topShelfCommand;
        private bool displayHelp;
        private string errors;
        private List<string> unprocessedArgs;
        /// <summary>
        /// Counts setter calls, not distinct options. For example, "-install -stop" gives 2, with
        /// TopShelfCommand left as "stop".
        /// </summary>
        private int optionCount;

        #endregion


        #region Properties
        public List<string> UnprocessedArgs
        {
            get { return unprocessedArgs; }
            private set { unprocessedArgs = value; }
        }

        public Mono.Options.OptionSet OptionSet { get { return optionSet; } }

        public int OptionCount
        {
            get { return optionCount; }
            private set { optionCount = value; }
        }

        /// <summary>
        /// The first read turns the builder into a string and caches it. Text appended to the
        /// builder after that is not shown.
        /// </summary>
        public string Errors { get { return errors ?? (errors = errorBuilder.ToString()); } }

        public string TopShelfCommand
        {
            get { return topShelfCommand; }
            // Every assignment, repeated ones included, adds one to OptionCount before the value
            // is stored.
            private set
            {
                OptionCount++;
                topShelfCommand = value;
            }
        }
        public string ConfigurationFilePath
        {
            get { return configurationFilePath; }
            private set
            {
                OptionCount++;
                configurationFilePath = value;
            }
        }
        public string Password
        {
            get { return password; }
            private set
            {
                OptionCount++;
                password = value;
            }
        }

        public bool DisplayHelp
        {
            get { return displayHelp; }
            private set
            {
                OptionCount++;
                displayHelp = value;
            }
        } 

        #endregion


        #region Functions

        /// <summary>
        /// Trim('=') strips only the trailing marker. For example, "cr|cxnreg=" becomes "-cr|cxnreg
        /// FilePath : Path to the RemoteAgent system configuration file.".
        /// </summary>
        public string GetHelpText()
        {
            StringBuilder helpMessage = new StringBuilder(2000);
            helpMessage.AppendLine("RemoteAgent.exe -?|help");
            helpMessage.AppendLine("RemoteAgent.exe [-allowUntrusted]");
            helpMessage.AppendLine("RemoteAgent.exe -cxnreg:PATH -password:PASSWORD [-allowUntrusted]");


            foreach (Option option in optionSet)
            {

                helpMessage.AppendLine();
                helpMessage.Append('-');
                helpMessage.Append(option.Prototype.Trim('='));
                helpMessage.Append(" ");
                helpMessage.Append(option.Description);
            }
            return helpMessage.ToString();
        }

        #endregion
    }
}
