/*
 * Parses the console-mode command line into typed settings and builds the matching help text. The
 * constructor registers each option on a Mono.Options OptionSet with a callback that sets one
 * property or appends to one list, then parses at once, so every property is final when
 * construction returns. The OptionSet is kept so GetHelpText can list the same options later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Mono.Options;

using Alrora.Share;

namespace Alrora
{
    /// <summary>
    /// Encapsulation of the command-line options for the application.
    /// </summary>
    /// <remarks>
    /// These options are specific to the console mode of operation and not
    /// applicable to the enclosing service.
    /// </remarks>
    public class AlroraOptions
    {
        /// <summary>
        /// Built only in the constructor and kept after parsing because GetHelpText enumerates its
        /// options.
        /// </summary>
        private readonly OptionSet options;

        public AlroraOptions(IEnumerable<string> args)
        {
            // The lists must exist before Parse runs, since the callbacks append to them; each
            // occurrence of an option adds one entry, so repeated options accumulate.
            InstallPluginsFilePaths   = new List<string>();
            InstallChannelsFilePaths  = new List<string>();

            AddOrUpdateChannelsFilePaths = new List<string>();

            //Courtesy of the Mono.Options project - see http://www.ndesk.org/Options
            options = new OptionSet() 

                // Help
                .Add(AlroraOptionIds.Help, AlroraOptionIds.HelpDescription, v => DisplayHelp = v != null)

                // Console Mode
                .Add(AlroraOptionIds.ConsoleMode, AlroraOptionIds.ConsoleModeDescription, v => ConsoleMode = v != null)

                // Install Plugins
                .Add(AlroraOptionIds.InstallPlugins, AlroraOptionIds.InstallPluginsDescription, v => { InstallPluginsFilePaths.Add(v); })

                // Auto Upgrade Plugins
                .Add(AlroraOptionIds.AutoUpgradePlugins, AlroraOptionIds.AutoUpgradePluginsDescription, v => { AutoUpgradeDevicePlugins = v != null; })

                // Quarantine Plugins
                .Add(AlroraOptionIds.RemoveUnusedPlugins, AlroraOptionIds.RemoveUnusedPluginsDescription, v => { RemoveUnusedPlugins = v != null; })

                // Install Channels
                .Add(AlroraOptionIds.InstallChannels, AlroraOptionIds.InstallChannelsDescription, v => { InstallChannelsFilePaths.Add(v); })

                // AddOrUpdateChannels
                .Add(AlroraOptionIds.AddOrUpdateChannels, AlroraOptionIds.AddOrUpdateChannelsDescription, v => { AddOrUpdateChannelsFilePaths.Add(v); })

                .Add(AlroraOptionIds.ScanAlroraAssemblies, AlroraOptionIds.ScanAlroraAssembliesDescription, v => { ScanAlroraAssemblies = v != null; })

                .Add(AlroraOptionIds.DebuggerBreak, AlroraOptionIds.DebuggerBreakDescription, v => { DebuggerBreak = v != null; })

                .Add(AlroraOptionIds.ExecutionGroup, AlroraOptionIds.ExecutionGroupDescription, v => { Guid newGuid; if (Guid.TryParse(v, out newGuid)) ExecutionGroup = newGuid; });
                
                // Parse runs the callback of each matching option and returns the arguments no
                // option claimed. For flag options Mono.Options passes a non-null value when the
                // flag is present and null for its trailing-minus form, hence the v != null tests.
                UnprocessedArgs = options.Parse(args);
        }

        /// <summary>
        /// Enables the breaking into the debugger when the application starts up.
        /// </summary>
        public bool DebuggerBreak { get; set; }

        public bool ScanAlroraAssemblies { get; private set; }

        public bool ConsoleMode { get; private set; }

        public bool DisplayHelp { get; private set; }

        public List<string> InstallChannelsFilePaths { get; private set; }

        public List<string> AddOrUpdateChannelsFilePaths { get; set; }

        public bool AutoUpgradeDevicePlugins { get; private set; }

        public bool RemoveUnusedPlugins { get; private set; }

        public List<string> InstallPluginsFilePaths { get; private set; }

        /// <summary>
        /// Stays null unless the execution group option carried text that Guid.TryParse accepts; a
        /// later valid occurrence overwrites an earlier one, and invalid text is ignored.
        /// </summary>
        public Guid? ExecutionGroup { get; private set; }

        /// <summary>
        /// Arguments no registered option consumed, left to the caller.
        /// </summary>
        public List<string> UnprocessedArgs { get; private set; }

        /// <summary>
        /// Gets the help text for this set of options.
        /// </summary>
        public string GetHelpText()
        {
            StringBuilder helpBuilder = new StringBuilder(2000);

            var title = helpBuilder.AppendLine(AlroraOptionIds.HelpUsage);
            helpBuilder.AppendLine(AlroraOptionIds.HelpHeader);
            helpBuilder.AppendLine(AlroraOptionIds.HelpSeperator);

            // Options whose prototype contains the Hide marker are left out. Each remaining option
            // gets its own line: a dash, the prototype with '=' trimmed from both ends, the field
            // delimiter, then the description; a prototype "name=" prints as "-name".
            foreach ( var option in this.options.Where(p => !p.Prototype.Contains(AlroraOptionIds.Hide)))
            {
                helpBuilder.AppendLine();
                helpBuilder.Append('-');
                helpBuilder.Append(option.Prototype.Trim('='));
                helpBuilder.Append(AlroraOptionIds.HelpFieldDelimeter);
                helpBuilder.Append(option.Description);
            }

            return helpBuilder.ToString();
        }
    }
}
