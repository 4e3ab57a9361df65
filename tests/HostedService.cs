/*
 * Runs Service1 the way the service host does: construction calls OnStart, which opens the
 * endpoint at Address, and StopHost or disposal calls OnStop. Caller opens a new client channel to
 * that address with a Windows transport binding.
 */
using System;
using System.ServiceModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalnoRel.Tests
{
    // Service1 started and stopped as the service host does it, and a caller of its endpoint.
    public class HostedService : Service1
    {
        /// <summary>
        /// HostTests and the OperationTests fixture both host on this one port, so the assembly
        /// attribute above runs test classes one at a time.
        /// </summary>
        public const string Address = "http://localhost:62066/myHost";

        public HostedService()
        {
            OnStart(new string[0]);
        }

        public void StopHost()
        {
            OnStop();
        }

        public static IHost Caller()
        {
            BasicHttpBinding binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
            return new ChannelFactory<IHost>(binding, new EndpointAddress(Address)).CreateChannel();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnStop();
            }
            base.Dispose(disposing);
        }
    }
}
