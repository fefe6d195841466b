using System.Windows.Controls;

namespace StoreScanConfigurator.Settings
{
    /// <summary>
    /// Interaction logic for Miscellaneous.xaml
    /// </summary>
    public partial class Miscellaneous : UserControl
    {
        public Miscellaneous()
        {
            InitializeComponent();
        }
    }
}
