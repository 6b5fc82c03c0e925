using System;
using System.IO;
using System.Threading;
using Alrora.Integrator.Updater;
using Xunit;

namespace Alrora.Updater.Tests
{
    public class UpdaterServiceTests
    {
        [Fact]
        public void RenamedInstallerStartsTheQuietSetup()
        {
            var installer = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RemoteAgent", "Installer");
            var marker = Path.Combine(Path.GetTempPath(), "updater-test-" + Guid.NewGuid().ToString("N"));
            var service = new UpdaterService();
            var setup = Path.Combine(installer, "Alrora.Integrator.Setup.exe");
            var dropped = Path.Combine(installer, "update.tmp");
            try
            {
                // A stand-in setup program that records its arguments.
                File.WriteAllText(setup, "#!/bin/sh\necho \"$@\" > " + marker + "\n");
                System.Diagnostics.Process.Start("chmod", "+x \"" + setup + "\"").WaitForExit();
                service.Start();
                Thread.Sleep(1000); // the watcher starts listening asynchronously
                File.WriteAllText(dropped, "package");
                // Renamed by another process, as a download finishing; Mono reports its own
                // in-process File.Move to the watcher as a new file, not as a rename.
                System.Diagnostics.Process.Start("mv", "\"" + dropped + "\" \"" + dropped + ".zip\"").WaitForExit();

                for (int i = 0; i < 50 && !File.Exists(marker); i++)
                    Thread.Sleep(100);
                Assert.Equal("-Quiet", File.ReadAllText(marker).Trim());
            }
            finally
            {
                service.Stop();
                File.Delete(setup);
                File.Delete(dropped + ".zip");
                File.Delete(marker);
            }
        }
    }
}
