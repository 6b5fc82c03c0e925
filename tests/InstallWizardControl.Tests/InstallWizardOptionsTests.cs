using System;
using System.IO;
using Alrora.InstallWizard;
using Alrora.Share;
using InstallWizardControl.ViewModels;
using Xunit;

namespace InstallWizardControl.Tests
{
    public class InstallWizardOptionsTests
    {
        [Fact]
        public void Silent_install_options_parse_into_the_configuration()
        {
            var configuration = new InstallConfiguration();
            var options = new InstallWizardOptions(configuration);

            var errors = options.ConfigureFromCommandLine(new[]
            {
                "-Silent", "/SiteName", " Lab ", "-Licensee", "lab@localhost", "-LicenseKey", "KEY",
                "-ServiceAccountType", "LocalSystemAccount", "-PrimaryPort", "8181", "-HealthCheckPort", "8188",
                "-ConnectionString", "Data Source=localhost;Initial Catalog=Main;Integrated Security=true",
                "-ExternalInstanceUri", "localhost:8081", "--Bogus"
            });

            Assert.Empty(errors);
            Assert.True(options.IsSilentInstall);
            Assert.Equal(new[] { "Bogus" }, options.UnKnowOptions);
            Assert.Equal("Lab", configuration.SiteName);
            Assert.Equal(ServiceAccountType.LocalSystemAccount, configuration.AlroraServiceAccountType);
            Assert.Equal(8181, configuration.AlroraServicePrimaryPort);
            Assert.Equal("ELDETOR_Main", configuration.AlroraDatabaseAccount.InitialCatalog);
            Assert.Equal(AlroraDatabaseType.ExistingSqlServer, configuration.TargetDatabaseType);
            Assert.Equal("net.tcp://localhost:8081/AlroraV14/0/ChannelService.svc", configuration.ExternalAlroraUri.ToString());
            Assert.Contains("-PrimaryPort 8181", options.GetCurrentCommandLine());
        }

        [Fact]
        public void Invalid_values_and_a_missing_parameter_are_reported()
        {
            var options = new InstallWizardOptions(new InstallConfiguration());

            var errors = options.ConfigureFromCommandLine(new[] { "-PrimaryPort", "eighty", "-ServiceAccountType", "Nobody", "-ExternalInstanceUri", "hostonly", "-SiteName" });

            Assert.Equal(4, errors.Count);
            Assert.Equal("PrimaryPort invalid port number eighty", errors[0]);
            Assert.StartsWith("ServiceAccountType invalid value Nobody", errors[1]);
            Assert.StartsWith("ExternalInstanceUri Expected format 'host:port'", errors[2]);
            Assert.Equal("Option: SiteName missing parameter", errors[3]);
            Assert.False(options.IsSilentInstall);
        }

        [Fact]
        public void The_settings_line_holds_the_prior_settings_and_not_the_stored_password()
        {
            var configuration = new InstallConfiguration { SiteName = "Lab" };
            var options = new InstallWizardOptions(configuration);

            options.ConfigureFromCommandLine(new[] { "-SiteName", "Ward", "-ServiceAccountPassword", "secret" });

            Assert.Contains("-SiteName \"Lab\"", options.SettingsBeforeInstall);
            Assert.DoesNotContain(configuration.AlroraServiceAccount.Password, options.GetCurrentCommandLine());
        }
    }

    public class InstallStepTests
    {
        // A silent run's install tasks stop at installing the service through the service control
        // manager, which is absent here (the account step before it may fail and go on).
        [Fact]
        public void Installing_the_service_takes_its_error_path_off_Windows()
        {
            var ex = Record.Exception(() => ServiceInstaller.Install("AlroraV14", "AlroraV14", "Alrora Channel Service", false, "/nonexistent/Alrora.exe", "NT AUTHORITY\\SYSTEM", null));

            Assert.True(ex is DllNotFoundException || ex is System.ComponentModel.Win32Exception, ex?.ToString());
        }

        // The service install and "Scan Alrora Devices" tasks run this file of the installation folder.
        [Fact]
        public void The_service_and_scan_tasks_name_the_server_program_the_build_makes()
        {
            Assert.Equal(InstallTasksVM.ServerExe, Path.GetFileName(typeof(Alrora.Program).Assembly.Location));
        }
    }
}
