/*
 * Carries out the remote operations a client can call through the hosted endpoint: starting or
 * stopping a Windows service, reading its status, and counting or killing processes by name. Each
 * public method first calls DemandAdministrator, which checks the calling client's Windows
 * identity and raises a fault for non-administrators before any work happens. Failures during
 * service control and process handling are caught and logged through Helper.LogTrace. The caller
 * then gets an "error:" string or the count gathered so far, not a fault.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceProcess;

namespace GalnoRel
{
    public class GalnoRel : IHost
    {
        /// <summary>
        /// Reads the identity from the current WCF security context, so it only works inside an
        /// operation call, where the binding's Windows credentials supply that identity. The
        /// FaultException reaches the client as a SOAP fault.
        /// </summary>
        private static void DemandAdministrator()
        {
            if (!new WindowsPrincipal(ServiceSecurityContext.Current.WindowsIdentity).IsInRole(WindowsBuiltInRole.Administrator))
            {
                throw new FaultException("Access is denied.");
            }
        }

        /// <summary>
        /// Any status other than exactly "stop" or "start" (case-sensitive) skips both branches and
        /// returns the plain "error". Each branch waits up to one minute for the target state. A
        /// timeout throws, so the caller gets "error:" plus the message even though the stop or
        /// start request was already sent.
        /// </summary>
        public string ServiceActivity(string status, string serviceName)
        {
            DemandAdministrator();
            Helper.LogTrace("servcice activity:" + status);
            string result = "error";
            if (status == "stop")
            {
                ServiceController svc = new ServiceController(serviceName);
                try
                {
                    svc.Stop();
                    svc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                    result = "stopped";
                }
                catch (Exception ex)
                {
                    result = "error:" + ex.Message;
                    Helper.LogTrace("servcice activity:" + ex.Message);
                }
                finally
                {
                    svc.Dispose();
                }
            }
            else if (status == "start")
            {
                ServiceController svc = new ServiceController(serviceName);
                try
                {
                    svc.Start();
                    svc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                    result = "started";
                }
                catch (Exception ex)
                {
                    result = "error:" + ex.Message;
                    Helper.LogTrace("servcice activity:" + ex.Message);
                }
                finally
                {
                    svc.Dispose();
                }
            }

            return result;
            
        }
        
        /// <summary>
        /// Maps the service's current state to a fixed word. ContinuePending, PausePending and any
        /// other state fall to "StatusChanging". An exception from reading Status is not caught
        /// here.
        /// </summary>
        public string ServiceStatus(string serviceName)
        {
            DemandAdministrator();
            using (ServiceController svc = new ServiceController(serviceName))
            {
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
        }

        /// <summary>
        /// Kills every process with the given name except the one whose Id equals processId. The
        /// default of -1 matches no real process, so nothing is spared. The return value is the
        /// number of processes found, not the number killed: with three matches, one spared and one
        /// failing, it still returns 3.
        /// </summary>
        public int KillAllProcess(string ProcessName, int processId=-1)
        {
            DemandAdministrator();
            int count = 0;
            try
            {
                Process[] processArr = Process.GetProcessesByName(ProcessName);
                if (processArr != null)
                {
                    count = processArr.Count();
                    for (int i = 0; i < count; i++)
                    {
                        // A failure on one process is swallowed so the loop goes on to the rest,
                        // and the finally disposes each Process object either way.
                        try
                        {
                            if (processArr[i].Id != processId)
                            {
                                processArr[i].Kill();
                            }
                        }
                        catch { }
                        finally
                        {
                            processArr[i].Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.LogTrace("servcice activity:" + ex.Message);
            }
            return count;
        }

        /// <summary>
        /// Only the count is needed, so each Process object is disposed at once. If enumeration
        /// throws, the failure is logged and 0 is returned.
        /// </summary>
        public int GetProcessCount(string ProcessName)
        {
            DemandAdministrator();
            int count = 0;
            try
            {
                Process[] processArr = Process.GetProcessesByName(ProcessName);
                if (processArr != null)
                {
                    count = processArr.Count();
                    foreach (Process process in processArr)
                    {
                        process.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.LogTrace("servcice activity:" + ex.Message);
            }
            return count;
        }

    }
}
