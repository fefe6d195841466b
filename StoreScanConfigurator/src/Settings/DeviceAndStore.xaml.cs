/*
 * Shows the device network, store, printer, update and launcher settings, pointing each input's
 * data context at the main window's shared working device configuration so bindings on those
 * controls read and write that one object.
 */
using System.Windows;
using System.Windows.Controls;
using static DataObjects;

namespace StoreScanConfigurator.Settings
{
    /// <summary>
    /// Interaction logic for DeviceAndStore.xaml
    /// </summary>
    public partial class DeviceAndStore : UserControl
    {
        public DeviceAndStore()
        {
            // Builds the controls declared in the XAML; they must exist before the Loaded handler
            // references them.
            InitializeComponent();
        }

        /// <summary>
        /// Assigns contexts on every Loaded rather than once, so the control picks up whatever
        /// object _workingDeviceConfig holds when it is shown again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // Each input is wired separately, so a newly added input needs its own assignment
            // here.
            check_DHCP.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_DefaultGateway.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_DeviceIP.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_NetworkInfo.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_SubnetMask.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_Dns1.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_Dns2.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_StoreName.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_StoreNumber.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_DeviceNumber.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_PrinterPort.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_PrintWidth.DataContext = MainWindow._this._workingDeviceConfig;
            tbx_UpdateIndexUrl.DataContext = MainWindow._this._workingDeviceConfig;
            check_SetAppAsLauncher.DataContext = MainWindow._this._workingDeviceConfig;
        }
    }
}
