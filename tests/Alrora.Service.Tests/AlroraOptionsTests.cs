using System;
using Alrora;
using Xunit;

namespace Alrora.Service.Tests
{
    public class AlroraOptionsTests
    {
        [Fact]
        public void WorkerArgumentsSelectTheExecutionGroupInConsoleMode()
        {
            var group = Guid.NewGuid();

            var options = new AlroraOptions(new[] { group.ToString(), "/gui" });

            Assert.Equal(group, options.ExecutionGroup);
            Assert.True(options.ConsoleMode);
            Assert.False(options.DisplayHelp);
        }

        [Fact]
        public void RepeatedInstallOptionsCollectEveryPathAndHelpListsThem()
        {
            var options = new AlroraOptions(new[] { "-installplugins=a.zip", "-installplugins=b.zip", "--help", "-console" });

            Assert.Equal(new[] { "a.zip", "b.zip" }, options.InstallPluginsFilePaths);
            Assert.True(options.DisplayHelp);
            Assert.Null(options.ExecutionGroup);
            var help = options.GetHelpText();
            Assert.Contains("-installplugins", help);
            Assert.DoesNotContain("<>", help);
        }

        [Fact]
        public void TheInstallersScanArgumentsSelectTheScanUnderEitherName()
        {
            var options = new AlroraOptions(new[] { "-scan", "-debuggerbreak" });
            Assert.True(options.ScanAlroraAssemblies);
            Assert.True(options.DebuggerBreak);
            Assert.Null(options.ExecutionGroup);

            Assert.True(new AlroraOptions(new[] { "-scanassemblies" }).ScanAlroraAssemblies);
            Assert.False(new AlroraOptions(new[] { "-console" }).ScanAlroraAssemblies);
        }

        [Fact]
        public void ABareArgumentThatIsNoGuidLeavesNoExecutionGroup()
        {
            var options = new AlroraOptions(new[] { "not-a-guid" });

            Assert.Null(options.ExecutionGroup);
            Assert.False(options.ConsoleMode);
        }
    }
}
