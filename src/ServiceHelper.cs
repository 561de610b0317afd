/*
 * Controls local Windows services in three ways: ServiceController starts and stops them,
 * AssemblyInstaller installs and uninstalls service executables, and sc.exe reads or changes a
 * service's start type and binary path. Start, Stop and both install methods first call
 * isServiceIsExisted, which scans every installed service. Those four methods do nothing and
 * report nothing when the service or the executable is missing. The sc.exe methods pass names and
 * paths through QuoteArgument, so values with spaces or quotes reach sc as single arguments. They
 * report their outcome as a bool or an int instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ServiceProcess;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Configuration.Install;


namespace GalviVel.SllSetter
{
    /// <summary>
    /// windows服务的相关帮助类。
    /// </summary>
    public class ServiceHelper
    {
        /// <summary>
        /// 启动windows服务
        /// </summary>
        /// <param name="sname">服务的ServiceName值</param>
        public static void Start(string sname)
        {
            ServiceController svr = new ServiceController(sname);
            // The existence check comes first, so short-circuiting means Status is never read for
            // a service that is not installed. Only a Stopped service is started, and the call
            // returns without waiting for the service to reach Running.
            if (isServiceIsExisted(sname) && svr.Status.Equals(ServiceControllerStatus.Stopped))
                svr.Start();
        }

        /// <summary>
        /// 停止windows服务
        /// </summary>
        /// <param name="sname">服务的ServiceName值</param>
        public static void Stop(string sname)
        {
            ServiceController svr = new ServiceController(sname);
            // Any status other than Stopped, including StartPending or StopPending, leads to a
            // Stop request, and the call does not wait for the service to finish stopping.
            if (isServiceIsExisted(sname) && !svr.Status.Equals(ServiceControllerStatus.Stopped))
            {
                svr.Stop();
                svr.Dispose();

            }
        }

        /// <summary>
        /// 判断的指定的服务是否已存在
        /// </summary>
        /// <param name="NameService">被判断的本地server名或者服务名,前者指serversic，如“NCService”，后者指ServiceName，如“nckernel”</param>
        /// <returns>已存在返回true，否则返回false</returns>
        public static bool isServiceIsExisted(string NameService)
        {
            ServiceController[] services = ServiceController.GetServices();

            foreach (ServiceController s in services)
            {
                // Only ServiceName is compared, not the display name. Both sides are lowered, so
                // the match ignores case, e.g. "NCKernel" matches "nckernel".
                if (s.ServiceName.ToLower()==NameService.ToLower())
                    return true;
            }
            return false;
        }
        
             
        /// <summary>
        /// 安装服务，一个exe一个服务，不能和卸载服务一起执行。
        /// </summary>
        /// <param name="stateSaver">区分安装和卸载，暂时没有作用，请传null</param>
        /// <param name="sname">服务的服务名</param>
        /// <param name="filepath">exe文件路劲</param>
        public static void InstallmyService(IDictionary stateSaver, string sname, string filepath)
        {
            // A missing executable ends the call quietly, so callers get no sign that nothing was
            // installed.
            if (File.Exists(filepath) == false)
            {
                return;
            }

            if (isServiceIsExisted(sname))
            {
                // An already registered service is removed first, using the same executable, so
                // the install that follows does not collide with the existing registration.
                UnInstallmyService(sname, filepath);
            }
            AssemblyInstaller myAssemblyInstaller = new AssemblyInstaller();

            myAssemblyInstaller.UseNewContext = true;
            myAssemblyInstaller.Path = filepath;
            // Install runs the installer classes found in the executable at Path, then Commit
            // finalizes them with the same saved state; both must run, in this order, for the
            // installation to be complete.
            myAssemblyInstaller.Install(stateSaver);
            myAssemblyInstaller.Commit(stateSaver);
            myAssemblyInstaller.Dispose();
        }


        /// <summary>
        /// 卸载服务，只能卸载一个服务
        /// </summary>
        /// <param name="sname">服务的服务名</param>
        /// <param name="filepath">exe文件的绝对路径</param>
        public static void UnInstallmyService(string sname, string filepath)
        {
          

            if (File.Exists(filepath) == false)
            {
                return;
            }
            // Uninstall runs only when the executable exists and the named service is registered.
            // The name serves just for that check, while the installers inside the executable
            // decide what is removed.
            if (isServiceIsExisted(sname))
            {
                AssemblyInstaller myAssemblyInstaller = new AssemblyInstaller();

                myAssemblyInstaller.UseNewContext = true;
                myAssemblyInstaller.Path = filepath;
                myAssemblyInstaller.Uninstall(null);
                myAssemblyInstaller.Dispose();
            }
        }

        /// <summary>
        /// 获取服务启动状态
        /// </summary>
        /// <param name="sServiceName"></param>
        /// <param name="sState"></param>
        /// <returns></returns>
        public static int GetWindowsServiceStartType(string sServiceName, out string sState)
        {
            sState = "";
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "sc.exe";
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;
                psi.RedirectStandardInput = true;
                psi.RedirectStandardOutput = true;
                psi.CreateNoWindow = true;
                psi.Arguments = "qc " + QuoteArgument(sServiceName);
                Process Proc = Process.Start(psi);
                // Standard output is read to its end before WaitForExit, so sc cannot block on a
                // full output pipe while this process waits for it to exit.
                string s = Proc.StandardOutput.ReadToEnd();
                Proc.WaitForExit();
                Proc.Close();
                // The output is searched for the start-type words in this order, and the first hit
                // decides the result, matching sc's numeric codes: 2 auto, 3 demand, 4 disabled. A
                // result of 0 means no word was found, and -1 means starting or reading sc failed,
                // with the exception message placed in sState.
                if (s.IndexOf("AUTO_START") > 0)
                {
                    sState = "AUTO_START";
                    return 2;
                }
                else if (s.IndexOf("DEMAND_START") > 0)
                {
                    sState = "DEMAND_START";
                    return 3;
                }
                else if (s.IndexOf("DISABLED") > 0)
                {
                    sState = "DISABLED";
                    return 4;
                }
                else
                    return 0;
            }
            catch (Exception ex)
            {
                sState = ex.Message;
                return -1;
            }
        }


        /// <summary>
        /// 设置windows服务启动类型
        /// </summary>
        /// <param name="sServiceName">服务名</param>
        /// <param name="iStartType">0=boot,1=system,2=auto,3=demand,4=disabled</param>
        /// <returns></returns>
        public static bool SetWindowsServiceStartType(string sServiceName, int iStartType)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "sc.exe";
                psi.CreateNoWindow = false;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                // boot is the default, so 0 and any value outside 1 to 4, e.g. 7, both send start=
                // boot.
                string sParam = "boot";
                switch (iStartType)
                {
                    case 1:
                        sParam = "system";
                        break;

                    case 2:
                        sParam = "auto";
                        break;

                    case 3:
                        sParam = "demand";
                        break;

                    case 4:
                        sParam = "disabled";
                        break;
                }
                // sc expects the option name and its equals sign as one token and the value as the
                // next, hence the space after start=; e.g. a service called My Svc with 3 gives:
                // config "My Svc" start= demand.
                psi.Arguments = "config " + QuoteArgument(sServiceName) + " start= " + sParam;
                // True only when sc exits with 0, that is when the change was applied.
                using (Process Proc = Process.Start(psi))
                {
                    Proc.WaitForExit();
                    return Proc.ExitCode == 0;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// 修改服务路径
        /// </summary>
        /// <param name="sServiceName">服务名</param>
        /// <param name="path">服务路径1</param>
        /// <returns></returns>
        public static bool ChangeServicePath(string sServiceName, string path)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "sc.exe";
                psi.CreateNoWindow = false;
                psi.WindowStyle = ProcessWindowStyle.Hidden;

                // binpath= uses the same token layout as start=, and the whole path is quoted so
                // spaces stay inside one argument. The result is true only when sc exits with 0.
                psi.Arguments = "config " + QuoteArgument(sServiceName) + " binpath= " + QuoteArgument(path);
                using (Process Proc = Process.Start(psi))
                {
                    Proc.WaitForExit();
                    return Proc.ExitCode == 0;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Wraps a value in double quotes following the Windows command-line rules. Backslashes are
        /// counted and emitted only once the next character is known: doubled plus one before a
        /// quote, doubled at the very end, and left as they are elsewhere. For example, say "hi"
        /// becomes "say \"hi\"", and C:\dir\ becomes "C:\dir\\". A null value gives an empty quoted
        /// argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                value = "";
            }
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // Backslashes right before a quote are doubled and one more escapes the quote,
                    // e.g. a\" with one backslash becomes a\\\".
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not read as escaped.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
