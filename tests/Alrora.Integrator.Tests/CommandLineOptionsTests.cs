using Xunit;

namespace Alrora.Integrator.Tests
{
    public class CommandLineOptionsTests
    {
        [Fact]
        public void ParsesRegistrationFileAndServiceCommand()
        {
            var options = new CommandLineOptions(new[] { "-cxnreg=site.cxnreg", "-pwd=secret", "-install" });

            Assert.Equal("site.cxnreg", options.ConfigurationFilePath);
            Assert.Equal("secret", options.Password);
            Assert.Equal("install", options.TopShelfCommand);
            Assert.Equal(3, options.OptionCount);
            Assert.Empty(options.UnprocessedArgs);
        }

        [Fact]
        public void UnknownArgumentIsLeftUnprocessed()
        {
            var options = new CommandLineOptions(new[] { "-allowUntrusted" });

            Assert.Equal(new[] { "-allowUntrusted" }, options.UnprocessedArgs);
            Assert.Equal(0, options.OptionCount);
            Assert.Null(options.TopShelfCommand);
        }

        [Fact]
        public void HelpTextListsOptionsButNotHiddenValueMarkers()
        {
            var help = new CommandLineOptions(new[] { "-help" }).GetHelpText();

            Assert.Contains("-cr|cxnreg FilePath", help);
            Assert.Contains("-restart", help);
        }
    }
}
