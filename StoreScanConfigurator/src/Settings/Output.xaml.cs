/*
 * Builds device configuration payloads from MainWindow's shared working config and writes them out
 * in one of two forms: a QR code placed on a PDF page, or a ZIP that also carries slideshow media
 * and an update schedule. Setting_Checked and Setting_Unchecked keep _selectedSettings in tick
 * order. GenerateJson turns that list into a payload with numbered keys and a readable listing.
 * The barcode button passes the payload to QRCoder and GeneratePDF. The export button runs
 * ValidateSettings, which fills in defaults, checks fields, stages files under
 * AppConfig.tempZipPath and zips them. Whenever the control becomes hit-testable,
 * ProcessChangedSettings recolours each checkbox by comparing the working config with the original
 * one.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.WindowsAPICodePack.Dialogs;
using static DataObjects;
using QRCoder;
using System.Windows.Input;
using Newtonsoft.Json;

namespace StoreScanConfigurator.Settings
{
    /// <summary>
    /// Interaction logic for Output.xaml
    /// </summary>
    public partial class Output : UserControl
    {
        #region Variables
        /// <summary>
        /// Opaque white brush for boxes whose setting differs from the original config or was
        /// preselected. It is always applied to foreground, background and border together, so the
        /// three stay matched.
        /// </summary>
        private SolidColorBrush _settingChangedBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        /// <summary>
        /// Dark grey brush for boxes whose setting still equals the original config. It is applied
        /// to the same three properties as the changed brush.
        /// </summary>
        private SolidColorBrush _settingUnchangedBrush = new SolidColorBrush(Color.FromArgb(255, 75, 75, 75));
        /// <summary>
        /// Names of the ticked checkboxes, without duplicates, in the order they were ticked.
        /// GenerateJson emits payload keys in this order, so ticking StoreName and then
        /// DeviceNumber yields key 1 before key 3.
        /// </summary>
        private List<string> _selectedSettings;
        /// <summary>
        /// Folders last picked for the PDF and for the ZIP. They seed the folder dialogs' initial
        /// directory and the two path boxes at start-up.
        /// </summary>
        private string _lastSavedToBarcodeDir, _lastSavedToZipDir;
        /// <summary>
        /// Full paths of the two text files whose first line stores each remembered folder. The
        /// constructor builds them under AppConfig.publicDocPath.
        /// </summary>
        private string _lastSavedToBarcodeFile, _lastSavedToZipFile;
        /// <summary>
        /// ZIP name used by the export. It is refreshed from tbx_SavePayloadName on every key
        /// release and again in ValidateSettings once its .zip check passes.
        /// </summary>
        private string _payloadFileName;
        /// <summary>
        /// Update time built from the hour and minute boxes by SetUpdateTimeConfig, and written
        /// into schedule.json. It is null when the hour box is empty or the composed text fails to
        /// parse.
        /// </summary>
        private TimeSpan? _updateTime;
        private DateTime? _updateDate;
        /// <summary>
        /// Name of the text box that last received a mouse press. PayloadPath_MouseUp copies only
        /// when press and release land on the same box.
        /// </summary>
        private string _mouseDownEle;
        /// <summary>
        /// Private copy of MainWindow's preselected checkbox names. ProcessChangedSettings skips
        /// these boxes so their highlight is never recomputed away.
        /// </summary>
        private List<string> _checkedSettingsForPayload;
        private bool _skipProcessChanged;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Output"/> class.
        /// </summary>
        public Output()
        {
            this.InitializeComponent();

            // Both paths are plain concatenations, so publicDocPath must already end in a
            // separator for the files to land inside that folder.
            _lastSavedToBarcodeFile = new StringBuilder().Append(AppConfig.publicDocPath).Append("LastSavedToBarcode.txt").ToString();
            _lastSavedToZipFile = new StringBuilder().Append(AppConfig.publicDocPath).Append("LastSavedToZip.txt").ToString();

            // The loads run after the two file paths are set because they read from those files. A
            // failed load yields null, which also leaves the dialogs without an initial folder.
            _lastSavedToBarcodeDir = LoadLastSavedToBarcodeDir();
            tbx_SaveToPath.Text = _lastSavedToBarcodeDir;

            _lastSavedToZipDir = LoadLastSavedToZipDir();
            tbx_ExportToPath.Text = _lastSavedToZipDir;

            _selectedSettings = new List<string>();

            // Default ZIP name shown in the name box. ValidateSettings later requires whatever the
            // box holds to end in .zip.
            _payloadFileName = "StoreScanConfig.zip";
            tbx_SavePayloadName.Text = _payloadFileName;

            // Default setting checks that should "checked" even when user clears his/her selected settings for the barcode generation
            if (MainWindow._this._checkedSettingsForPayload != null && MainWindow._this._checkedSettingsForPayload.Count > 0)
            {

                // Copying through an array gives this control a list of its own. Later changes to
                // MainWindow's list therefore do not change which boxes stay highlighted here.
                string[] checkedNames = new string[MainWindow._this._checkedSettingsForPayload.Count];
                MainWindow._this._checkedSettingsForPayload.CopyTo(checkedNames);
                _checkedSettingsForPayload = checkedNames.ToList<string>();

                //consider _checkedSettingsForPayload as user settings. 
                CheckBox checkBox = null;
                DependencyObject stackEle = null;

                foreach (string checkId in _checkedSettingsForPayload)
                {
                    // FindLogicalNode searches the logical tree under stack_BarcodeSettings by
                    // element name, so each stored entry must be a checkbox name such as
                    // check_StoreName. Entries with no match, or matching a non-checkbox element,
                    // are skipped.
                    stackEle = LogicalTreeHelper.FindLogicalNode(this.stack_BarcodeSettings, checkId);

                    if (stackEle != null)
                    {
                        checkBox = stackEle as CheckBox;

                        if (checkBox != null)
                        {
                            // Ticking by code changes IsChecked exactly as a click would. The
                            // boxes get the changed-brush look, which ProcessChangedSettings then
                            // leaves untouched for them.
                            checkBox.IsChecked = true;
                            checkBox.Foreground = _settingChangedBrush;
                            checkBox.Background = _settingChangedBrush;
                            checkBox.BorderBrush = _settingChangedBrush;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns a two-item array: the payload wrapped as &lt;StoreScanConfig&gt;{...}, and a
        /// readable listing for the PDF. Each selected name loses its check_ prefix and selects one
        /// switch case, which appends a numbered key with the working config's value as a quoted
        /// string. Values are appended exactly as they are. A stopped PIN check returns null, and
        /// any exception returns two nulls, so callers test both. Example: StoreName "Main" and
        /// then DhcpEnabled true give &lt;StoreScanConfig&gt;{"1":"Main","5":"True"}.
        /// </summary>
        public string[] GenerateJson()
        {
            StringBuilder jsonBuilder = new StringBuilder();
            jsonBuilder.Append("<StoreScanConfig>{");
            StringBuilder readableFormat = new StringBuilder();
            readableFormat.Append("{\r\n");
            // This is the same object that ValidateSettings fills with defaults. The barcode
            // button calls this method without ValidateSettings, so those defaults are not applied
            // on that path.
            DataObjects.DeviceConfig config = MainWindow._this._workingDeviceConfig;

            string jsonInfo = null;
            string readableInfo = null;


            try
            {
                // The loop index is used only for the comma test after the switch: a comma follows
                // every entry except the last one.
                for (int i = 0; i < _selectedSettings.Count; i++)
                {
                    // Removing the prefix makes the checkbox name match a case label. A name with
                    // no matching case contributes nothing from the switch.
                    string settingField = _selectedSettings[i].Replace("check_", "");

                    switch (settingField)
                    {
                        case "StoreName":
                            // The payload uses a fixed number for each setting. The readable line
                            // uses the setting name instead, indented by two tabs and ending in a
                            // quote, a comma and CRLF.
                            jsonBuilder.Append("\"1\":\"").Append(config.StoreName).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.StoreName).Append("\",\r\n");
                            break;
                        case "StoreNumber":
                            jsonBuilder.Append("\"2\":\"").Append(config.StoreNumber).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.StoreNumber).Append("\",\r\n");
                            break;
                        case "DeviceNumber":
                            jsonBuilder.Append("\"3\":\"").Append(config.DeviceNumber).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.DeviceNumber).Append("\",\r\n");
                            break;
                        case "DeviceIP":
                            jsonBuilder.Append("\"4\":\"").Append(config.DeviceIP).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.DeviceIP).Append("\",\r\n");
                            break;
                        case "DhcpEnabled":
                            // Booleans go through ToString, so they appear as True or False inside
                            // the quotes.
                            jsonBuilder.Append("\"5\":\"").Append(config.DhcpEnabled.ToString()).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.DhcpEnabled.ToString()).Append("\",\r\n");
                            break;
                        case "DefaultGateway":
                            jsonBuilder.Append("\"6\":\"").Append(config.DefaultGateway).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.DefaultGateway).Append("\",\r\n");
                            break;
                        case "SubnetMask":
                            jsonBuilder.Append("\"7\":\"").Append(config.SubnetMask).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.SubnetMask).Append("\",\r\n");
                            break;
                        case "AudiblePriceEnabled":
                            jsonBuilder.Append("\"8\":\"").Append(config.AudiblePriceEnabled.ToString()).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.AudiblePriceEnabled.ToString()).Append("\",\r\n");
                            break;
                        case "PIN":
                            // Only a length under four is rejected here. The 4 to 12 digit rule
                            // lives in ValidateSettings, which the barcode button does not run.
                            if (config.PIN.Length < 4)
                            {
                                MessageBox.Show("The \"Password\" entered must be four (4) digits.", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Error);
                                // Returning null rather than the two-item array tells callers the
                                // user was stopped; the message box has already said why.
                                return null;
                            }
                            else if (config.PIN != MainWindow._this._originalDeviceConfig.PIN)
                            {
                                MessageBoxResult dialogResult = MessageBox.Show("The \"Password\" has been changed. Are you sure you want to proceed?", "Important Changes", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
                                if (dialogResult == MessageBoxResult.Cancel)
                                {
                                    return null;
                                }
                            }

                            // This case writes two keys: 9 holds the RC2 form and 32 the AES form.
                            // The comma after key 9 is appended here because the loop adds only
                            // one comma per setting.
                            jsonBuilder.Append("\"9\":\"").Append(RC2Crypt.Encrypt(config.PIN)).Append("\",");
                            // The readable text shows only the RC2 form; key 32 has no readable
                            // line in this case.
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(RC2Crypt.Encrypt(config.PIN)).Append("\",\r\n");

                            jsonBuilder.Append("\"32\":\"").Append(AESCrypt.Encrypt(config.PIN)).Append("\"");
                            break;
                        case "PrinterPort":
                            jsonBuilder.Append("\"10\":\"").Append(config.PrinterPort).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.PrinterPort).Append("\",\r\n");
                            break;
                        case "PrimaryColor":
                            jsonBuilder.Append("\"11\":\"").Append(config.PrimaryColor).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.PrimaryColor).Append("\",\r\n");
                            break;
                        case "AccentColor":
                            jsonBuilder.Append("\"12\":\"").Append(config.AccentColor).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.AccentColor).Append("\",\r\n");
                            break;
                        case "WebRequestURL":
                            jsonBuilder.Append("\"13\":\"").Append(config.WebRequestURL).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.WebRequestURL).Append("\",\r\n");
                            break;
                        case "EnableWebRequestTimer":
                            jsonBuilder.Append("\"14\":\"").Append(config.EnableWebRequestTimer.ToString()).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.EnableWebRequestTimer.ToString()).Append("\",\r\n");
                            break;
                        case "BarcodeField":
                            // In StoreScanServer mode the response field names are fixed literals, whatever
                            // the config holds. ValidateSettings forces the same literals into the
                            // config.
                            if (config.WebServiceOption == WebServiceOption.StoreScanServer)
                            {
                                jsonBuilder.Append("\"15\":\"").Append("Barcode").Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append("Barcode").Append("\",\r\n");
                            }
                            else
                            {
                                // In other modes the configured field name is copied exactly as it
                                // is stored in the config.
                                jsonBuilder.Append("\"15\":\"").Append(config.BarcodeField).Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.BarcodeField).Append("\",\r\n");
                            }
                            break;
                        case "NameField":
                            if (config.WebServiceOption == WebServiceOption.StoreScanServer)
                            {
                                jsonBuilder.Append("\"16\":\"").Append("Name").Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append("Name").Append("\",\r\n");
                            }
                            else
                            {
                                jsonBuilder.Append("\"16\":\"").Append(config.NameField).Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.NameField).Append("\",\r\n");
                            }
                            break;
                        case "DetailDescField":
                            if (config.WebServiceOption == WebServiceOption.StoreScanServer)
                            {
                                jsonBuilder.Append("\"18\":\"").Append("DetailedDescription").Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append("DetailedDescription").Append("\",\r\n");
                            }
                            else
                            {
                                jsonBuilder.Append("\"18\":\"").Append(config.DetailDescField).Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.DetailDescField).Append("\",\r\n");
                            }
                            break;
                        case "ActualPriceField":
                            if (config.WebServiceOption == WebServiceOption.StoreScanServer)
                            {
                                jsonBuilder.Append("\"19\":\"").Append("ActualPrice").Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append("ActualPrice").Append("\",\r\n");
                            }
                            else
                            {
                                jsonBuilder.Append("\"19\":\"").Append(config.ActualPriceField).Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.ActualPriceField).Append("\",\r\n");
                            }
                            break;
                        case "RetailPriceField":
                            if (config.WebServiceOption == WebServiceOption.StoreScanServer)
                            {
                                jsonBuilder.Append("\"20\":\"").Append("RetailPrice").Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append("RetailPrice").Append("\",\r\n");
                            }
                            else
                            {
                                jsonBuilder.Append("\"20\":\"").Append(config.RetailPriceField).Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.RetailPriceField).Append("\",\r\n");
                            }
                            break;
                        case "ProductImgField":
                            if (config.WebServiceOption == WebServiceOption.StoreScanServer)
                            {
                                jsonBuilder.Append("\"21\":\"").Append("ProductImageUrl").Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append("ProductImageUrl").Append("\",\r\n");
                            }
                            else
                            {
                                jsonBuilder.Append("\"21\":\"").Append(config.ProductImgField).Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.ProductImgField).Append("\",\r\n");
                            }
                            break;
                        case "PromoDescField":
                            if (config.WebServiceOption == WebServiceOption.StoreScanServer)
                            {
                                jsonBuilder.Append("\"22\":\"").Append("PromoDescription").Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append("PromoDescription").Append("\",\r\n");
                            }
                            else
                            {
                                jsonBuilder.Append("\"22\":\"").Append(config.PromoDescField).Append("\"");
                                readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.PromoDescField).Append("\",\r\n");
                            }
                            break;
                        case "ScanForPriceImageEnabled":
                            jsonBuilder.Append("\"23\":\"").Append(config.ScanForPriceImageEnabled.ToString()).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.ScanForPriceImageEnabled.ToString()).Append("\",\r\n");
                            break;
                        case "SlideshowImageIndexUrl":
                            jsonBuilder.Append("\"24\":\"").Append(config.SlideshowImageIndexUrl).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.SlideshowImageIndexUrl).Append("\",\r\n");
                            break;
                        case "SlideshowVideoIndexUrl":
                            jsonBuilder.Append("\"25\":\"").Append(config.SlideshowVideoIndexUrl).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.SlideshowVideoIndexUrl).Append("\",\r\n");
                            break;
                        case "SlideshowUpdateTime":
                            jsonBuilder.Append("\"26\":\"").Append(config.SlideshowUpdateTime).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.SlideshowUpdateTime).Append("\",\r\n");
                            break;
                        case "ProductDisplayDuration":
                            // Numbers are written as quoted strings too. The payload uses
                            // ToString, while the readable side lets StringBuilder format the
                            // number; both give the same digits.
                            jsonBuilder.Append("\"28\":\"").Append(config.ProductDisplayDuration.ToString()).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.ProductDisplayDuration).Append("\",\r\n");
                            break;
                        case "PriceRequestTimeout":
                            jsonBuilder.Append("\"29\":\"").Append(config.PriceRequestTimeout.ToString()).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.PriceRequestTimeout).Append("\",\r\n");
                            break;
                        case "WebServiceOption":
                            // This writes back to the shared working config. After one generation,
                            // None becomes CustomDevelopment for the rest of the session.
                            if (config.WebServiceOption == WebServiceOption.None)
                                config.WebServiceOption = WebServiceOption.CustomDevelopment;
                            // The payload carries the option's number, which ProcessPayloadConfig
                            // reads back; the readable text keeps its name.
                            jsonBuilder.Append("\"30\":\"").Append(((int)config.WebServiceOption).ToString()).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.WebServiceOption).Append("\",\r\n");
                            break;
                        case "UpdateIndexUrl":
                            jsonBuilder.Append("\"31\":\"").Append(config.UpdateIndexUrl).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.UpdateIndexUrl).Append("\",\r\n");
                            break;
                        // Same two PIN checks as the PIN case, but only key 32 with the AES form
                        // is written, and the readable line shows that form.
                        case "PIN2":
                            if (config.PIN.Length < 4)
                            {
                                MessageBox.Show("The \"Password\" entered must be four (4) digits.", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Error);
                                return null;
                            }
                            else if (config.PIN != MainWindow._this._originalDeviceConfig.PIN)
                            {
                                MessageBoxResult dialogResult = MessageBox.Show("The \"Password\" has been changed. Are you sure you want to proceed?", "Important Changes", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
                                if (dialogResult == MessageBoxResult.Cancel)
                                {
                                    return null;
                                }
                            }

                            jsonBuilder.Append("\"32\":\"").Append(AESCrypt.Encrypt(config.PIN)).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(AESCrypt.Encrypt(config.PIN)).Append("\",\r\n");
                            break;
                        case "ActualPriceQuantityField":
                            jsonBuilder.Append("\"33\":\"").Append(config.ActualPriceQuantityField).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.ActualPriceQuantityField).Append("\",\r\n");
                            break;
                        case "RetailPriceQuantityField":
                            jsonBuilder.Append("\"34\":\"").Append(config.RetailPriceQuantityField).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.RetailPriceQuantityField).Append("\",\r\n");
                            break;
                        case "CurrencySymbol":
                            jsonBuilder.Append("\"35\":\"").Append(config.CurrencySymbol).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.CurrencySymbol).Append("\",\r\n");
                            break;
                        case "Protocol":
                            jsonBuilder.Append("\"36\":\"").Append(config.Protocol).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.Protocol).Append("\",\r\n");
                            break;
                        case "RequestCustomHeader":
                            jsonBuilder.Append("\"37\":\"").Append(config.RequestCustomHeader).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.RequestCustomHeader).Append("\",\r\n");
                            break;
                        case "CustomUserAgent":
                            jsonBuilder.Append("\"38\":\"").Append(config.CustomUserAgent).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.CustomUserAgent).Append("\",\r\n");
                            break;
                        case "DNS":
                            // One DNS checkbox yields two keys, 39 for DNS1 and 40 for DNS2, with
                            // a comma between them. The readable text lists both values under the
                            // single name DNS.
                            jsonBuilder.Append("\"39\":\"").Append(config.DNS1).Append("\"").Append(",");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.DNS1).Append("\",\r\n");

                            jsonBuilder.Append("\"40\":\"").Append(config.DNS2).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.DNS2).Append("\",\r\n");
                            break;
                        case "SetAppAsLauncher":
                            jsonBuilder.Append("\"41\":\"").Append(config.SetAppAsLauncher).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.SetAppAsLauncher).Append("\",\r\n");
                            break;
                        case "PrintWidth":
                            jsonBuilder.Append("\"42\":\"").Append(config.PrintWidth).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.PrintWidth).Append("\",\r\n");
                            break;
                        case "ActualPriceUnitField":
                            jsonBuilder.Append("\"43\":\"").Append(config.ActualPriceUnitField).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.ActualPriceUnitField).Append("\",\r\n");
                            break;
                        case "RetailPriceUnitField":
                            jsonBuilder.Append("\"44\":\"").Append(config.RetailPriceUnitField).Append("\"");
                            readableFormat.Append("\t\t").Append(settingField).Append(":\"").Append(config.RetailPriceUnitField).Append("\",\r\n");
                            break;
                    }

                    // The comma separates entries but never follows the last one. The prefix
                    // appended at the start means the builder is never empty at this point.
                    if (i < _selectedSettings.Count - 1)
                    {
                        if (jsonBuilder.Length > 0)
                        {
                            jsonBuilder.Append(",");
                        }
                    }
                }

                // Both texts are closed only after the loop finishes. An exception skips these
                // lines and leaves both results null.
                jsonBuilder.Append("}");
                jsonInfo = jsonBuilder.ToString();
                readableFormat.Append("}");
                readableInfo = readableFormat.ToString();
            }
            catch (Exception ex)
            {
                // Any failure, such as reading the Length of a null PIN, is reported here. The
                // method then yields the pair of nulls rather than a partial payload.
                MessageBox.Show(new StringBuilder().Append("An error occurred while building the configuration.\r\n\r\n").Append(ex.Message).ToString());
                jsonInfo = null;
                readableInfo = null;
            }

            return new string[2] { jsonInfo, readableInfo };
        }

        /// <summary>
        /// Barcode generation needs a Save To folder and at least one ticked setting. The folder's
        /// existence is not tested here; the dialog that fills the box requires an existing path.
        /// </summary>
        private bool IsGenerateBarcodeValid()
        {
            if (string.IsNullOrEmpty(tbx_SaveToPath.Text)) return false;
            if (_selectedSettings.Count == 0) return false;

            return true;
        }

        /// <summary>
        /// Lays out one Letter page with the QR image centred near the top, a rule, the readable
        /// payload below it, and a footer with AppConfig.version and the timestamp. It saves the
        /// page as StoreScanConfig_ followed by the yyyyMMddHHmmss stamp and .pdf inside filePath.
        /// filePath must end in a separator because the name is appended to it directly. The caller
        /// rebuilds the same name from the same timestamp, so the two formats must stay identical.
        /// </summary>
        private void GeneratePDF(string filePath, DateTime timestamp, System.Drawing.Image qrImage, string readableJson)
        {
            PdfSharp.Pdf.PdfDocument pdfDoc = new PdfSharp.Pdf.PdfDocument();

            pdfDoc.Info.Title = "VALBERIO StoreScan - Configuration Barcode";
            PdfSharp.Pdf.PdfPage page = pdfDoc.AddPage();
            // Letter is 612 by 792 points, which puts the text area below at 572 points wide and
            // the footer at about y 762.
            page.Size = PdfSharp.PageSize.Letter;
            // These margins are only read as numbers for the layout arithmetic below; they are not
            // assigned to the page.
            PdfSharp.Pdf.TrimMargins margins = new PdfSharp.Pdf.TrimMargins();
            margins.Left = 20;
            margins.Right = 20;
            margins.Top = 20;
            margins.Bottom = 20;

            PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
            PdfSharp.Drawing.Layout.XTextFormatter tf = new PdfSharp.Drawing.Layout.XTextFormatter(gfx);
            // The served PDFsharp is its Core build, which reads the installed Windows fonts only
            // when told to.
            PdfSharp.Fonts.GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            PdfSharp.Drawing.XFont font = new PdfSharp.Drawing.XFont("Arial", 9, PdfSharp.Drawing.XFontStyleEx.Regular);
            PdfSharp.Drawing.XStringFormat format = new PdfSharp.Drawing.XStringFormat();

            // The System.Drawing bitmap is written as PNG into memory and rewound to position 0 so
            // that PDFsharp can read it from the start as an XImage.
            MemoryStream qrStream = new MemoryStream();
            qrImage.Save(qrStream, System.Drawing.Imaging.ImageFormat.Png);
            qrStream.Position = 0;
            PdfSharp.Drawing.XImage xImage = PdfSharp.Drawing.XImage.FromStream(qrStream);

            // Pixel size is converted to points as pixels × 72 / dpi. At 96 dpi a 290-pixel image
            // becomes 217.5 points. Both width and height divide by the horizontal resolution.
            double xImagePNGWidth = ((double)xImage.PixelWidth * 72 / xImage.HorizontalResolution);
            double xImagePNGHeight = ((double)xImage.PixelHeight * 72 / xImage.HorizontalResolution);

            // Centred horizontally: with the 217.5-point example the left edge is (612 − 217.5) /
            // 2 = 197.25 points, and the top sits at y 100.
            gfx.DrawImage(xImage, ((double)page.Width - xImagePNGWidth) / 2, 100.0, xImagePNGWidth, xImagePNGHeight);

            double readableJsonWidth = (double)page.Width - ((double)margins.Left + (double)margins.Right);

            // The rule sits at y 280, ten points above the text area, and runs from the left
            // margin to x = page width − 40, which is 572 on Letter.
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, (double)margins.Left, (290.0 - 10.0), (double)page.Width - ((double)margins.Left + (double)margins.Right), (290.0 - 10.0));
            // The text box runs from y 290 down to the bottom margin, 792 − 290 − 20 = 482 points
            // tall on Letter. XTextFormatter wraps the readable payload within its 572-point
            // width.
            PdfSharp.Drawing.XRect rectTxt = new PdfSharp.Drawing.XRect((double)margins.Left, 290.0, readableJsonWidth, (double)page.Height - 290.0 - (double)margins.Bottom);
            // A transparent pen leaves no visible outline, so the box only marks the area.
            gfx.DrawRectangle(PdfSharp.Drawing.XPens.Transparent, rectTxt);

            format.Alignment = PdfSharp.Drawing.XStringAlignment.Near;
            tf.DrawString(readableJson, font, PdfSharp.Drawing.XBrushes.Black, rectTxt, format);

            // The footer strip is ten points high and ends at the bottom margin, from y 762 to 772
            // on Letter. The line drawn next sits just above it at y 760.
            PdfSharp.Drawing.XRect rectFooter = new PdfSharp.Drawing.XRect((double)margins.Left, (double)page.Height - (double)margins.Bottom - 10.0, (double)page.Width - ((double)margins.Left + (double)margins.Right), 10.0);
            gfx.DrawRectangle(PdfSharp.Drawing.XPens.Transparent, rectFooter);
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, (double)margins.Left, (double)page.Height - (double)margins.Bottom - 12, (double)page.Width - ((double)margins.Left + (double)margins.Right), (double)page.Height - (double)margins.Bottom - 12);
            PdfSharp.Drawing.XStringFormat formatFooter = new PdfSharp.Drawing.XStringFormat();
            formatFooter.Alignment = PdfSharp.Drawing.XStringAlignment.Near;
            formatFooter.LineAlignment = PdfSharp.Drawing.XLineAlignment.Near;

            PdfSharp.Drawing.Layout.XTextFormatter footerFormatter = new PdfSharp.Drawing.Layout.XTextFormatter(gfx);
            // XTextFormatter accepts only a top-left string format, which the Near/Near format
            // gives. Centring is therefore set on the formatter itself.
            footerFormatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            footerFormatter.DrawString(new StringBuilder().Append(AppConfig.version).Append(" - Created on: ").Append(timestamp.ToString()).ToString(), font, PdfSharp.Drawing.XBrushes.Black, rectFooter, formatFooter);

            // The stamp has second resolution, so two PDFs made within the same second in the same
            // folder get the same name.
            string currentBarcodeTime = timestamp.ToString("yyyyMMddHHmmss");

            pdfDoc.Save(new StringBuilder().Append(filePath).Append("StoreScanConfig_").Append(currentBarcodeTime).Append(".pdf").ToString());
        }

        /// <summary>
        /// Validates the settings.
        /// </summary>
        private void ValidateSettings()
        {
            // Runs the whole export. It checks the name, the PIN, the network fields and the
            // required response fields, and fills defaults into the shared working config. It then
            // stages config.json, schedule.json and any slideshow media under
            // AppConfig.tempZipPath, zips them into the Export To folder and removes the staging
            // folder. Every failed check shows a message and returns before anything is staged.
            // Defaults written before a later check fails remain in the working config.
            try
            {
                DataObjects.DeviceConfig config = MainWindow._this._workingDeviceConfig;
                if (string.IsNullOrEmpty(tbx_SavePayloadName.Text))
                {
                    MessageBox.Show("The payload file name is required.");
                    return;
                }

                // The extension test ignores case: Payload.ZIP passes and Payload.zip.txt does
                // not.
                if (!tbx_SavePayloadName.Text.ToLower().EndsWith(".zip"))
                {
                    MessageBox.Show("The payload file name is missing the required ZIP (.zip) file extension.");
                    return;
                }

                // The field is taken from the box only after both name checks pass.
                _payloadFileName = tbx_SavePayloadName.Text;

                // An empty PIN is replaced by a fixed four-digit default in the working config.
                // The PIN cases of GenerateJson then encrypt that default.
                if (string.IsNullOrEmpty(config.PIN))
                {
                    config.PIN = "9542";
                }
                else if (config.PIN.Length < 4 || config.PIN.Length > 12)
                {
                    MessageBox.Show("The assigned PIN must be 4-12 digits in length.");
                    return;
                }
                else
                {
                    foreach (char c in config.PIN)
                    {
                        if (!char.IsDigit(c))
                        {
                            MessageBox.Show("The PIN must contain only numeric values.");
                            return;
                        }
                    }
                }

                // These checks apply only to static addressing: with DHCP ticked on the device
                // page, none of the five address boxes is checked. Values are read from that
                // page's text boxes, not from the config.
                if (MainWindow._this._deviceStore.check_DHCP.IsChecked == false)
                {
                    StringBuilder errors = null;
                    string ipAddressError = null;
                    // All five fields are validated before anything is reported, so one message
                    // lists every bad address. The code treats a null or empty result from
                    // AppConfig.Validate as valid.
                    string[] validIPFields = new string[5] { "DeviceIP", "DefaultGateway", "SubnetMask", "DNS1", "DNS2" };

                    foreach (string ipField in validIPFields)
                    {
                        switch (ipField)
                        {
                            case "DeviceIP":
                                ipAddressError = AppConfig.Validate(ipField, MainWindow._this._deviceStore.tbx_DeviceIP.Text);
                                break;
                            case "DefaultGateway":
                                ipAddressError = AppConfig.Validate(ipField, MainWindow._this._deviceStore.tbx_DefaultGateway.Text);
                                break;
                            case "SubnetMask":
                                ipAddressError = AppConfig.Validate(ipField, MainWindow._this._deviceStore.tbx_SubnetMask.Text);
                                break;
                            case "DNS1":
                                ipAddressError = AppConfig.Validate(ipField, MainWindow._this._deviceStore.tbx_Dns1.Text);
                                break;
                            case "DNS2":
                                ipAddressError = AppConfig.Validate(ipField, MainWindow._this._deviceStore.tbx_Dns2.Text);
                                break;
                        }

                        if (!string.IsNullOrEmpty(ipAddressError))
                        {
                            // The header is created only on the first error, so a null builder
                            // after the loop means all five fields passed.
                            if (errors == null)
                            {
                                errors = new StringBuilder().Append("The following device network settings are invalid:\r\n\r\n");
                            }

                            errors.Append(ipAddressError).Append("\r\n");
                        }
                    }

                    if (errors != null)
                    {
                        MessageBox.Show(errors.ToString());
                        return;
                    }
                }

                // An empty request URL is replaced by a built-in default template before the JSON
                // is built.
                if (string.IsNullOrEmpty(config.WebRequestURL))
                {
                    config.WebRequestURL = "https://pricecheck.example:5443/api/v1/GetProduct?Barcode=<Barcode>";
                }

                // StoreScanServer mode overwrites eleven response field names with fixed literals.
                // GenerateJson writes literals for seven of them and reads the other four quantity
                // and unit fields from the config, which this block fills.
                if (config.WebServiceOption == WebServiceOption.StoreScanServer)
                {
                    config.BarcodeField = "Barcode";
                    config.NameField = "Name";
                    config.DetailDescField = "DetailedDescription";
                    config.ActualPriceField = "ActualPrice";
                    config.ActualPriceQuantityField = "ActualPriceQuantity";
                    config.ActualPriceUnitField = "ActualPriceUnit";
                    config.RetailPriceField = "RetailPrice";
                    config.RetailPriceQuantityField = "RetailPriceQuantity";
                    config.RetailPriceUnitField = "RetailPriceUnit";
                    config.ProductImgField = "ProductImageUrl";
                    config.PromoDescField = "PromoDescription";
                }
                else if (config.WebServiceOption == WebServiceOption.None)
                {
                    config.WebServiceOption = WebServiceOption.CustomDevelopment;
                }

                // This check runs after the StoreScanServer defaults are applied, so in that mode it always
                // passes.
                if (string.IsNullOrEmpty(config.BarcodeField) || string.IsNullOrEmpty(config.NameField) || string.IsNullOrEmpty(config.ActualPriceField))
                {
                    MessageBox.Show("The Web Response fields must be set for the Barcode, Name and Actual Price fields.");
                    return;
                }

                if (config.ProductDisplayDuration == 0)
                {
                    config.ProductDisplayDuration = 15000;  // if nothing is entered in UI, set to default 15000 (15s)
                }

                // Empty colours get fixed hex defaults so the payload never carries a blank
                // colour.
                if (string.IsNullOrEmpty(config.PrimaryColor))
                {
                    config.PrimaryColor = "#000000";
                }

                if (string.IsNullOrEmpty(config.AccentColor))
                {
                    config.AccentColor = "#B50000";
                }

                // An empty port defaults to COM4. Otherwise only a COM prefix is checked, ignoring
                // case, so com7 passes and LPT1 is rejected.
                if (string.IsNullOrEmpty(config.PrinterPort))
                {
                    config.PrinterPort = "COM4";
                }
                else
                {
                    if (!config.PrinterPort.StartsWith("COM", StringComparison.CurrentCultureIgnoreCase))
                    {
                        MessageBox.Show("The Printer Port must follow this format: \"COM4\"");
                        return;
                    }
                }

                // If the slideshow index urls are not WellFormed, return
                if (!string.IsNullOrEmpty(config.SlideshowImageIndexUrl))
                {
                    // Only well-formed absolute URIs pass. An empty value skips this check and is
                    // allowed.
                    if (!Uri.IsWellFormedUriString(config.SlideshowImageIndexUrl, UriKind.Absolute))
                    {
                        MessageBox.Show("The configured Slideshow Image Index URL is not a valid URL.");
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(config.SlideshowVideoIndexUrl))
                {
                    if (!Uri.IsWellFormedUriString(config.SlideshowVideoIndexUrl, UriKind.Absolute))
                    {
                        MessageBox.Show("The configured Slideshow Video Index URL is not a valid URL.");
                        return;
                    }
                }

                // Media are staged in a subfolder of the temp path, which is zipped as a folder of
                // its own later. The temp path must end in a separator for this concatenation to
                // work.
                string slideshowPath = new StringBuilder().Append(AppConfig.tempZipPath).Append("VALBERIO_Slideshow\\").ToString();
                // The temp root is created even when there is no media, because config.json and
                // schedule.json are written into it below.
                if (!Directory.Exists(AppConfig.tempZipPath))
                {
                    Directory.CreateDirectory(AppConfig.tempZipPath);
                }

                StringBuilder indexFileBuilder = new StringBuilder();

                // The duration is reset for each slide below; image slides leave it at 0 and never
                // write it.
                int vidDuration = 0;

                var slideListItems = MainWindow._this._graphics.listBox_Slides.Items;

                // && binds tighter than ||, so the condition reads: any slides, or a scan image,
                // or a background image.
                if (slideListItems != null && slideListItems.Count > 0 || AppConfig.scanForPriceImage != null || AppConfig.productBackColorImage != null)
                {
                    //Create the slideshow folder if it does not exist.
                    Directory.CreateDirectory(slideshowPath);

                    // Slides are handled before the two special images, which fixes the order of
                    // lines in the index: slides first, then the scan image, then the background
                    // image.
                    if (slideListItems != null && slideListItems.Count > 0)
                    {
                        int count = slideListItems.Count;
                        SlideEntry aSlide = null;
                        for (int i = 0; i < count; i++)
                        {
                            // Each list item is a SlideEntry control and contributes one index
                            // line and one copied file.
                            aSlide = (SlideEntry)slideListItems[i];
                            vidDuration = 0;

                            // Rename the file if the filename contains spaces. Return changed name if file is changed.
                            if (aSlide._fileInfo.Name.IndexOf(" ") != -1)
                            {
                                aSlide.UpdateFileName();
                            }

                            // An image line is the file name alone, while a video line adds the
                            // whole-second duration after a comma, as in clip.mp4,12.
                            if (aSlide._mediaObj.mediaType == MediaType.Image)
                            {
                                indexFileBuilder.Append(aSlide._fileInfo.Name).Append("\r\n");
                            }
                            else
                            {
                                // Video lines carry ",seconds" taken from the slide's duration
                                // box, a length such as "12.48" rounded to whole seconds.
                                // Non-numeric text throws here, and the outer catch reports it.
                                vidDuration = Convert.ToInt32(Convert.ToDouble(aSlide.tbx_Duration.Text));
                                indexFileBuilder.Append(aSlide._fileInfo.Name).Append(",").Append(vidDuration).Append("\r\n");
                            }

                            // File.Copy without overwrite throws if the target already exists, for
                            // example when two slides share a file name. The outer catch then
                            // removes the staging folder.
                            File.Copy(aSlide._mediaObj.mediaPath, new StringBuilder().Append(slideshowPath).Append(aSlide._fileInfo.Name).ToString());
                        }
                    }

                    // copy scanForPriceImage image to temp zip path
                    if (AppConfig.scanForPriceImage != null)
                    {
                        FileInfo scanFileInfo = new FileInfo(AppConfig.scanForPriceImage.mediaPath);
                        // Saved as "scan_for_price", the name by which the import knows this image.
                        string scanName = "scan_for_price" + scanFileInfo.Extension;
                        File.Copy(AppConfig.scanForPriceImage.mediaPath, new StringBuilder().Append(slideshowPath).Append(scanName).ToString());

                        indexFileBuilder.Append(scanName).Append("\r\n");
                    }

                    // copy product back color image to temp zip path
                    if (AppConfig.productBackColorImage != null)
                    {
                        FileInfo screenFileInfo = new FileInfo(AppConfig.productBackColorImage.mediaPath);
                        // The source extension is kept, so a .png source becomes
                        // product_backcolor.png in the staged folder and in the index.
                        string screenName = "product_backcolor" + screenFileInfo.Extension;
                        File.Copy(AppConfig.productBackColorImage.mediaPath, new StringBuilder().Append(slideshowPath).Append(screenName).ToString());

                        indexFileBuilder.Append(screenName).Append("\r\n");
                    }

                    if (indexFileBuilder.Length > 0)
                    {
                        string sIndexFile = "ss_index.txt";

                        // The index ends with two CRLF pairs and an Updated stamp in local time in
                        // the form MM/dd/yyyy hh:mm tt.
                        indexFileBuilder.Append("\r\n\r\n").Append("Updated ").Append(DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"));
                        File.WriteAllText(new StringBuilder().Append(slideshowPath).Append(sIndexFile).ToString(), indexFileBuilder.ToString());
                    }
                }

                // GenerateJson may show its own PIN dialogs here. A null or empty result means the
                // user cancelled or an error was already shown.
                string[] jsonContents = GenerateJson();
                string jsonInfo = null;

                if (jsonContents != null && !string.IsNullOrEmpty(jsonContents[0]))
                {
                    jsonInfo = jsonContents[0];
                    // Only the payload element is written. The readable second element serves the
                    // PDF and is not used by the export.
                    File.WriteAllText(new StringBuilder().Append(AppConfig.tempZipPath).Append("config.json").ToString(), jsonInfo);

                }
                else //break if it fails to get json
                {
                    // The staging folder may already hold copied media and the index at this
                    // point. It is removed so the next export's File.Copy calls do not meet
                    // leftover files.
                    if (Directory.Exists(AppConfig.tempZipPath))
                        Directory.Delete(AppConfig.tempZipPath, true);

                    return;
                }

                // Create the schedule.json file
                SchedulePayload schedule = new SchedulePayload { UpdateDate = date_UpdateDate.SelectedDate, UpdateTime = _updateTime };
                // Json.NET writes an unset date or time as null in schedule.json.
                File.WriteAllText(new StringBuilder().Append(AppConfig.tempZipPath).Append("schedule.json").ToString(), JsonConvert.SerializeObject(schedule));

                // "D:\Out" becomes "D:\Out\", while "D:\Out\" becomes "D:\Out\\", which the check
                // below trims back to a single separator.
                string zipPath = new StringBuilder().Append(tbx_ExportToPath.Text).Append("\\").ToString();

                //Remove the last slash on the directory path if it exists
                if (!string.IsNullOrEmpty(zipPath) && zipPath.EndsWith("\\\\"))
                {
                    // Drops one of the two trailing separators and keeps the other.
                    zipPath = zipPath.Substring(0, (zipPath.Length - 1));
                }

                // The full target path is used for the exists check, for Explorer and for the
                // success message.
                string filePath = new StringBuilder().Append(zipPath).Append(_payloadFileName).ToString();

                //If the zip file already exists, ask the user whether or not to overwrite it.
                if (File.Exists(filePath))
                {
                    // Answering No removes the staging folder and stops the export. Answering Yes
                    // lets the Save call below replace the existing archive.
                    if (MessageBox.Show("The defined payload file already exists.  Would you like to overwrite the existing file?", "Payload File Exists", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        if (Directory.Exists(AppConfig.tempZipPath))
                            Directory.Delete(AppConfig.tempZipPath, true);

                        return;
                    }
                }

                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(_payloadFileName))
                {
                    // GetFiles does not recurse, so this adds only root files such as config.json
                    // and schedule.json, placed at the archive root. The media subfolder is added
                    // separately below.
                    var files = Directory.GetFiles(AppConfig.tempZipPath);

                    if (files != null && files.Length > 0)
                    {
                        foreach (string f in files)
                        {
                            zip.AddFile(f, "");
                        }
                    }

                    //Verify the slide directory was created and if so, ensure it has files in it before addind the directory
                    if (Directory.Exists(slideshowPath))
                    {
                        string[] srcFiles = Directory.GetFiles(slideshowPath);
                        if (srcFiles != null && srcFiles.Length > 0)
                        {
                            // The staged subfolder is added only when it holds files, and it goes
                            // in under the same folder name inside the archive.
                            zip.AddDirectory(slideshowPath, "VALBERIO_Slideshow");
                        }
                    }

                    // Saves to the same full path as filePath, so the overwrite prompt above
                    // covered this target.
                    zip.Save(new StringBuilder().Append(zipPath).Append(_payloadFileName).ToString());
                }

                //Remove the temporary folder and its contents
                Directory.Delete(AppConfig.tempZipPath, true);

                // Open to save path and select the generated payload
                AppConfig.OpenFileExplorer(filePath);

                MessageBox.Show(new StringBuilder("The configuration was successfully exported.\r\n\r\n").Append(zipPath).Append(_payloadFileName).ToString());

            }
            catch (Exception ex)
            {
                // Every failure in this method ends here: it is logged, the temp folder is removed
                // so the next export starts empty, and the user is told.
                AppConfig.LogException(ex, "ValidateSettings(");
                if (Directory.Exists(AppConfig.tempZipPath))
                    Directory.Delete(AppConfig.tempZipPath, true);
                MessageBox.Show(new StringBuilder().Append("An error occurred while exporting the configuration.\r\n\r\n").Append(ex.Message).ToString());
            }
        }

        /// <summary>
        /// Export only needs a chosen folder; every further check happens inside ValidateSettings.
        /// </summary>
        private bool IsExportValid()
        {
            if (string.IsNullOrEmpty(tbx_ExportToPath.Text)) return false;

            return true;
        }

        #region Folder Path Functions
        /// <summary>
        /// Creates the remember file when it is missing, then replaces its content with
        /// _lastSavedToBarcodeDir. Errors are logged and not rethrown, so the folder picked in the
        /// dialog is still used for this session.
        /// </summary>
        private string SaveLastSavedToBarcodeDir()
        {
            string retValue = null;
            try
            {
                //Ensure there is a file to write to
                string filePath = _lastSavedToBarcodeFile;
                if (!File.Exists(filePath))
                {
                    // File.Create returns an open stream, and the empty using block closes it at
                    // once so the following write or read can open the file.
                    using (File.Create(filePath)) { }
                }

                File.WriteAllText(_lastSavedToBarcodeFile, _lastSavedToBarcodeDir);
            }
            catch (Exception ex)
            {
                AppConfig.LogException(ex, "SaveLastSavedToBarcodeDir()");
                retValue = null;
            }

            return retValue;
        }

        /// <summary>
        /// Reads the remembered PDF folder from the first line of its file, creating the file when
        /// it is missing. Any read error is logged and returns null.
        /// </summary>
        private string LoadLastSavedToBarcodeDir()
        {
            string retValue = null;
            try
            {
                //Ensure there is a file to write to
                string filePath = _lastSavedToBarcodeFile;
                if (!File.Exists(filePath))
                {
                    using (File.Create(filePath)) { }
                }

                string[] lines = File.ReadAllLines(filePath);
                if (lines != null)
                {
                    retValue = lines[0];
                }
            }
            catch (Exception ex)
            {
                AppConfig.LogException(ex, "LoadLastSavedToBarcodeDir()");
                retValue = null;
            }

            return retValue;
        }

        /// <summary>
        /// Same as the barcode version, but for the Export To folder and its own remember file.
        /// </summary>
        private string SaveLastSavedToZipDir()
        {
            string retValue = null;
            try
            {
                //Ensure there is a file to write to
                string filePath = _lastSavedToZipFile;
                if (!File.Exists(filePath))
                {
                    using (File.Create(filePath)) { }
                }

                File.WriteAllText(_lastSavedToZipFile, _lastSavedToZipDir);
            }
            catch (Exception ex)
            {
                AppConfig.LogException(ex, "SaveLastSavedToZipDir()");
                retValue = null;
            }

            return retValue;
        }

        /// <summary>
        /// Same as the barcode loader, but for the Export To folder. A null result leaves the
        /// export dialog with no initial directory.
        /// </summary>
        private string LoadLastSavedToZipDir()
        {
            string retValue = null;
            try
            {
                //Ensure there is a file to write to
                string filePath = _lastSavedToZipFile;
                if (!File.Exists(filePath))
                {
                    using (File.Create(filePath)) { }
                }

                string[] lines = File.ReadAllLines(filePath);
                if (lines != null)
                {
                    retValue = lines[0];
                }
            }
            catch (Exception ex)
            {
                AppConfig.LogException(ex, "LoadLastSavedToZipDir()");
                retValue = null;
            }

            return retValue;
        }
        #endregion

        #region Processing Settings
        /// <summary>
        /// Walks every public property of DeviceConfig by reflection and finds the box named check_
        /// plus the property name in the barcode settings panel. It paints the box white when the
        /// working value differs from the original and grey when it matches. Properties with no
        /// box, and types other than String, Boolean, Int32 and WebServiceOption, are left
        /// unchanged. Example: changing StoreName from A to B turns check_StoreName white, and
        /// setting it back to A turns it grey on the next run.
        /// </summary>
        private void ProcessChangedSettings()
        {
            foreach (var prop in typeof(DataObjects.DeviceConfig).GetProperties())
            {
                string propName = prop.Name;
                string propType = prop.PropertyType.Name;

                CheckBox checkBox = null;
                DependencyObject stackEle = null;
                if (propName == "DNS1" || propName == "DNS2")
                {
                    // DNS1 and DNS2 share one checkbox. DNS2 is handled later and compares DNS1
                    // too, so a change to either one decides the final colour.
                    stackEle = LogicalTreeHelper.FindLogicalNode(this.stack_BarcodeSettings, "check_DNS");
                }
                else
                {
                    stackEle = LogicalTreeHelper.FindLogicalNode(this.stack_BarcodeSettings, "check_" + propName);
                }

                if (stackEle != null)
                {
                    checkBox = stackEle as CheckBox;

                    // Keep persisted settings highlight all the time until it is cleared by user 
                    if (_checkedSettingsForPayload != null && _checkedSettingsForPayload.Count > 0 && _checkedSettingsForPayload.Contains(checkBox.Name))
                    {
                        continue;
                    }
                    else
                    {
                        // Both configs are read by property name through GetPropValue. The boxed
                        // values are then cast back according to the type name the switch tests.
                        var currVal = GetPropValue(MainWindow._this._workingDeviceConfig, propName);
                        var origVal = GetPropValue(MainWindow._this._originalDeviceConfig, propName);

                        switch (propType)
                        {
                            case "String":
                                // Strings are compared by content with !=, and two nulls count as
                                // equal, so an unset value that stays unset remains grey.
                                string strVal = (currVal != null) ? (currVal as string) : null;
                                string strVal2 = (origVal != null) ? (origVal as string) : null;

                                if (strVal != strVal2 || (propName == "DNS2" && MainWindow._this._workingDeviceConfig.DNS1 != MainWindow._this._originalDeviceConfig.DNS1))
                                {
                                    checkBox.Foreground = _settingChangedBrush;
                                    checkBox.Background = _settingChangedBrush;
                                    checkBox.BorderBrush = _settingChangedBrush;
                                }
                                else
                                {
                                    checkBox.Foreground = _settingUnchangedBrush;
                                    checkBox.Background = _settingUnchangedBrush;
                                    checkBox.BorderBrush = _settingUnchangedBrush;
                                }

                                break;
                            case "Boolean":
                                // Unboxing needs the exact type, which the switch on the
                                // property's type name guarantees for each case.
                                if ((bool)currVal != (bool)origVal)
                                {
                                    checkBox.Foreground = _settingChangedBrush;
                                    checkBox.Background = _settingChangedBrush;
                                    checkBox.BorderBrush = _settingChangedBrush;

                                }
                                else
                                {
                                    checkBox.Foreground = _settingUnchangedBrush;
                                    checkBox.Background = _settingUnchangedBrush;
                                    checkBox.BorderBrush = _settingUnchangedBrush;
                                }
                                break;
                            case "Int32":
                                if ((int)currVal != (int)origVal)
                                {
                                    checkBox.Foreground = _settingChangedBrush;
                                    checkBox.Background = _settingChangedBrush;
                                    checkBox.BorderBrush = _settingChangedBrush;

                                }
                                else
                                {
                                    checkBox.Foreground = _settingUnchangedBrush;
                                    checkBox.Background = _settingUnchangedBrush;
                                    checkBox.BorderBrush = _settingUnchangedBrush;
                                }
                                break;
                            case "WebServiceOption":
                                if ((WebServiceOption)currVal != (WebServiceOption)origVal)
                                {
                                    checkBox.Foreground = _settingChangedBrush;
                                    checkBox.Background = _settingChangedBrush;
                                    checkBox.BorderBrush = _settingChangedBrush;

                                }
                                else
                                {
                                    checkBox.Foreground = _settingUnchangedBrush;
                                    checkBox.Background = _settingUnchangedBrush;
                                    checkBox.BorderBrush = _settingUnchangedBrush;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a public instance property by name using the object's runtime type. An unknown
        /// name makes GetProperty return null, and the GetValue call then throws
        /// NullReferenceException.
        /// </summary>
        public static object GetPropValue(object src, string propName)
        {
            return src.GetType().GetProperty(propName).GetValue(src, null);
        }

        /// <summary>
        /// Fills the date picker and the hour and minute boxes from stored values. A default
        /// DateTime date or a zero TimeSpan counts as unset and leaves the control as it is, so
        /// midnight is treated as no time. Example: 14:05 puts 14 and 5 in the boxes, and minutes
        /// are not zero-padded.
        /// </summary>
        public void SetUpdateDateTime(DateTime? date, TimeSpan? time)
        {
            if (date.HasValue)
            {
                if (date != null && date.Value != new DateTime().Date)
                {
                    date_UpdateDate.SelectedDate = date;
                }
            }

            if (time.HasValue)
            {
                if (time != null && time != new TimeSpan())
                {
                    TimeSpan tmpTime = time.Value;
                    tbx_HourField.Text = tmpTime.Hours.ToString();
                    tbx_MinuteField.Text = tmpTime.Minutes.ToString();
                }
            }
        }

        /// <summary>
        /// Needs a non-null value, since .Value on null throws. Only the hour and minute are used;
        /// the date part is ignored.
        /// </summary>
        private void SetUpdateTimeFields(DateTime? time)
        {
            tbx_HourField.Text = time.Value.Hour.ToString();
            tbx_MinuteField.Text = time.Value.Minute.ToString();
        }

        /// <summary>
        /// Builds an h:m:s string from the two boxes and parses it. Hour 7 with no minute gives
        /// 7:00:00, and hour 7 with minute 30 gives 7:30:00. An empty hour gives an empty string,
        /// which fails to parse and clears _updateTime.
        /// </summary>
        private void SetUpdateTimeConfig()
        {
            string timeStr = null;
            string hrStr = tbx_HourField.Text;

            if (string.IsNullOrEmpty(hrStr))
            {
                timeStr = "";
            }
            else
            {
                StringBuilder timeStrBuilder = new StringBuilder().Append(hrStr).Append(":");

                string minStr = tbx_MinuteField.Text;

                if (string.IsNullOrEmpty(minStr))
                {
                    timeStr = timeStrBuilder.Append("00:00").ToString();
                }
                else
                {
                    timeStr = timeStrBuilder.Append(minStr).Append(":00").ToString();
                }
            }

            TimeSpan time;
            // Text the parser rejects, such as hour 25, stores null rather than keeping an older
            // time.
            if (TimeSpan.TryParse(timeStr, out time))
            {
                _updateTime = time;
            }
            else
            {
                _updateTime = null;
            }
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Any edit to the minutes rebuilds _updateTime from both boxes.
        /// </summary>
        private void tbx_MinuteField_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetUpdateTimeConfig();
        }

        private void tbx_HourField_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Key keyPressed = e.Key;

            // Only top-row digits without Shift, keypad digits, Backspace and Delete reach the box.
            // Tab and the arrow keys are swallowed too.
            if ((keyPressed >= Key.D0 && keyPressed <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (keyPressed >= Key.NumPad0 && keyPressed <= Key.NumPad9) || keyPressed == Key.Back || keyPressed == Key.Delete)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds the time, then moves focus to the minute box once the hour holds two
        /// characters. Typing 1 then 4 jumps after the 4, while a single 7 stays in the hour box.
        /// </summary>
        private void tbx_HourField_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetUpdateTimeConfig();
            TextBox txtField = sender as TextBox;

            if (!string.IsNullOrEmpty(txtField.Text) && txtField.Text.Length == 2)
            {
                tbx_MinuteField.Focus();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Folder picker for the PDF output. A confirmed choice updates the box, the field and the
        /// remember file, and Cancel changes none of them.
        /// </summary>
        private void btn_SaveToPath_Click(object sender, RoutedEventArgs e)
        {
            using (CommonOpenFileDialog openDialog = new CommonOpenFileDialog())
            {
                openDialog.IsFolderPicker = true;
                openDialog.Multiselect = false;
                openDialog.EnsurePathExists = true;
                if (!string.IsNullOrEmpty(_lastSavedToBarcodeDir))
                {
                    openDialog.InitialDirectory = _lastSavedToBarcodeDir;
                }

                // ShowDialog blocks until the picker closes. EnsurePathExists keeps the result to
                // an existing folder.
                CommonFileDialogResult dialogResult = openDialog.ShowDialog();

                if (dialogResult == CommonFileDialogResult.Ok)
                {
                    tbx_SaveToPath.Text = openDialog.FileName;
                    _lastSavedToBarcodeDir = openDialog.FileName;
                    SaveLastSavedToBarcodeDir();
                }
            }
        }

        /// <summary>
        /// Handles the Checked event of the check_SelectAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void check_SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            #region device settings
            // Only the direct children of each stack are visited. Every element named with check_,
            // other than the select-all box, is cast to CheckBox and ticked, which raises its
            // Checked event as a click would.
            var devSettingCheckBoxes = this.stack_Device.Children;
            if (devSettingCheckBoxes != null && devSettingCheckBoxes.Count > 0)
            {
                foreach (UIElement ele in devSettingCheckBoxes)
                {
                    string eleName = (ele as FrameworkElement).Name;
                    if (eleName.StartsWith("check_") && eleName != "check_SelectAll")
                    {
                        CheckBox ctrl = ele as CheckBox;
                        ctrl.IsChecked = true;
                    }
                }
            }
            #endregion

            #region price check settings
            var priceCheckSettingCheckBoxes = this.stack_PriceCheck.Children;
            // The second price-check stack is walked only inside the first stack's non-empty test.
            var priceCheckSettingCheckBoxes2 = this.stack_PriceCheck2.Children;
            if (priceCheckSettingCheckBoxes != null && priceCheckSettingCheckBoxes.Count > 0)
            {
                foreach (UIElement ele in priceCheckSettingCheckBoxes)
                {
                    string eleName = (ele as FrameworkElement).Name;
                    if (eleName.StartsWith("check_") && eleName != "check_SelectAll")
                    {
                        CheckBox ctrl = ele as CheckBox;
                        ctrl.IsChecked = true;
                    }
                }

                foreach (UIElement ele in priceCheckSettingCheckBoxes2)
                {
                    string eleName = (ele as FrameworkElement).Name;
                    if (eleName.StartsWith("check_") && eleName != "check_SelectAll")
                    {
                        CheckBox ctrl = ele as CheckBox;
                        ctrl.IsChecked = true;
                    }
                }
            }
            #endregion

            #region graphics settings
            var graphicsSettingCheckBoxes = this.stack_Graphics.Children;
            if (graphicsSettingCheckBoxes != null && graphicsSettingCheckBoxes.Count > 0)
            {
                foreach (UIElement ele in graphicsSettingCheckBoxes)
                {
                    string eleName = (ele as FrameworkElement).Name;
                    if (eleName.StartsWith("check_") && eleName != "check_SelectAll")
                    {
                        CheckBox ctrl = ele as CheckBox;
                        ctrl.IsChecked = true;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Handles the Unchecked event of the check_SelectAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void check_SelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            #region device settings
            // Mirror of the select-all handler: the same boxes in the same stacks are unticked,
            // which raises their Unchecked events.
            var devSettingCheckBoxes = this.stack_Device.Children;
            if (devSettingCheckBoxes != null && devSettingCheckBoxes.Count > 0)
            {
                foreach (UIElement ele in devSettingCheckBoxes)
                {
                    string eleName = (ele as FrameworkElement).Name;
                    if (eleName.StartsWith("check_") && eleName != "check_SelectAll")
                    {
                        CheckBox ctrl = ele as CheckBox;
                        ctrl.IsChecked = false;
                    }
                }
            }
            #endregion

            #region price check settings
            var priceCheckSettingCheckBoxes = this.stack_PriceCheck.Children;
            var priceCheckSettingCheckBoxes2 = this.stack_PriceCheck2.Children;
            if (priceCheckSettingCheckBoxes != null && priceCheckSettingCheckBoxes.Count > 0)
            {
                foreach (UIElement ele in priceCheckSettingCheckBoxes)
                {
                    string eleName = (ele as FrameworkElement).Name;
                    if (eleName.StartsWith("check_") && eleName != "check_SelectAll")
                    {
                        CheckBox ctrl = ele as CheckBox;
                        ctrl.IsChecked = false;
                    }
                }

                foreach (UIElement ele in priceCheckSettingCheckBoxes2)
                {
                    string eleName = (ele as FrameworkElement).Name;
                    if (eleName.StartsWith("check_") && eleName != "check_SelectAll")
                    {
                        CheckBox ctrl = ele as CheckBox;
                        ctrl.IsChecked = false;
                    }
                }
            }
            #endregion

            #region graphics settings
            var graphicsSettingCheckBoxes = this.stack_Graphics.Children;
            if (graphicsSettingCheckBoxes != null && graphicsSettingCheckBoxes.Count > 0)
            {
                foreach (UIElement ele in graphicsSettingCheckBoxes)
                {
                    string eleName = (ele as FrameworkElement).Name;
                    if (eleName.StartsWith("check_") && eleName != "check_SelectAll")
                    {
                        CheckBox ctrl = ele as CheckBox;
                        ctrl.IsChecked = false;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds the payload, encodes it as a QR code and saves it in a PDF in the Save To folder.
        /// It then opens Explorer on the file and confirms. Failures inside the try are reported
        /// without a PDF.
        /// </summary>
        private void btn_GenerateBarcode_Click(object sender, RoutedEventArgs e)
        {
            if (IsGenerateBarcodeValid())
            {
                string[] contents = GenerateJson();

                if (contents == null)
                    return;

                string jsonInfo = contents[0];

                if (string.IsNullOrEmpty(jsonInfo))
                    return;

                string path = null;
                string currentTime = null;

                try
                {
                    QRCodeGenerator barcodeGenerator = new QRCodeGenerator();
                    // ECC level L gives the most data capacity, and version -1 lets QRCoder pick
                    // the smallest version that fits the payload.
                    QRCodeData data = barcodeGenerator.CreateQrCode(jsonInfo, QRCodeGenerator.ECCLevel.L, false, false, QRCodeGenerator.EciMode.Default, -1);
                    QRCode barcode = new QRCode();
                    barcode.SetQRCodeData(data);

                    path = tbx_SaveToPath.Text;
                    // GeneratePDF appends the file name directly, so the folder must end in a
                    // separator.
                    if (!path.EndsWith("\\"))
                    {
                        path = new StringBuilder().Append(path).Append("\\").ToString();
                    }

                    DateTime timestamp = DateTime.Now;
                    // The timestamp is captured once and passed to GeneratePDF, so the name built
                    // here for Explorer and the message matches the saved file.
                    currentTime = timestamp.ToString("yyyyMMddHHmmss");

                    // Draws 2 pixels per QR module. The PDF size then follows from this pixel
                    // count and the bitmap's dpi.
                    System.Drawing.Bitmap barcodeImage = barcode.GetGraphic(2);

                    GeneratePDF(path, timestamp, barcodeImage, contents[1]);
                    // Disposed once the PDF holds its own PNG copy taken from the memory stream.
                    barcodeImage.Dispose();

                    // Open the save path and select the generated PDF
                    AppConfig.OpenFileExplorer(new StringBuilder().Append(path).Append("StoreScanConfig_").Append(currentTime).Append(".pdf").ToString());

                    MessageBox.Show(new StringBuilder().Append("The configuration barcode has been successfully saved.\r\n\r\n").Append(path).Append("StoreScanConfig_").Append(currentTime).Append(".pdf").ToString(), "Success");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(new StringBuilder().Append("An error occurred while generating/saving the barcode.\r\n\r\n").Append(ex.Message).ToString());
                }
            }
            else
            {
                // Shown when either requirement of IsGenerateBarcodeValid is missing; nothing is
                // generated.
                MessageBox.Show("A \"Save To\" path and at least one configuration setting must be selected.", "Error");
            }
        }

        /// <summary>
        /// Handles the Checked event of the setting check boxes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Setting_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            // Names already present are skipped, so repeated Checked events cannot add duplicates
            // or change the order.
            if (_selectedSettings.IndexOf(checkBox.Name) == -1)
            {
                _selectedSettings.Add(checkBox.Name);
            }
        }

        private void Setting_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            // List.Remove does nothing when the name is absent.
            _selectedSettings.Remove(checkBox.Name);
        }

        /// <summary>
        /// Handles the Click event of the btn_Export control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btn_Export_Click(object sender, RoutedEventArgs e)
        {
            //Validate device info
            if (!IsExportValid())
            {
                MessageBox.Show("An \"Export To\" path must be selected in order to export.", "Error");
                return;
            }

            ValidateSettings();
        }

        /// <summary>
        /// Handles the Click event of the btn_ExportToPath control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btn_ExportToPath_Click(object sender, RoutedEventArgs e)
        {
            // Same as btn_SaveToPath_Click, but for the ZIP folder and its remember file.
            using (CommonOpenFileDialog openDialog = new CommonOpenFileDialog())
            {
                openDialog.IsFolderPicker = true;
                openDialog.Multiselect = false;
                openDialog.EnsurePathExists = true;
                if (!string.IsNullOrEmpty(_lastSavedToZipDir))
                {
                    openDialog.InitialDirectory = _lastSavedToZipDir;
                }

                CommonFileDialogResult dialogResult = openDialog.ShowDialog();

                if (dialogResult == CommonFileDialogResult.Ok)
                {
                    tbx_ExportToPath.Text = openDialog.FileName;
                    _lastSavedToZipDir = openDialog.FileName;
                    SaveLastSavedToZipDir();
                }
            }
        }

        private void UserControl_IsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Recolouring runs only on the switch to hit-testable, not when the control stops
            // being hit-testable.
            if ((bool)e.NewValue)
            {
                ProcessChangedSettings();
            }
        }

        private void Tbx_SavePayloadName_KeyUp(object sender, KeyEventArgs e)
        {
            // Keeps the field in step with the box as the user types. ValidateSettings still
            // rechecks the .zip extension before it uses the name.
            _payloadFileName = tbx_SavePayloadName.Text;
        }

        private void PayloadPath_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tbx = sender as TextBox;
            // Records which box got the press so the release handler can compare against it.
            _mouseDownEle = tbx.Name;
        }

        private void PayloadPath_MouseUp(object sender, MouseButtonEventArgs e)
        {
            TextBox tbx = sender as TextBox;
            // A copy needs press and release on the same box. The copied text always comes from
            // tbx_GenBarcodeInfo3, whichever box was clicked, and true keeps it on the clipboard
            // after the app exits.
            if (_mouseDownEle == tbx.Name)
            {
                // copy the payload path text to the clipboard
                Clipboard.SetDataObject(this.tbx_GenBarcodeInfo3.Text, true);
            }
            // Cleared so that a later release without a matching press copies nothing.
            _mouseDownEle = null;
        }
        #endregion Event Methods
    }
}
