/*
 * Runs as the Windows service that hosts the GalnoRel WCF endpoint. OnStart opens the host over
 * HTTP with Windows authentication and metadata publishing. It then tries to start another service
 * and launch a client program, ignoring failures of either. OnStop closes the host.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;

namespace GalnoRel
{
    public partial class Service1 : ServiceBase
    {
        private ServiceHost host;
        public Service1()
        {
            InitializeComponent();

        }
        protected override void OnStart(string[] args)
        {

            Uri httpUrl = new Uri("http://localhost:62066/myHost");

            host = new ServiceHost(typeof(GalnoRel), httpUrl);

            // TransportCredentialOnly with Windows credentials authenticates callers over plain
            // HTTP, which gives DemandAdministrator an identity to check.
            BasicHttpBinding binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
            host.AddServiceEndpoint(typeof(IHost), binding, "");

            ServiceMetadataBehavior smb = new ServiceMetadataBehavior();

            //Enable metadata exchange

            smb.HttpGetEnabled = true;

            smb.MetadataExporter.PolicyVersion = PolicyVersion.Policy15;

            host.Description.Behaviors.Add(smb);

            host.Open();

            Debug.WriteLine("After Start");

            ServiceController svc = new ServiceController("OBMENOAgentService");
            try
            {
                svc.Start();
                // OnStart can block here for up to a minute while the other service comes up.
                svc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
            }
            catch (Exception)
            {
                //do nothing
            }
            try {
            Process.Start(@"C:\Program Files (x86)\Garledor LLC\GarledorClientService\GarledorClient.exe","");
            }
            catch { }
        }
        protected override void OnStop()
        {
            // host is assigned only in OnStart, so OnStop relies on OnStart having run.
            host.Close();
            Debug.WriteLine("After Stop");
        }
    }
}
