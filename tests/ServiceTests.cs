/*
 * Tests the hosted service from outside, through client channels and raw SOAP. HostTests hosts its
 * own service, and OperationTests shares one HostedService across its tests. Each test uses a new
 * name, so its entries in the stub's static service table and its temporary program files never
 * meet those of another test. InstallerTests reads the installer types by reflection, without
 * installing anything.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceProcess;
using Xunit;

namespace GalnoRel.Tests
{
    public class HostTests
    {
        [Fact]
        public void StartHostsTheServiceAndItsWsdlAndStartsTheAgent()
        {
            using (HostedService service = new HostedService())
            {
                string wsdl = new WebClient().DownloadString(HostedService.Address + "?wsdl");
                Assert.Contains("KillAllProcess", wsdl);
                // A service is Stopped until it is started, so a Running agent means starting the
                // host also started it.
                Assert.Equal("Running", HostedService.Caller().ServiceStatus("OBMENOAgentService"));

                service.StopHost();
                // After OnStop nothing listens at the address, so a call on a new channel fails
                // with some CommunicationException subtype.
                Assert.ThrowsAny<CommunicationException>(() => HostedService.Caller().ServiceStatus("OBMENOAgentService"));
            }
        }
    }

    public class OperationTests : IClassFixture<HostedService>
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own
        /// channel while the fixture's host is shared.
        /// </summary>
        private readonly IHost caller = HostedService.Caller();

        private static string NewName()
        {
            // Gives "gr" plus the first ten hex digits of a dashless GUID, for example
            // "gr3f2a9c01b7", twelve characters long.
            return "gr" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        [Fact]
        public void ServiceActivityStartsAndStopsAServiceAndTracesIt()
        {
            string name = NewName();
            Assert.Equal("started", caller.ServiceActivity("start", name));
            Assert.Equal("stopped", caller.ServiceActivity("stop", name));
            // The match is literal, so the expected text must stay exactly as written.
            Assert.Contains("servcice activity:start", File.ReadAllText(Helper.LogFileName));
        }

        [Fact]
        public void ServiceActivityAnswersErrorForARefusalAndAnUnknownStatus()
        {
            string name = NewName();
            // Stopping a service that was never started is refused, and the refusal comes back as
            // text that starts with "error:".
            Assert.StartsWith("error:", caller.ServiceActivity("stop", name));
            // A status word other than start or stop gets a bare "error".
            Assert.Equal("error", caller.ServiceActivity("pause", name));
        }

        [Fact]
        public void ServiceStatusReadsTheServiceState()
        {
            string name = NewName();
            Assert.Equal("Stopped", caller.ServiceStatus(name));
            caller.ServiceActivity("start", name);
            Assert.Equal("Running", caller.ServiceStatus(name));
        }

        [Fact]
        public void ACallerWhoIsNoAdministratorIsRefused()
        {
            string name = NewName();
            caller.ServiceActivity("start", name);
            // setpriv runs curl as user and group 65534 with no extra groups, so the loopback
            // socket belongs to that account and the security context sees a caller who is not an
            // administrator. The raw SOAP request names the operation in the SOAPAction header,
            // and -m 10 caps the wait at ten seconds.
            ProcessStartInfo start = new ProcessStartInfo("setpriv", "--reuid=65534 --regid=65534 --clear-groups curl -s -m 10 -H \"Content-Type: text/xml; charset=utf-8\" -H SOAPAction:http://tempuri.org/IHost/ServiceActivity -d @- " + HostedService.Address);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process curl = Process.Start(start))
            {
                curl.StandardInput.Write("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><ServiceActivity xmlns=\"http://tempuri.org/\"><status>stop</status><serviceName>" + name + "</serviceName></ServiceActivity></s:Body></s:Envelope>");
                // With "-d @-" curl reads the body from stdin, so it sends the request only once
                // stdin is closed.
                curl.StandardInput.Close();
                Assert.Contains("Fault", curl.StandardOutput.ReadToEnd());
            }
            // The service is still Running, so the refused stop changed nothing.
            Assert.Equal("Running", caller.ServiceStatus(name));
        }

        private static string ProgramPath(string name)
        {
            return Path.Combine(Path.GetTempPath(), name);
        }

        private static Process[] StartProcesses(string name, int count)
        {
            string program = ProgramPath(name);
            // A copy of sleep under the new name gives processes that can be found by that name,
            // and its 60-second argument ends any process that cleanup misses.
            File.Copy("/bin/sleep", program);
            return Enumerable.Range(0, count).Select(i => Process.Start(program, "60")).ToArray();
        }

        private static void EndProcesses(string name, Process[] processes)
        {
            // Skips processes that have already ended, such as those that KillAllProcess killed.
            foreach (Process process in processes.Where(p => !p.HasExited))
            {
                process.Kill();
            }
            // The copied program is deleted only after its processes are killed.
            File.Delete(ProgramPath(name));
        }

        [Fact]
        public void GetProcessCountCountsTheProcessesOfAName()
        {
            string name = NewName();
            Process[] processes = StartProcesses(name, 3);
            try
            {
                Assert.Equal(3, caller.GetProcessCount(name));
            }
            finally
            {
                EndProcesses(name, processes);
            }
        }

        [Fact]
        public void KillAllProcessKillsAllButTheSparedId()
        {
            string name = NewName();
            Process[] processes = StartProcesses(name, 3);
            try
            {
                // The answer is 3 although only two processes are killed, so the count covers
                // every process of the name, the spared one included.
                Assert.Equal(3, caller.KillAllProcess(name, processes[0].Id));
                // The kills may land after the call returns, so each process gets up to five
                // seconds to exit.
                Assert.True(processes[1].WaitForExit(5000) && processes[2].WaitForExit(5000));
                Assert.False(processes[0].HasExited);
            }
            finally
            {
                EndProcesses(name, processes);
            }
        }

        [Fact]
        public void ANameThatNoProcessHasCountsNone()
        {
            string name = NewName();
            Assert.Equal(0, caller.GetProcessCount(name));
            // The spared id -1 matches no process, and with no process of the name both calls give
            // 0.
            Assert.Equal(0, caller.KillAllProcess(name, -1));
        }
    }

    public class InstallerTests
    {
        [Fact]
        public void InstallersRegisterTheServiceGalnoRel()
        {
            // Collects the child installers of every type marked RunInstaller(true), creating each
            // such type with its parameterless constructor.
            Installer[] installers = typeof(Service1).Assembly.GetTypes()
                .Where(t => t.GetCustomAttributes(typeof(System.ComponentModel.RunInstallerAttribute), false)
                    .Cast<System.ComponentModel.RunInstallerAttribute>().Any(a => a.RunInstaller))
                .SelectMany(t => ((Installer)Activator.CreateInstance(t)).Installers.Cast<Installer>())
                .ToArray();

            // Single requires exactly one ServiceInstaller, and below exactly one
            // ServiceProcessInstaller, across all those installers.
            ServiceInstaller service = installers.OfType<ServiceInstaller>().Single();
            Assert.Equal("GalnoRel", service.ServiceName);
            Assert.Equal(ServiceStartMode.Automatic, service.StartType);
            Assert.Equal(ServiceAccount.LocalSystem, installers.OfType<ServiceProcessInstaller>().Single().Account);
        }
    }
}
