// Stand-in for the Windows identity that WCF's Windows authentication gives a
// call, which Mono lacks on Linux. The caller of a loopback connection is the
// local account that owns the connection's socket, as /proc/net lists it; any
// other caller is anonymous.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace GalnoRel
{
    public class ServiceSecurityContext
    {
        public static ServiceSecurityContext Current
        {
            get
            {
                return new ServiceSecurityContext();
            }
        }

        public WindowsIdentity WindowsIdentity
        {
            get
            {
                OperationContext context = OperationContext.Current;
                RemoteEndpointMessageProperty remote = (RemoteEndpointMessageProperty)context.IncomingMessageProperties[RemoteEndpointMessageProperty.Name];
                if (IPAddress.IsLoopback(IPAddress.Parse(remote.Address)))
                {
                    string client = string.Format(":{0:X4}", remote.Port);
                    string server = string.Format(":{0:X4}", context.EndpointDispatcher.EndpointAddress.Uri.Port);
                    foreach (string line in File.ReadLines("/proc/net/tcp").Concat(File.ReadLines("/proc/net/tcp6")))
                    {
                        // sl local_address rem_address st ... uid
                        string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (fields[1].EndsWith(client) && fields[2].EndsWith(server) && fields[3] == "01")
                        {
                            return new WindowsIdentity(new IntPtr(int.Parse(fields[7])));
                        }
                    }
                }
                return WindowsIdentity.GetAnonymous();
            }
        }
    }
}
