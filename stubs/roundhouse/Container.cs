// Stand-in for the roundhouse.lib package (RoundhousE database migrations): the configuration
// store and the container of the things a run needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using roundhouse.consoles;
using roundhouse.environments;
using roundhouse.folders;
using roundhouse.infrastructure;

namespace roundhouse.infrastructure.app
{
    using roundhouse.infrastructure.containers;

    public static class ApplicationConfiguraton
    {
        /// <summary>
        /// The configuration a run falls back to.
        /// </summary>
        public static DefaultConfiguration defaults_if_properties_are_not_set { get; set; }

        public static void build_the_container(DefaultConfiguration configuration)
        {
            Container.an_instance_of = new Container(configuration ?? defaults_if_properties_are_not_set);
        }
    }
}

namespace roundhouse.infrastructure.app.logging
{
    public static class Log4NetAppender
    {
        /// <summary>
        /// No console output is set up: a run writes its own change log into the change drop
        /// folder.
        /// </summary>
        public static void configure_without_console()
        {
        }
    }
}

namespace roundhouse.infrastructure.containers
{
    /// <summary>
    /// Holds what a run works with: the configuration, the environment, the script folders in
    /// run order and the change drop folder the run's log goes to.
    /// </summary>
    public class Container
    {
        public static Container an_instance_of { get; internal set; }

        public Container(DefaultConfiguration configuration)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            environment = new DefaultEnvironment(ApplicationParameters.default_environment_name);

            var root = configuration.SqlFilesDirectory ?? string.Empty;
            script_folders = ApplicationParameters.script_folders
                .Select(f => new Folder(f.folder_name, f.run_mode) { folder_full_path = Path.Combine(root, f.folder_name) })
                .ToList();

            var outputPath = string.IsNullOrEmpty(configuration.OutputPath) ? Path.GetTempPath() : configuration.OutputPath;
            change_drop = new Folder("change_drop", ScriptRunMode.EveryTime)
            {
                folder_full_path = Path.Combine(outputPath, Safe(configuration.DatabaseName), Safe(configuration.ServerName), DateTime.Now.ToString("yyyyMMdd_HHmmss_ffff"))
            };
        }

        public DefaultConfiguration configuration { get; private set; }
        public DefaultEnvironment environment { get; private set; }
        public IList<Folder> script_folders { get; private set; }
        public Folder change_drop { get; private set; }

        private static string Safe(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "_";
            }
            var chars = name.ToCharArray();
            var invalid = Path.GetInvalidFileNameChars();
            for (var i = 0; i < chars.Length; i++)
            {
                if (chars[i] == '\\' || chars[i] == '/' || chars[i] == ':' || Array.IndexOf(invalid, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }
    }
}

namespace roundhouse.infrastructure.logging
{
    /// <summary>
    /// Appends the lines of a run to roundhouse.changes.log in the change drop folder.
    /// </summary>
    public class ChangeLog
    {
        private readonly string m_File;

        public ChangeLog(string folder)
        {
            Directory.CreateDirectory(folder);
            m_File = Path.Combine(folder, "roundhouse.changes.log");
        }

        public void info(string format, params object[] args)
        {
            write("INFO ", format, args);
        }

        public void warn(string format, params object[] args)
        {
            write("WARN ", format, args);
        }

        public void error(string format, params object[] args)
        {
            write("ERROR", format, args);
        }

        private void write(string level, string format, object[] args)
        {
            var text = args == null || args.Length == 0 ? format : string.Format(format, args);
            File.AppendAllText(m_File, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, level, text, Environment.NewLine));
        }
    }
}
