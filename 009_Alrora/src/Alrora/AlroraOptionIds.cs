namespace Alrora
{
    /// <summary>
    /// Prototypes and texts of the command-line options read by <see cref="AlroraOptions"/>.
    /// </summary>
    /// <remarks>
    /// Worker processes are started as "&lt;executionGroupGuid&gt; /gui": the bare argument reaches the
    /// default handler ("&lt;&gt;") and "/gui" selects console mode.
    /// </remarks>
    public static class AlroraOptionIds
    {
        public const string Help = "?|h|help";
        public const string HelpDescription = "Shows this help and exits.";

        public const string ConsoleMode = "console|gui";
        public const string ConsoleModeDescription = "Runs in this console instead of as a Windows service; stop with Ctrl+C or Enter.";

        public const string InstallPlugins = "installplugins=";
        public const string InstallPluginsDescription = "Installs the plugin package(s) in the given file or folder (repeatable).";

        public const string AutoUpgradePlugins = "autoupgradeplugins";
        public const string AutoUpgradePluginsDescription = "Moves the devices to the plugin versions installed with -installplugins.";

        public const string RemoveUnusedPlugins = "removeunusedplugins";
        public const string RemoveUnusedPluginsDescription = "Removes plugin versions that are replaced by a newer one.";

        public const string InstallChannels = "installchannels=";
        public const string InstallChannelsDescription = "Installs the channels in the given channel file (repeatable).";

        public const string AddOrUpdateChannels = "addorupdatechannels=";
        public const string AddOrUpdateChannelsDescription = "Installs or updates the channels in the given channel file (repeatable).";

        /// <summary>The install wizard's device scan runs "Alrora.exe -scan [-debuggerbreak]" and reads its exit code.</summary>
        public const string ScanAlroraAssemblies = "scan|scanassemblies";
        public const string ScanAlroraAssembliesDescription = "Registers the device plug-ins of the Alrora assemblies in the program folder, then exits (0 on success).";

        public const string DebuggerBreak = "debuggerbreak";
        public const string DebuggerBreakDescription = "Breaks into the debugger when the program starts.";

        /// <summary>The default handler: every bare argument; a GUID names the execution group this worker runs.</summary>
        public const string ExecutionGroup = "<>";
        public const string ExecutionGroupDescription = "Runs the given execution group (worker process).";

        /// <summary>Options whose prototype contains this marker are parsed but not listed in the help.</summary>
        public const string Hide = "<>";

        public const string HelpUsage = "Usage: Alrora.exe [options]";
        public const string HelpHeader = "Options:";
        public const string HelpSeperator = "--------";
        public const string HelpFieldDelimeter = "\t";
    }
}
