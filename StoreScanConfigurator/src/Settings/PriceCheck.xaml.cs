/*
 * A WPF settings panel that edits the price-check part of the shared working device configuration
 * held by MainWindow._this. The constructor fills the protocol combo box and picks HTTP or Custom
 * from the stored Protocol. The Loaded handler then points each field's DataContext at that same
 * config object, so the XAML bindings read and write it directly. A short-lived background thread
 * later checks the matching web service radio button on the UI thread, and the Checked handlers
 * for those buttons show or hide the response-mapping grid and store the choice. The PIN box is
 * mirrored into a plain text box that is shown only while the view image is pressed.
 */
using static DataObjects;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace StoreScanConfigurator.Settings
{
    /// <summary>
    /// Interaction logic for PriceCheck.xaml
    /// </summary>
    public partial class PriceCheck : UserControl
    {
        /// <summary>
        /// The constructor reads MainWindow._this._workingDeviceConfig.Protocol without a null
        /// check, so the working config must already be set before this control is created, even
        /// though the Loaded handler does test it for null.
        /// </summary>
        public PriceCheck()
        {
            InitializeComponent();
            // The help popup starts fully transparent and ignores hit testing, so it does not
            // block clicks on the panel until ShowPopup is called.
            uc_Popup.Opacity = 0;
            uc_Popup.IsHitTestVisible = false;

            btn_MachineName.Visibility = Visibility.Collapsed;
            tbx_Protocol.Visibility = Visibility.Collapsed;

            combo_Protocol.Items.Add("HTTP");
            combo_Protocol.Items.Add("Custom");

            // A null or empty protocol counts as HTTP. Any other stored value, for example "FTP",
            // selects Custom and shows the text box that holds the protocol.
            if(string.IsNullOrEmpty(MainWindow._this._workingDeviceConfig.Protocol) || MainWindow._this._workingDeviceConfig.Protocol == "HTTP")
            {
                combo_Protocol.SelectedItem = "HTTP";
            }
            else
            {
                combo_Protocol.SelectedItem = "Custom";
                tbx_Protocol.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Inserts the clicked button's Tag string at the caret of the URL box, then moves the
        /// caret to the end of the whole text rather than just past the insert. For example, with
        /// "a/b" and the caret at 2, tag "X" gives "a/Xb" with the caret at 4. A button with no
        /// string Tag changes nothing.
        /// </summary>
        private void VariableClicked(object sender, RoutedEventArgs e)
        {
            var tag = (sender as Button).Tag as string;
            if (!string.IsNullOrEmpty(tag))
            {
                tbx_WebRequestUrl.Text = tbx_WebRequestUrl.Text.Insert(tbx_WebRequestUrl.CaretIndex, tag);
                tbx_WebRequestUrl.CaretIndex = tbx_WebRequestUrl.Text.Length;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainWindow._this._workingDeviceConfig != null)
            {
                //bind controls to data object
                check_AudiblePrice.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_CurrencySymbol.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_PriceDisplayDuration.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_ReBarcode.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_ReDetailDesc.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_ReName.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_ReActualPrice.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_ReActualPriceQuantity.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_ReProductImgUrl.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_RePromoDesc.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_ReRetailPrice.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_ReRetailPriceQuantity.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_WebRequestUrl.DataContext = MainWindow._this._workingDeviceConfig;
                // A stored timeout of 0 is treated as unset and replaced with 3000 before the
                // timeout box is bound, so the box shows that default and the config keeps it.
                if (MainWindow._this._workingDeviceConfig != null && 
                    MainWindow._this._workingDeviceConfig.PriceRequestTimeout == 0)
                {
                    MainWindow._this._workingDeviceConfig.PriceRequestTimeout = 3000; //set to default timeout
                }
                tbx_PriceRequestTimeout.DataContext = MainWindow._this._workingDeviceConfig;
                // The PasswordBox gets its value from code rather than from a binding, and the
                // hidden text box gets the same value so the reveal feature shows the current PIN.
                pwd_PIN.Password = MainWindow._this._workingDeviceConfig.PIN;
                tbx_PinView.Text = MainWindow._this._workingDeviceConfig.PIN;
                tbx_PinView.Visibility = Visibility.Hidden;
                check_WebRequestTimer.DataContext = MainWindow._this._workingDeviceConfig;

                tbx_Protocol.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_CustomUserAgent.DataContext = MainWindow._this._workingDeviceConfig;
                
                combo_Protocol.DataContext = MainWindow._this._workingDeviceConfig;

                tbx_ReActualPriceUnit.DataContext = MainWindow._this._workingDeviceConfig;
                tbx_ReRetailPriceUnit.DataContext = MainWindow._this._workingDeviceConfig;

                // The radio button is checked after a 300 ms delay, and the change is passed back
                // through Dispatcher.Invoke because WPF controls may only be touched on the UI
                // thread. The thread is a background thread, so it does not keep the process
                // alive. Any WebServiceOption other than the two cases leaves both buttons as they
                // are.
                new Thread(() =>
                {
                    Thread.CurrentThread.IsBackground = true;
                    Thread.Sleep(300);
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        switch (MainWindow._this._workingDeviceConfig.WebServiceOption)
                        {
                            case WebServiceOption.StoreScanServer:
                                radio_StoreScanServer.IsChecked = true;
                                break;
                            case WebServiceOption.CustomDevelopment:
                                radio_CustomDevelopment.IsChecked = true;
                                break;
                            default:
                                break;
                        }
                    }));
                }).Start();
            }
        }

        private void pwd_PIN_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;

            // Only the digit keys on both rows (the top row without Shift), Backspace and Delete
            // pass through. Every other key is marked handled and dropped.
            if ((key >= Key.D0 && key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) ||
                (key >= Key.NumPad0 && key <= Key.NumPad9) ||
                key == Key.Back ||
                key == Key.Delete)
            {
                e.Handled = false;
            }
            else
            {
                    e.Handled = true;
            }
        }

        /// <summary>
        /// A touch or mouse press shows the PIN text box and the matching release hides it, so the
        /// PIN stays visible only while the image is held.
        /// </summary>
        private void img_ViewPIN_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            ShowPassword();
        }

        private void img_ViewPIN_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            HidePassword();
        }

        private void img_ViewPIN_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowPassword();
        }

        private void img_ViewPIN_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HidePassword();
        }

        private void ShowPassword()
        {
            tbx_PinView.Visibility = Visibility.Visible;
        }

        private void HidePassword()
        {
            tbx_PinView.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Each edit writes the PIN into the working config and copies it into the reveal text box,
        /// so the two stay in step.
        /// </summary>
        private void pwd_PIN_PasswordChanged(object sender, RoutedEventArgs e)
        {
            MainWindow._this._workingDeviceConfig.PIN = pwd_PIN.Password;
            tbx_PinView.Text = pwd_PIN.Password;
        }

        /// <summary>
        /// Uses Collapsed rather than Hidden, so the mapping grid and its separator give up their
        /// layout space when the options are hidden.
        /// </summary>
        private void ShowHideCustomDevOptions(bool show)
        {
            if (!show)
            {
                grid_WebResponseMapping.Visibility = Visibility.Collapsed;
                grid_Hr1_Copy1.Visibility = Visibility.Collapsed;
            }
            else
            {
                grid_WebResponseMapping.Visibility = Visibility.Visible;
                grid_Hr1_Copy1.Visibility = Visibility.Visible;
            }
        }

        private void img_Help_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            uc_Popup.ShowPopup();
        }

        private void Radio_StoreScanServer_Checked(object sender, RoutedEventArgs e)
        {
            // The other radio field can still be null if this handler fires while the XAML is
            // loading, so it is checked before use.
            if (radio_CustomDevelopment != null)
            {
                radio_CustomDevelopment.IsChecked = false;
            }
            ShowHideCustomDevOptions(false);
            MainWindow._this._workingDeviceConfig.WebServiceOption = WebServiceOption.StoreScanServer;
        }

        /// <summary>
        /// Besides showing the mapping grid, this copies the current mapping text boxes into the
        /// config's field properties. The quantity and unit boxes are not copied here.
        /// </summary>
        private void Radio_CustomDevelopment_Checked(object sender, RoutedEventArgs e)
        {
            if (radio_StoreScanServer != null)
            {
                radio_StoreScanServer.IsChecked = false;
            }
            ShowHideCustomDevOptions(true);
            MainWindow._this._workingDeviceConfig.WebServiceOption = WebServiceOption.CustomDevelopment;

            MainWindow._this._workingDeviceConfig.BarcodeField = tbx_ReBarcode.Text;
            MainWindow._this._workingDeviceConfig.DetailDescField = tbx_ReDetailDesc.Text;
            MainWindow._this._workingDeviceConfig.NameField = tbx_ReName.Text;
            MainWindow._this._workingDeviceConfig.ActualPriceField = tbx_ReActualPrice.Text;
            MainWindow._this._workingDeviceConfig.ProductImgField = tbx_ReProductImgUrl.Text;
            MainWindow._this._workingDeviceConfig.PromoDescField = tbx_RePromoDesc.Text;
            MainWindow._this._workingDeviceConfig.RetailPriceField = tbx_ReRetailPrice.Text;
        }

        private void Combo_Protocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedText = combo_Protocol.SelectedItem as string;

            if (!string.IsNullOrEmpty(selectedText))
            {
                // Choosing Custom shows and clears the protocol text box but leaves
                // config.Protocol unchanged here. Any other choice hides the box and writes the
                // chosen text, such as "HTTP", to both the box and the config.
                if (selectedText == "Custom")
                {
                    tbx_Protocol.Visibility = Visibility.Visible;
                    tbx_Protocol.Text = "";
                }
                else
                {
                    tbx_Protocol.Visibility = Visibility.Collapsed;
                    tbx_Protocol.Text = selectedText;
                    MainWindow._this._workingDeviceConfig.Protocol = selectedText;
                }
            }
        }
    }
}
