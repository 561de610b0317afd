/*
 * Installs its own assembly as a service, then runs ServiceHelper's calls on it in order: query,
 * set start type, start, stop, change binary path, uninstall. Each result goes through Step to the
 * console and to cLog's log in the folder given as the first argument. That log is then read back
 * and printed.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;

namespace GalviVel.SllSetter.Example
{
    /// <summary>
    /// The installer of the example's one service, run by ServiceHelper.InstallmyService.
    /// </summary>
    [RunInstaller(true)]
    public class ExampleInstaller : Installer
    {
        public ExampleInstaller()
        {
            // Manual start is why the first start-type query reads 3, demand start, before the
            // type is set to 2, auto start.
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = "SllSetterExample", StartType = ServiceStartMode.Manual });
        }
    }

    /// <summary>
    /// Installs its own exe as a service, works on it with ServiceHelper, logs each step with cLog
    /// into the folder given as its argument, and prints that log back.
    /// </summary>
    public class Program
    {
        private static string logFolder;

        private static void Step(string line)
        {
            Console.WriteLine(line);
            cLog.Print(logFolder, line);
        }

        public static void Main(string[] args)
        {
            // Step reads this field, so it is set first; with no argument this throws
            // IndexOutOfRangeException.
            logFolder = args[0];
            string name = "SllSetterExample";
            string exe = typeof(Program).Assembly.Location;
            string state;

            ServiceHelper.InstallmyService(null, name, exe);
            Step("InstallmyService: isServiceIsExisted = " + ServiceHelper.isServiceIsExisted(name));
            Step("GetWindowsServiceStartType = " + ServiceHelper.GetWindowsServiceStartType(name, out state) + " " + state);
            Step("SetWindowsServiceStartType(auto) = " + ServiceHelper.SetWindowsServiceStartType(name, 2));
            Step("GetWindowsServiceStartType = " + ServiceHelper.GetWindowsServiceStartType(name, out state) + " " + state);
            ServiceHelper.Start(name);
            Step("Start: done");
            ServiceHelper.Stop(name);
            Step("Stop: done");
            Step("ChangeServicePath = " + ServiceHelper.ChangeServicePath(name, Path.Combine(Path.GetDirectoryName(exe), "Sll Setter Example.exe")));
            ServiceHelper.UnInstallmyService(name, exe);
            Step("UnInstallmyService: isServiceIsExisted = " + ServiceHelper.isServiceIsExisted(name));

            Console.WriteLine("Log read back:");
            // Each entry is a timestamp, a carriage return and the text, so the carriage returns
            // are shown as spaces to keep an entry on one console line.
            foreach (string line in cLog.ReadDecodeLines(logFolder + "\\data.rdb"))
                Console.WriteLine(line.Replace("\r", "  "));
        }
    }
}
