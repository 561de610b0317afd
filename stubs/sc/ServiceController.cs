// Stand-in for System.ServiceProcess.ServiceController, for hosts with no Service Control Manager:
// it reads and sets the services that sc.exe's stand-in keeps (Sc.ServiceRecord).
using System.Collections.Generic;
using Sc;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController : IDisposable
    {
        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; private set; }

        public ServiceControllerStatus Status
        {
            // Reads the record anew on each get, unlike the real class, which keeps the status it
            // last read until Refresh is called.
            get { return (ServiceControllerStatus)Record().Status; }
        }

        public void Start()
        {
            SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            SetStatus(ServiceControllerStatus.Stopped);
        }

        public void Dispose()
        {
        }

        public static ServiceController[] GetServices()
        {
            List<ServiceController> services = new List<ServiceController>();
            foreach (ServiceRecord record in ServiceRecord.All())
                services.Add(new ServiceController(record.Name));
            return services.ToArray();
        }

        private ServiceRecord Record()
        {
            ServiceRecord record = ServiceRecord.Find(ServiceName);
            if (record == null)
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
            return record;
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            ServiceRecord record = Record();
            record.Status = (int)status;
            record.Save();
        }
    }
}
