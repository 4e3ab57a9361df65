/*
 * Lets the install tool register the service, set to run as LocalSystem and start automatically.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace GalnoRel
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
