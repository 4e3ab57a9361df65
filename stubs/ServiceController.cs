// Stand-in for the Windows Service Control Manager, which Mono's
// System.ServiceProcess.ServiceController does not reach on Linux.
// It keeps a plain table of services for this process: each service is
// Stopped until it is started, and the SCM's refusals are kept.
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace GalnoRel
{
    public class ServiceController : IDisposable
    {
        private static readonly Dictionary<string, ServiceControllerStatus> services =
            new Dictionary<string, ServiceControllerStatus>(StringComparer.OrdinalIgnoreCase);

        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                lock (services)
                {
                    ServiceControllerStatus status;
                    // An unknown name reads Stopped here; the .NET class throws for it.
                    return services.TryGetValue(serviceName, out status) ? status : ServiceControllerStatus.Stopped;
                }
            }
        }

        public void Start()
        {
            Change(ServiceControllerStatus.Stopped, ServiceControllerStatus.Running, "Cannot start service " + serviceName + ": it is already running.");
        }

        public void Stop()
        {
            Change(ServiceControllerStatus.Running, ServiceControllerStatus.Stopped, "Cannot stop service " + serviceName + ": it is not running.");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            // Checks once and throws at once, ignoring the timeout; the .NET class polls until the
            // status is reached or the timeout runs out.
            if (Status != desiredStatus)
            {
                throw new System.ServiceProcess.TimeoutException("Service " + serviceName + " did not reach the status " + desiredStatus + ".");
            }
        }

        public void Dispose()
        {
        }

        private void Change(ServiceControllerStatus from, ServiceControllerStatus to, string refusal)
        {
            lock (services)
            {
                if (Status != from)
                {
                    throw new InvalidOperationException(refusal);
                }
                services[serviceName] = to;
            }
        }
    }
}
