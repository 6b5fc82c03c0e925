// Stand-in for the roundhouse.lib package (RoundhousE database migrations): the settings the
// migration runner reads.
namespace roundhouse.databases
{
    public enum RecoveryMode
    {
        NoChange,
        Simple,
        Full
    }
}

namespace roundhouse.consoles
{
    using roundhouse.databases;

    public class DefaultConfiguration
    {
        public bool Silent { get; set; }
        public string DatabaseName { get; set; }
        public string ServerName { get; set; }
        public string ConnectionString { get; set; }
        public string SqlFilesDirectory { get; set; }
        public string OutputPath { get; set; }
        public string VersionFile { get; set; }
        public bool WarnOnOneTimeScriptChanges { get; set; }
        public RecoveryMode RecoveryMode { get; set; }
        public bool DoNotCreateDatabase { get; set; }
        public string CreateDatabaseCustomScript { get; set; }
        public int CommandTimeout { get; set; }
        public int CommandTimeoutAdmin { get; set; }
        public string RepositoryPath { get; set; }
        public bool Drop { get; set; }
        public bool WithTransaction { get; set; }
    }
}

namespace roundhouse.environments
{
    /// <summary>
    /// The environment scripts run for. Scripts named "NAME.*.ENV.sql" run only in the
    /// environment NAME.
    /// </summary>
    public class DefaultEnvironment
    {
        public DefaultEnvironment(string name)
        {
            name_ = name;
        }

        private readonly string name_;

        public string name { get { return name_; } }

        public bool applies_to(string scriptName)
        {
            if (scriptName.IndexOf(".ENV.", System.StringComparison.OrdinalIgnoreCase) < 0)
            {
                return true;
            }
            return scriptName.StartsWith(name_ + ".", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace roundhouse.infrastructure
{
    /// <summary>
    /// The script folders in the order they run, and how often the scripts of each one run.
    /// </summary>
    public static class ApplicationParameters
    {
        public const string default_environment_name = "LOCAL";
        public const string roundhouse_schema_name = "RoundhousE";

        public static readonly folders.Folder[] script_folders =
        {
            new folders.Folder("alterDatabase", folders.ScriptRunMode.AnyTime),
            new folders.Folder("runAfterCreateDatabase", folders.ScriptRunMode.AfterCreate),
            new folders.Folder("runBeforeUp", folders.ScriptRunMode.AnyTime),
            new folders.Folder("up", folders.ScriptRunMode.OneTime),
            new folders.Folder("runFirstAfterUp", folders.ScriptRunMode.OneTime),
            new folders.Folder("functions", folders.ScriptRunMode.AnyTime),
            new folders.Folder("views", folders.ScriptRunMode.AnyTime),
            new folders.Folder("sprocs", folders.ScriptRunMode.AnyTime),
            new folders.Folder("triggers", folders.ScriptRunMode.AnyTime),
            new folders.Folder("indexes", folders.ScriptRunMode.AnyTime),
            new folders.Folder("runAfterOtherAnyTimeScripts", folders.ScriptRunMode.AnyTime),
            new folders.Folder("permissions", folders.ScriptRunMode.EveryTime),
        };
    }
}

namespace roundhouse.folders
{
    public enum ScriptRunMode
    {
        OneTime,
        AnyTime,
        EveryTime,
        AfterCreate
    }

    public class Folder
    {
        public Folder(string folderName, ScriptRunMode runMode)
        {
            folder_name = folderName;
            run_mode = runMode;
        }

        public string folder_name { get; private set; }
        public ScriptRunMode run_mode { get; private set; }
        public string folder_full_path { get; set; }
    }
}
