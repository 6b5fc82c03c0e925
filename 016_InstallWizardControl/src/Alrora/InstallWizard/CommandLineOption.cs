/*
 * Describes one installer command-line switch: its aliases, an optional parameter label, help
 * text, and a getter/setter pair that InstallWizardOptions calls to read and write the value.
 * DisplayName builds "-", then the aliases passed through Stringify with " | " as the separator,
 * then the parameter label. The result is cached on first use, which holds because names and label
 * are set only in the constructor.
 */
using System;
using System.Linq;
using System.Text;
using Alrora.Core;

namespace Alrora.InstallWizard
{

    public class CommandLineOption
    {
        private string m_DisplayName;

        /// <summary>
        /// Wraps the single name in a one-element array, so OptionName and OptionNames behave the
        /// same as for options with several aliases.
        /// </summary>
        public CommandLineOption(string optionNames, string parameterName)
            : this(new[] { optionNames}, parameterName)
        {}

        public CommandLineOption(string[] optionName, string parameterName)
        {
            OptionNames = optionName;
            ParameterName = parameterName;

            ShowToUser = true;
        }

        public bool ShowToUser { get; internal set; }

        public string DisplayName
        {
            get
            {
                if (m_DisplayName == null)
                {
                    var sb = new StringBuilder();
                    sb.Append("-");
                    sb.Append(
                        OptionNames.Stringify(" | "));
                    if (!string.IsNullOrEmpty(ParameterName))
                    {
                        sb.Append(" ");
                        sb.Append(ParameterName);
                    }

                    m_DisplayName = sb.ToString();
                }

                return m_DisplayName;
            }
        }

        /// <summary>
        /// The first alias is the primary name used in help output and error messages. It is null
        /// when OptionNames is empty.
        /// </summary>
        public string OptionName
        {
            get { return OptionNames.FirstOrDefault(); }
        }

        public string[] OptionNames { get; private set; }

        public string ParameterName { get; private set; }

        public Func<string> GetFunction { get; internal set; }

        public Func<string, string> SetFunction { get; internal set; }

        public string HelpText { get; internal set; }

        /// <summary>
        /// When true, ConfigureFromCommandLine takes the next argument as this option's value. A
        /// null, empty or whitespace label makes the option a bare flag.
        /// </summary>
        public bool HasParameter
        {
            get { return !string.IsNullOrWhiteSpace(ParameterName); }
        }
    }
}
