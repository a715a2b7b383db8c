/*
 * A borderless, centred form showing a single wait-message label.
 */
using DevComponents.DotNetBar;

namespace Portal
{
    public partial class PleaseWatting : Office2007Form
    {
        public PleaseWatting()
        {
            InitializeComponent();
        }
    }
}
