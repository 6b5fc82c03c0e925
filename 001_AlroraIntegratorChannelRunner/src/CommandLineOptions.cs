/*
 * Parses the command line with a Mono.Options option set whose callbacks fill the properties as
 * each option is met. A service command (install, uninstall, start, stop) or the help option
 * raises OptionCount. Arguments the set does not recognise are kept in UnprocessedArgs, and
 * GetHelpText prints the prototypes and descriptions of that same option set.
 */
using System.Collections.Generic;
using System.Text;
using Mono.Options;

namespace Alrora.Integrator.ChannelRunner
{
  public class CommandLineOptions
  {
    #region Constructors

    public CommandLineOptions(IEnumerable<string> args)
    {
      _errors = new StringBuilder();
      // Options are applied in argument order, so "-install -start" leaves TopShelfCommand as
      // "start" with OptionCount at 2. The initialize option sets its flag without adding to the
      // count.
      _optionSet = new OptionSet()
          .Add("?|help", "- Prints out the options.", t => DisplayHelp = t != null)
          .Add("install", ": install ChannelRunner as a Windows Service", t => { TopShelfCommand = "install"; })
          .Add("uninstall",": uninstall the ChannelRunner Windows Service", t => { TopShelfCommand = "uninstall";})
          .Add("start", ": start the ChannelRunner Service",t => { TopShelfCommand = "start"; })
          .Add("stop", ": stop the ChannelRunner Service",t => { TopShelfCommand = "stop"; })
          .Add("initialize", ": run the RemoteAgent initialization routine", t => {Initialize = true;}, true);

      // Parse returns the arguments it did not consume as options.
      _unprocessedArgs = _optionSet.Parse(args);
    }

    #endregion

    #region fields

    private readonly OptionSet _optionSet;
    private readonly StringBuilder _errors;
    private string _topShelfCommand;
    private string _errorString;
    private int _optionCount;
    private List<string> _unprocessedArgs;
    private bool _initialize;
    private bool _displayHelp;


    #endregion

    #region Properties

    public int OptionCount
    {
      get { return _optionCount; }
      private set { _optionCount = value; }
    }

    public List<string> UnprocessedArgs
    {
      get { return _unprocessedArgs; }
      private set { _unprocessedArgs = value; }
    }

    public string Errors
    {
      // The first read caches the builder's text, and later reads return that same string.
      get { return _errorString ?? (_errorString = _errors.ToString()); }
    }

    public string TopShelfCommand
    {
      get { return _topShelfCommand; }
      // Every assignment, including one from outside the class, adds one to OptionCount, even when
      // the command is unchanged.
      set
      {
        OptionCount++;
        _topShelfCommand = value;
      }
    }

    public bool Initialize
    {
      get { return _initialize; }
      private set { _initialize = value; }
    }

    public bool DisplayHelp
    {
      get { return _displayHelp; }
      private set
      {
        OptionCount++;
        _displayHelp = value;
      }
    }

    #endregion

    #region overrides

    public string GetHelpText()
    {
      var result = new StringBuilder(2000);

      result.AppendLine("ChannelRunner.exe -?|help");
      result.AppendLine("ChannelRunner.exe");

      
      foreach (var option in _optionSet)
      {
        result.AppendLine();
        result.Append('-');
        // Trimming '=' keeps value markers out of the printed option name.
        result.Append(option.Prototype.Trim('='));
        result.Append(" ");
        
        result.Append( option.Description);
      }
      return result.ToString();
    }

    #endregion
  }
}
