// Stand-in for WCF's Windows authentication over HTTP, which Mono lacks on Linux:
// Mono refuses every caller of a binding that asks for it. This binding carries
// messages without credentials whatever security is set on it, and
// stubs/ServiceSecurityContext.cs tells who the caller is.
using System.ServiceModel;

namespace GalnoRel
{
    public class BasicHttpBinding : System.ServiceModel.BasicHttpBinding
    {
        private readonly BasicHttpSecurity security = new BasicHttpSecurity();

        public BasicHttpBinding(BasicHttpSecurityMode securityMode)
        {
            security.Mode = securityMode;
        }

        public new BasicHttpSecurity Security
        {
            get
            {
                return security;
            }
        }
    }
}
