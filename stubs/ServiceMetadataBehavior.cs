// Stand-in for WCF's choice of WS-Policy version: Mono's System.ServiceModel has
// neither the type PolicyVersion nor MetadataExporter.PolicyVersion. This
// behaviour is the real ServiceMetadataBehavior, whose MetadataExporter keeps the
// PolicyVersion that it is given. Mono's exporter writes WS-Policy 1.2 whatever is set.
namespace GalnoRel
{
    public class ServiceMetadataBehavior : System.ServiceModel.Description.ServiceMetadataBehavior
    {
        private readonly MetadataExporter exporter = new MetadataExporter();

        public new MetadataExporter MetadataExporter
        {
            get { return exporter; }
        }
    }

    public class MetadataExporter
    {
        public PolicyVersion PolicyVersion { get; set; }
    }

    public sealed class PolicyVersion
    {
        public static readonly PolicyVersion Policy15 = new PolicyVersion();

        private PolicyVersion()
        {
        }
    }
}
