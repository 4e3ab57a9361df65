/*
 * Declares the four WCF operations that the hosted endpoint exposes. GalnoRel implements them, and
 * Service1 registers the endpoint against this contract.
 */
using System.ServiceModel;

namespace GalnoRel
{
    [ServiceContract]
    public interface IHost
    {
        [OperationContract]
        string ServiceActivity(string status, string serviceName);

        [OperationContract]
        string ServiceStatus( string serviceName);

        [OperationContract]
        int GetProcessCount( string ProcessName);

        [OperationContract]
        int KillAllProcess(string ProcessName,int processId);
    }
}
