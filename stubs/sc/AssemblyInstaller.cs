// Stand-in for System.Configuration.Install.AssemblyInstaller, for hosts with no Service Control
// Manager: it stores, in sc.exe's stand-in (Sc.ServiceRecord), each service that the exe's
// [RunInstaller(true)] installers name, and removes them again.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.ServiceProcess;
using Sc;

namespace System.Configuration.Install
{
    public class AssemblyInstaller : IDisposable
    {
        public bool UseNewContext { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Ignores stateSaver and runs no installer's own Install code, unlike the framework class,
        /// which does run it.
        /// </summary>
        public void Install(IDictionary stateSaver)
        {
            foreach (object installer in ServiceInstallers())
            {
                new ServiceRecord
                {
                    Name = (string)Read(installer, "ServiceName"),
                    StartType = Convert.ToInt32(Read(installer, "StartType")),
                    Status = (int)ServiceControllerStatus.Stopped,
                    BinaryPath = Path
                }.Save();
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike the framework class, whose Commit calls Commit on each
        /// installer it holds.
        /// </summary>
        public void Commit(IDictionary savedState)
        {
        }

        public void Uninstall(IDictionary savedState)
        {
            foreach (object installer in ServiceInstallers())
                ServiceRecord.Delete((string)Read(installer, "ServiceName"));
        }

        public void Dispose()
        {
        }

        // The framework's ServiceInstallers, found by their ServiceName, so that this stand-in
        // references neither framework assembly.
        private IEnumerable<object> ServiceInstallers()
        {
            foreach (Type type in Assembly.LoadFrom(Path).GetTypes())
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (run == null || !run.RunInstaller)
                    continue;
                object installer = Activator.CreateInstance(type);
                foreach (object child in (IEnumerable)Read(installer, "Installers"))
                    if (child.GetType().GetProperty("ServiceName") != null)
                        yield return child;
            }
        }

        private static object Read(object target, string property)
        {
            return target.GetType().GetProperty(property).GetValue(target);
        }
    }
}
