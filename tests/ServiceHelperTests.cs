/*
 * Runs ServiceHelper against a service named as the example's, checking results through
 * ServiceHelper's own queries, through ServiceController and through the text of sc qc. xUnit
 * builds a new instance for each test and calls Dispose after it, so the service is uninstalled
 * after every test, even one whose asserts fail. The tests share one service name and rely on this
 * cleanup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using Xunit;

namespace GalviVel.SllSetter.Tests
{
    /// <summary>
    /// Each test installs the example's service, and removes it at the end.
    /// </summary>
    public class ServiceHelperTests : IDisposable
    {
        private const string Name = "SllSetterExample";
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe");

        public void Dispose()
        {
            ServiceHelper.UnInstallmyService(Name, Exe);
        }

        // The output of "sc qc NAME".
        private static string Query()
        {
            // Redirecting output needs UseShellExecute off, and the output is read to its end
            // before WaitForExit so a full pipe cannot leave both processes waiting.
            Process sc = Process.Start(new ProcessStartInfo("sc.exe", "qc " + Name) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = sc.StandardOutput.ReadToEnd();
            sc.WaitForExit();
            return output;
        }

        [Fact]
        public void InstallAndUninstall()
        {
            ServiceHelper.InstallmyService(null, Name, Exe);
            // The mixed case checks that the lookup ignores case.
            Assert.True(ServiceHelper.isServiceIsExisted("sllsetterEXAMPLE"));
            string state;
            // Demand start, 3, follows from the Manual start mode the example's installer sets.
            Assert.Equal(3, ServiceHelper.GetWindowsServiceStartType(Name, out state));
            Assert.Equal("DEMAND_START", state);

            ServiceHelper.InstallmyService(null, Name, Exe);
            // A second install of the same name must leave exactly one such service.
            Assert.Single(ServiceController.GetServices(), s => s.ServiceName == Name);

            ServiceHelper.UnInstallmyService(Name, Exe);
            Assert.False(ServiceHelper.isServiceIsExisted(Name));
        }

        [Fact]
        public void StartAndStop()
        {
            ServiceHelper.InstallmyService(null, Name, Exe);
            ServiceHelper.Start(Name);
            Assert.Equal(ServiceControllerStatus.Running, new ServiceController(Name).Status);
            ServiceHelper.Stop(Name);
            Assert.Equal(ServiceControllerStatus.Stopped, new ServiceController(Name).Status);
        }

        [Fact]
        public void SetStartTypeReadsBack()
        {
            ServiceHelper.InstallmyService(null, Name, Exe);
            string state;
            Assert.True(ServiceHelper.SetWindowsServiceStartType(Name, 2));
            Assert.Equal(2, ServiceHelper.GetWindowsServiceStartType(Name, out state));
            Assert.Equal("AUTO_START", state);

            Assert.True(ServiceHelper.SetWindowsServiceStartType(Name, 4));
            Assert.Equal(4, ServiceHelper.GetWindowsServiceStartType(Name, out state));
            // Start type 4 reads DISABLED with no _START suffix, as sc prints it.
            Assert.Equal("DISABLED", state);
        }

        [Fact]
        public void ChangeServicePathKeepsThePathWhole()
        {
            ServiceHelper.InstallmyService(null, Name, Exe);
            // A space and a trailing backslash, with the newline in the expected text, check that
            // the whole path is stored and not cut short.
            string path = @"C:\Program Files\Sll Setter\";
            Assert.True(ServiceHelper.ChangeServicePath(Name, path));
            Assert.Contains("BINARY_PATH_NAME   : " + path + Environment.NewLine, Query());
        }

        [Fact]
        public void NothingHappensForAMissingExeOrService()
        {
            ServiceHelper.InstallmyService(null, Name, Exe + ".missing");
            Assert.False(ServiceHelper.isServiceIsExisted(Name));

            ServiceHelper.Start("NoSuchService");
            ServiceHelper.Stop("NoSuchService");
            string state;
            // An unknown service gives 0 and an empty state, and Start and Stop above return
            // without throwing.
            Assert.Equal(0, ServiceHelper.GetWindowsServiceStartType("NoSuchService", out state));
            Assert.Equal("", state);
        }
    }
}
