using System.Windows.Controls;

namespace GaltaRa.AIManager.View.OCI.Pages
{
    /// <summary>
    /// Shown instead of the overview when a flightplan is not OCI ready.
    /// </summary>
    public partial class Unsupported : Page
    {
        public Unsupported()
        {
            InitializeComponent();
        }
    }
}
