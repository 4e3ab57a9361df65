using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;

namespace GalnoRel
{
    public class GalnoRel : IHost
    {
        public string ServiceActivity(string status, string serviceName)
        {
            Helper.LogTrace("servcice activity:" + status);
            string error = "error";
            if (status == "stop")
            {
                ServiceController svc = new ServiceController(serviceName);
                try
                {
                    svc.Stop();
                    svc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                    error = "stopped";
                }
                catch (Exception ex)
                {
                    error = "error:" + ex.Message;
                    Helper.LogTrace("servcice activity:" + ex.Message);
                }
            }
            else if (status == "start")
            {
                ServiceController svc = new ServiceController(serviceName);
                try
                {
                    svc.Start();
                    svc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                    error = "started";
                }
                catch (Exception ex)
                {
                    error = "error:" + ex.Message;
                    Helper.LogTrace("servcice activity:" + ex.Message);
                }
            }

            return error;
            
        }
        
        public string ServiceStatus(string serviceName)
        {
            ServiceController svc = new ServiceController(serviceName);

            switch (svc.Status)
            {
                case ServiceControllerStatus.Running :
                    return "Running";
                case ServiceControllerStatus.Stopped:
                    return "Stopped";
                case ServiceControllerStatus.Paused:
                    return "Paused";
                case ServiceControllerStatus.StopPending:
                    return "Stopping";
                case ServiceControllerStatus.StartPending :
                    return "Starting";
                default:
                    return "StatusChanging";
            } 
        }

        public int KillAllProcess(string ProcessName, int processId=-1)
        {
            int count = 0;
            try
            {
                Process[] processArr = Process.GetProcessesByName(ProcessName);
                if (processArr != null)
                {
                    count = processArr.Count();
                    for (int i = 0; i < count; i++)
                    {
                        try
                        {
                            if (processArr[i].Id != processId)
                            {
                                processArr[i].Kill();
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                string error = "error:" + ex.Message;
                Helper.LogTrace("servcice activity:" + ex.Message);
            }
            return count;
        }

        public int GetProcessCount(string ProcessName)
        {
            int count = 0;
            try
            {
                Process[] processArr = Process.GetProcessesByName(ProcessName);
                if (processArr != null)
                {
                    count = processArr.Count();
                }
            }
            catch (Exception ex)
            {
                string error = "error:" + ex.Message;
                Helper.LogTrace("servcice activity:" + ex.Message);
            }
            return count;
        }

    }
}
