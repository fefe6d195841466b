/*
 * Runs the configurator's main window. On start it requires an accepted license, then offers a
 * panel that loads settings either as defaults or from a chosen JSON config file or zip payload.
 * File loads run on a thread-pool thread. JSON files are deserialized directly, while zips are
 * extracted to AppConfig.tempPath, their numbered-key config is mapped onto a default DeviceConfig
 * and their slideshow media is catalogued into AppConfig. Every successful load ends in Setup,
 * which builds the settings pages, hides the loading indicator and slides in the menu; the UI
 * helpers it calls marshal themselves onto the dispatcher. Reloading tears the pages down with
 * RemoveUI before new ones are built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Media;
using Ionic.Zip;
using StoreScanConfigurator.App_Code;
using static DataObjects;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;

namespace StoreScanConfigurator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds the most recently constructed window so code outside this class can reach its
        /// public members, such as the config objects and the preview methods; it is assigned in
        /// the constructor right after InitializeComponent.
        /// </summary>
        public static MainWindow _this;

        /// <summary>
        /// The start panel built in SetupStartOptions. It stays in grid_Main for the window's whole
        /// life and is shown or hidden by fading its opacity and toggling hit testing, never by
        /// removing it.
        /// </summary>
        private Grid _loadSettingsGrid;
        /// <summary>
        /// Name of the menu TextBox under the last mouse press. A mouse-up only counts as a click
        /// when it lands on the same name, and it is cleared after every mouse-up.
        /// </summary>
        private string _mouseDownName;
        /// <summary>
        /// Name of the menu TextBox whose settings page is currently shown; it doubles as the key
        /// passed to HideSettings and FindName when another option is picked.
        /// </summary>
        private string _selectedSettings;
        /// <summary>
        /// True until the first Setup finishes; once false, loading a file or defaults first asks
        /// for confirmation and calls RemoveUI.
        /// </summary>
        private bool _initialLoad;
        /// <summary>
        /// Dimming overlay created by the first ShowSelectStartup call and reused afterwards; it is
        /// still null while the start panel is shown for the first time, which is why the fade-out
        /// helpers check it.
        /// </summary>
        private Grid _blackOut;
        /// <summary>
        /// Update date and time read from a payload's schedule.json. InitFromZipFile resets it to
        /// null before each zip load, and LoadSelectedConfig pushes it to the Output page after
        /// Setup has created that page.
        /// </summary>
        private SchedulePayload _schedule;

        /// <summary>
        /// Settings currently loaded, replaced wholesale by each load path. SetupSlideshowMedia
        /// reads it, so it must be assigned before that method runs.
        /// </summary>
        public DeviceConfig _workingDeviceConfig;
        /// <summary>
        /// Separate baseline DeviceConfig. After a default or JSON load it is a JSON round-trip
        /// copy of _workingDeviceConfig; a zip load leaves it as the fresh default object created
        /// inside ProcessPayloadConfig.
        /// </summary>
        public DeviceConfig _originalDeviceConfig;
        /// <summary>
        /// Settings pages, created together in SetupUI and removed and nulled in RemoveUI, so
        /// between a RemoveUI and the next SetupUI these references are null.
        /// </summary>
        public Settings.DeviceAndStore _deviceStore;
        private Settings.PriceCheck _priceCheck;
        public Settings.Graphics _graphics;
        private Settings.Miscellaneous _misc;
        private Settings.Output _output;
        /// <summary>
        /// Preview control. It goes into grid_Settings rather than the settings stack, so it lies
        /// over the pages while ShowPreview and HidePreview fade it.
        /// </summary>
        private ViewMedia _viewMedia;

        /// <summary>
        /// Names of the settings found in the last parsed zip payload, one entry per recognised
        /// key. It is rebuilt from empty on every ProcessPayloadConfig call and is null until the
        /// first one; two keys can add the same name, so entries may repeat.
        /// </summary>
        public List<string> _checkedSettingsForPayload;

        /// <summary>
        /// License dialog, held only while AgreeToEula runs and dropped again at its end.
        /// </summary>
        private EulaDialog _eula;

        /// <summary>
        /// Builds the window and gates it on the license: declining shows a message and asks the
        /// application to shut down, otherwise the start panel is added. Either way the constructor
        /// goes on to delete both temp extraction folders, so files extracted by an earlier run are
        /// gone before any load.
        /// </summary>
        public MainWindow()
        {
            // InitializeComponent has to run first because it creates the named XAML elements,
            // such as grid_Menu and grid_Main, that SetupStartOptions uses.
            InitializeComponent();
            _this = this;
            _initialLoad = true;

            // The EULA choice, the last used folders and the design guide are kept here.
            Directory.CreateDirectory(AppConfig.publicDocPath);

            // Eula dialog
            // If this returns false they didnt agree to the EULA and we will close the configurator tool
            if (AgreeToEula() == true)
            {
                // Setup up the inital options such as importing a config or file or clicking default
                SetupStartOptions();
            }
            else
            {
                // Shutdown only requests that the application end; the constructor still runs the
                // folder deletions below.
                MessageBox.Show("You must agree to the terms of the End User License Agreement use this software and all other Contoso StoreScan software.", "", MessageBoxButton.OK);
                Application.Current.Shutdown();
            }
            // Recursive deletes of both extraction folders. InitFromZipFile later clears only the
            // top-level files of tempPath, so this is the point where nested folders from a
            // previous run are removed.
            if (Directory.Exists(AppConfig.tempPath))
            {
                Directory.Delete(AppConfig.tempPath, true);
            }
            if (Directory.Exists(AppConfig.tempZipPath))
            {
                Directory.Delete(AppConfig.tempZipPath, true);
            }
        }

        /// <summary>
        /// Returns true without showing anything when EulaDialog.EulaRegKeyExist reports an earlier
        /// acceptance. Otherwise it shows the dialog modally and returns true only if the dialog
        /// closed with DialogResult true; closing it any other way leaves DialogResult false or
        /// null, which yields false.
        /// </summary>
        private bool AgreeToEula()
        {
            bool agree = false;
            if (EulaDialog.EulaRegKeyExist() == false)
            {
                if (_eula == null)
                {
                    _eula = new EulaDialog();
                }
                // ShowDialog blocks until the dialog closes, so DialogResult is final by the time
                // it is read below.
                _eula.ShowDialog();

                if (_eula.DialogResult != null && _eula.DialogResult == true)
                {
                    if (_eula.DialogResult == true)
                    {
                        agree = true;
                    }
                    else
                    {
                        agree = false;
                    }
                }
            }
            else
            {
                agree = true;
            }

            // Clean-up
            if (_eula != null)
            {
                _eula = null;
            }

            return agree;
        }


        #region Control Functions

        /// <summary>
        /// Builds the start panel in code: a 600 by 215 white grid holding the logo, two labels and
        /// two buttons, added to grid_Main. The two 292-wide buttons sit in the bottom corners with
        /// 5-pixel outer margins, so 5 + 292 + 292 + 5 = 594 leaves a 6-pixel gap between them. The
        /// first showing has no overlay and full opacity; later showings go through
        /// ShowSelectStartup.
        /// </summary>
        private void SetupStartOptions()
        {
            // Parks the menu off-screen to the left with a negative left margin equal to its
            // width, for example -200 for a 200-wide menu; ShowMenu later animates the margin back
            // to zero.
            grid_Menu.Margin = new Thickness(grid_Menu.Width * -1, 0, 0, 0);

            // Select configuration file to load
            _loadSettingsGrid = new Grid();
            _loadSettingsGrid.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            _loadSettingsGrid.Height = (215);
            _loadSettingsGrid.Width = (600);

            // Add StoreScan logo
            Image logo = new Image();
            logo.Height = (70);
            logo.Width = (112);
            // The logo is read from a file next to the executable, resolved from
            // AppConfig.exePath, not from a packed resource.
            logo.Source = new BitmapImage(new Uri(AppConfig.exePath + "Resources\\storescan_logo.png"));
            logo.Stretch = Stretch.None;
            logo.StretchDirection = StretchDirection.Both;
            logo.Margin = new Thickness(5, 10, 0, 0);
            logo.HorizontalAlignment = HorizontalAlignment.Center;
            logo.VerticalAlignment = VerticalAlignment.Top;
            _loadSettingsGrid.Children.Add(logo);

            // Add label text
            Label loadLabel1 = new Label();
            loadLabel1.Margin = new Thickness(-5, 79, 0, 0);
            loadLabel1.HorizontalAlignment = HorizontalAlignment.Center;
            loadLabel1.VerticalAlignment = VerticalAlignment.Top;
            loadLabel1.BorderThickness = new Thickness(0);
            loadLabel1.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            // The font comes from the application's packed resources folder; the part after # is
            // the family name inside that font file.
            loadLabel1.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), "./resources/#Droid Sans");
            loadLabel1.FontSize = 20;
            loadLabel1.Content = "Kiosk Configurator";
            _loadSettingsGrid.Children.Add(loadLabel1);

            // Add second label text
            Label loadLabel2 = new Label();
            loadLabel2.Margin = new Thickness(0, 126, 0, 0);
            loadLabel2.HorizontalAlignment = HorizontalAlignment.Center;
            loadLabel2.VerticalAlignment = VerticalAlignment.Top;
            loadLabel2.BorderThickness = new Thickness(0);
            loadLabel2.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            loadLabel2.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), "./resources/#Droid Sans Bold");
            loadLabel2.FontSize = 20;
            loadLabel2.Content = "Select Settings to Begin:";
            _loadSettingsGrid.Children.Add(loadLabel2);

            Button btn_fromFile = new Button();
            btn_fromFile.BorderThickness = new Thickness(0);
            btn_fromFile.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            btn_fromFile.Background = new SolidColorBrush(Color.FromArgb(255, 76, 76, 76));
            btn_fromFile.HorizontalAlignment = HorizontalAlignment.Left;
            btn_fromFile.VerticalAlignment = VerticalAlignment.Bottom;
            btn_fromFile.Width = (292);
            btn_fromFile.Height = 50;
            btn_fromFile.Margin = new Thickness(5, 0, 0, 5);
            // Starts a file load whose parsing runs on a background thread.
            btn_fromFile.Click += SelectFile_Click;
            btn_fromFile.Content = "SELECT A FILE";
            btn_fromFile.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), "./resources/#Droid Sans");
            btn_fromFile.FontSize = 22;

            _loadSettingsGrid.Children.Add(btn_fromFile);

            Button btn_Default = new Button();
            btn_Default.BorderThickness = new Thickness(0);
            btn_Default.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            btn_Default.Background = new SolidColorBrush(Color.FromArgb(255, 15, 15, 15));
            btn_Default.HorizontalAlignment = HorizontalAlignment.Right;
            btn_Default.VerticalAlignment = VerticalAlignment.Bottom;
            btn_Default.Width = (292);
            btn_Default.Height = 50;
            btn_Default.Margin = new Thickness(0, 0, 5, 5);
            // Loads defaults synchronously on the UI thread.
            btn_Default.Click += LoadDefault_Click;
            btn_Default.Content = "DEFAULT SETTINGS";
            btn_Default.FontFamily = new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/"), "./resources/#Droid Sans");
            btn_Default.FontSize = 22;

            _loadSettingsGrid.Children.Add(btn_Default);

            // Add the select screen to the UI
            grid_Main.Children.Add(_loadSettingsGrid);
        }

        /// <summary>
        /// Lets the user pick a config file or payload, checks its name, and asks before replacing
        /// settings that are already loaded. It then shows the loading animation and hands the path
        /// to LoadSelectedConfig on a thread-pool thread. Cancelling the dialog does nothing.
        /// </summary>
        private void SelectFile_Click(object sender, RoutedEventArgs e)
        {
            // Setup open file dialog
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = false;
            // All Files is listed first, so it is the filter the dialog opens with; the name check
            // below is what enforces the file type.
            dialog.Filter = "All Files (*.*)|*.*|JSON (*.json)|*.json|Zip (*.zip)|*.zip";

            // Grab the file the user selects
            var result = dialog.ShowDialog();
            string file = null;
            // ShowDialog returns false or null when the dialog is cancelled; only true goes on.
            if (result == true)
            {
                // Validate file given
                file = dialog.FileName;

                FileInfo fileInfo = null;
                // fileInfo stays null only when the dialog hands back an empty file name.
                if (!String.IsNullOrEmpty(file))
                {
                    fileInfo = new FileInfo(file);
                }
                if (fileInfo == null)
                {
                    MessageBox.Show("No file was selected.");
                    return;
                }
                // Exact, case-sensitive name comparison: JSON is accepted only under these two
                // names with this casing, and zips only with a lowercase .zip ending. For example,
                // deviceconfiguration.json in lower case or Payload.ZIP are both rejected here.
                if (fileInfo.Name != "DeviceConfiguration.json" && fileInfo.Name != "GlobalConfiguration.json" && !fileInfo.Name.EndsWith(".zip"))
                {
                    MessageBox.Show("The selected file must either be a StoreScan JSON configuration file or payload (.zip).", "Configuration Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                }

                // If this is not the first time choosing a file, verify they want to continue
                if (_initialLoad == false)
                {
                    // Answering No also hides the start panel, so the current settings stay on
                    // screen untouched.
                    if (MessageBox.Show("If you continue, all current settings will be lost. Are you sure you want to continue?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Stop) == MessageBoxResult.No)
                    {
                        HideSelectStartup();
                        return;
                    }
                    // RemoveUI must run before a new load because SetupUI adds fresh page
                    // instances to the same panels.
                    RemoveUI();
                }

                //  Hide the "Select file" startup options
                HideSelectStartup();

                // Show the loading indicator
                ShowLoading();

                // Starts the font-size pulse of the loading text; Sb_Completed keeps it going back
                // and forth.
                EnlargeLoading();

                // Begin parsing the JSON provided from config option/file...
                ThreadPool.QueueUserWorkItem(x => LoadSelectedConfig(file));
            }
        }

        /// <summary>
        /// Loads all settings with their default values and UI.
        /// </summary>
        private void LoadDefault_Click(object sender, RoutedEventArgs e)
        {
            // Same confirmation and teardown as SelectFile_Click, since a reload would otherwise
            // add a second set of pages.
            if (_initialLoad == false)
            {
                if (MessageBox.Show("If you continue, all current settings will be lost. Are you sure you want to continue?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Stop) == MessageBoxResult.No)
                {
                    HideSelectStartup();
                    return;
                }
                RemoveUI();
            }

            // Hide the "Load settings" startup options
            HideSelectStartup();

            // Defaults are copied into the baseline before Setup, which runs here directly on the
            // UI thread.
            _workingDeviceConfig = InitDefaultObj();
            SyncUpConfigObjects();

            Setup();
        }
        /// <summary>
        /// Returns a new DeviceConfig filled with default values on every call, so callers never
        /// share an instance. The numbers 6000, 15000, 3000 and 58 used here reappear as the second
        /// arguments of the matching conversions in ProcessPayloadConfig.
        /// </summary>
        private DeviceConfig InitDefaultObj()
        {
            // CustomUserAgent and RequestCustomHeader start as null rather than empty like the
            // other strings; a payload only sets them through keys 38 and 37.
            DeviceConfig defaultObj = new DeviceConfig()
            {
                StoreName = "",
                StoreNumber = "",
                DeviceNumber = "",
                DeviceIP = "0.0.0.0",
                DhcpEnabled = true,
                DefaultGateway = "0.0.0.0",
                SubnetMask = "0.0.0.0",
                DNS1 = "0.0.0.0",
                DNS2 = "0.0.0.0",
                AudiblePriceEnabled = true,
                PIN = "9542",
                PrinterPort = "COM4",
                PrintWidth = 58,
                PrimaryColor = "#000000",
                AccentColor = "#B50000",
                WebRequestURL = "",
                CustomUserAgent = null,
                RequestCustomHeader = null,
                EnableWebRequestTimer = true,
                BarcodeField = "Barcode",
                NameField = "Name",
                ShortDescField = "ShortDescription",
                DetailDescField = "DetailedDescription",
                ActualPriceField = "ActualPrice",
                ActualPriceQuantityField = "ActualPriceQuantity",
                ActualPriceUnitField = "ActualPriceUnit",
                RetailPriceField = "RetailPrice",
                RetailPriceQuantityField = "RetailPriceQuantity",
                RetailPriceUnitField = "RetailPriceUnit",
                ProductImgField = "ProductImageUrl",
                PromoDescField = "PromoDescription",
                CurrencySymbol = "$",
                ScanForPriceImageEnabled = true,
                SlideshowImageIndexUrl = "",
                SlideshowVideoIndexUrl = "",
                SlideshowUpdateTime = "",
                SlideshowInterval = 6000,
                ProductDisplayDuration = 15000,
                PriceRequestTimeout = 3000,
                WebServiceOption = WebServiceOption.StoreScanServer,
                Protocol = "HTTP",
                SetAppAsLauncher = false,
                UpdateIndexUrl = ""
            };

            return defaultObj;
        }

        // InitConfigFromFile - Initialize the configurartion for the new selected file
        private bool InitConfigFromFile(string filename)
        {
            // Returns true only when the file is non-empty and reading and parsing did not throw.
            // An empty file returns false, and any exception is logged and returns false; a throw
            // while reading or deserializing leaves _workingDeviceConfig as it was.
            bool success = false;
            string json = null;
            try
            {
                // Read in the new file
                json = File.ReadAllText(filename);

                // Unlike the zip path, this does not start from InitDefaultObj, so properties
                // missing from the file keep whatever DeviceConfig itself gives them.
                if (!String.IsNullOrEmpty(json))
                {
                    // Deserialize the new file
                    _workingDeviceConfig = JsonConvert.DeserializeObject<DeviceConfig>(json);
                    success = true;

                    // Sync up the new config object
                    SyncUpConfigObjects();
                }
                else
                {
                    success = false;
                }
            }
            catch (Exception ex)
            {
                success = false;
                AppConfig.LogException(ex, "InitConfigFromFile(string filename)");
            }

            return success;
        }

        private bool InitFromZipFile(string filename)
        {
            // Clears the top-level files of the temp folder, extracts the zip into it and loads
            // schedule.json if present. Returns false only when clearing, opening or extracting
            // throws; a missing or unreadable schedule.json is logged but does not fail the load.
            bool success = true;
            try
            {
                // Delete any zips in the temp folder
                if (Directory.Exists(AppConfig.tempPath))
                {
                    // Only top-level files are deleted; subfolders such as the slideshow folder
                    // stay, so files from an earlier zip in this session remain unless the new zip
                    // overwrites them.
                    string[] zips = Directory.GetFiles(AppConfig.tempPath);
                    if (zips != null && zips.Length > 0)
                    {
                        foreach (string zip in zips)
                        {
                            File.Delete(zip);
                        }
                    }
                }

                // Ionic.Zip's ZipFile reads the archive, and the using block closes it even when
                // an extraction throws.
                using (ZipFile zip = new ZipFile(filename))
                {
                    foreach (ZipEntry file in zip)
                    {
                        // Only extract entries that resolve to a location within the temp folder
                        if (!IsWithinFolder(AppConfig.tempPath, file.FileName))
                        {
                            continue;
                        }
                        // Entries keep their internal folder structure under tempPath, and
                        // existing files are overwritten without prompting.
                        file.Extract(AppConfig.tempPath, ExtractExistingFileAction.OverwriteSilently);
                    }
                }

                // Setup the version via schedule.json if it exists
                _schedule = null;
                // Paths are built by plain concatenation here and throughout, so tempPath must end
                // with a separator for the joined names to land inside the folder.
                string path = new StringBuilder().Append(AppConfig.tempPath).Append("schedule.json").ToString();
                if (File.Exists(path))
                {
                    // A nested try keeps a bad schedule.json from failing the whole zip load;
                    // _schedule then stays null.
                    try
                    {
                        SchedulePayload schedule = null;
                        string json = File.ReadAllText(path);
                        if (!String.IsNullOrEmpty(json))
                        {
                            schedule = JsonConvert.DeserializeObject<SchedulePayload>(json);
                            // LoadSelectedConfig applies it once Setup has created the Output page.
                            _schedule = schedule;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppConfig.LogException(ex);
                    }
                }    
            }
            catch (Exception ex)
            {
                success = false;
                AppConfig.LogException(ex, "InitFromConfigZipFile(string filename)");
            }

            return success;

        }

        /// <summary>
        /// Resolves entryName against baseFolder and returns true only when the full path stays
        /// inside it. A separator is appended first so that a sibling folder sharing the prefix
        /// does not match. With base C:\tmp, entry a\b.png resolves to C:\tmp\a\b.png and passes,
        /// ..\x.txt resolves to C:\x.txt and fails, and a rooted entry C:\tmp2\y does not start
        /// with C:\tmp\ and fails too. An empty base means the current directory, and case is
        /// ignored.
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string entryName)
        {
            string basePath = Path.GetFullPath(String.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string targetPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        // Start the process of loading the configuration from a file or default..
        private void LoadSelectedConfig(string file)
        {
            // Set only for zips; it acts as the flag for the step after Setup that fills in the
            // Output page.
            string filename = null;
            try
            {
                // Records the chosen path before parsing, so it is kept even if the load below
                // fails.
                AppConfig.startingConfigFile = file;

                // JSON - deviceconfiguration.json or globalconfiguration.json, whose keys are a subset
                if (file.EndsWith(".json", StringComparison.CurrentCultureIgnoreCase) && (Path.GetFileName(file).ToLower() == "deviceconfiguration.json" || Path.GetFileName(file).ToLower() == "globalconfiguration.json"))
                {
                    // Initialize the config from parsed json
                    bool initSuccess = InitConfigFromFile(file);
                    // On failure the start panel is shown again and the loading indicator hidden;
                    // Setup is never reached, so no pages are built.
                    if (initSuccess == false)
                    {
                        MessageBox.Show("An error occurred while attempting to parse the selected JSON file. Please try again.");
                        ShowSelectStartup();
                        HideLoading();
                        return;
                    }
                }
                // Zip - Payload
                else if (file.EndsWith(".zip"))
                {
                    // Extract the payload, then process all the temp files and update the UI accordingly
                    bool initSuccess = InitFromZipFile(file) && ProcessTempFiles();
                    // InitFromZipFile && ProcessTempFiles short-circuits, so a failed extraction
                    // skips config parsing; a failure in either step lands here.
                    if (initSuccess == false)
                    {
                        MessageBox.Show("An error occurred while attempting to configure from zip file. Please try again.");
                        ShowSelectStartup();
                        HideLoading();
                        return;
                    }

                    // Set the "moniker" for Zip Output filename for later
                    filename = new FileInfo(file).Name;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception, then returns to the start panel and hides the loading
                // indicator, without building pages.
                AppConfig.LogException(ex, "LoadSelectedConfig(string file)");
                ShowSelectStartup();
                HideLoading();
                return;
            }

            // Setup the UI accordingly
            Setup();

            // Setup the "save as" filename incase its of no use later
            if (!String.IsNullOrEmpty(filename))
            {
                // The Output page exists only after Setup has run, so this Invoke must follow it,
                // and it runs synchronously. It pre-fills the payload name and export folder from
                // the chosen zip, for example D:\payloads\store12.zip gives store12.zip and
                // D:\payloads\, then applies the schedule if one was read.
                Dispatcher.Invoke((Action)(() => 
                {
                    FileInfo info = new FileInfo(file);
                    _output.tbx_SavePayloadName.Text = info.Name;
                    _output.tbx_ExportToPath.Text = new StringBuilder().Append(info.DirectoryName).Append("\\").ToString();
                    if (_schedule != null)
                    {
                        _output.SetUpdateDateTime(_schedule.UpdateDate, _schedule.UpdateTime);
                    }
                }));
            }
        }

        /// <summary>
        /// Reads config.json from the extracted payload and maps it through ProcessPayloadConfig.
        /// Only when that yields an object does it store it in _workingDeviceConfig and catalogue
        /// the slideshow media. Returns false if config.json is missing or empty, lacks the leading
        /// tag, or fails to parse.
        /// </summary>
        private bool ProcessTempFiles()
        {
            bool success = false;
            try
            {
                string json = null;
                // A missing config.json leaves json null, which ends in a false return below.
                string filename = new StringBuilder().Append(AppConfig.tempPath).Append("config.json").ToString();

                if (File.Exists(filename))
                {
                    // Read the current config from the payload
                    json = File.ReadAllText(filename);
                }

                DeviceConfig obj = null;
                string storescanConfig = null;

                if (!String.IsNullOrEmpty(json))
                {
                    // Legacy config file
                    if (json.StartsWith("<StoreScanConfig>"))
                    {
                        // 17 is the length of the tag tested above, so this keeps only the text
                        // after it; a file that holds only the tag leaves an empty string and
                        // fails below.
                        storescanConfig = json.Substring(17);
                    }

                    if (!String.IsNullOrEmpty(storescanConfig))
                    {
                        obj = ProcessPayloadConfig(storescanConfig);
                    }
                }

                // Without a parsed object the working config is left as it was and the zip load
                // fails.
                if (obj == null)
                {
                    return success;
                }

                // Set the DeviceConfig object we deserialized from the configuration file
                _workingDeviceConfig = obj;

                // Process and store pic and video files
                SetupSlideshowMedia();

                // SetupSlideshowMedia catches and logs its own exceptions, so a media problem
                // still counts as success here.
                success = true;
            }
            catch(Exception ex)
            {
                AppConfig.LogException(ex, "ProcessTempFiles()");
                success = false;
            }

            return success;
        }

        /* Parses a payload config of numbered settings into a device config object
         * and records which settings were present in the payload
         *
         * json: payload device config
         */
        private DeviceConfig ProcessPayloadConfig(string json)
        {
            string key = null;
            string value = null;
            // The list is replaced before parsing, so after a failed parse it holds only the names
            // added before the exception.
            _checkedSettingsForPayload = new List<string>();

            DeviceConfig deserialized = null;
            try
            {
                // Two identical checks drop up to two trailing line-break characters, which covers
                // a CRLF ending: "{...}\r\n" first loses \n, then \r. An empty string would throw
                // on the index and be caught, returning null.
                if (json[json.Length - 1] == '\r' || json[json.Length - 1] == '\n')
                {
                    json = json.Remove(json.Length - 1, 1);
                }

                if (json[json.Length - 1] == '\r' || json[json.Length - 1] == '\n')
                {
                    json = json.Remove(json.Length - 1, 1);
                }

                // Only a single JSON object is accepted; anything else returns null before
                // parsing.
                bool startsObj = json.StartsWith("{");
                bool endsObj = json.EndsWith("}");

                if (startsObj == false || endsObj == false)
                {
                    return null;
                }


                // Read in the current payload JSON contents
                JObject jObject = JObject.Parse(json);

                // Always initiate a default obj to attach our settings to
                deserialized = InitDefaultObj();

                // Store our own internal record of the config we imported
                _originalDeviceConfig = InitDefaultObj();

                // Each property name is a number that selects a DeviceConfig field. Names with no
                // case are ignored, and properties are applied in file order, so a later duplicate
                // overwrites an earlier one. Settings absent from the payload keep their
                // InitDefaultObj values.
                foreach (JProperty x in jObject.Properties())
                {
                    key = x.Name;
                    // JToken.ToString gives a string value's raw text and the JSON text of arrays
                    // or objects; key 37 depends on the latter to parse the header list again.
                    value = x.Value.ToString();

                    // Trim the quotation marks from our JSON string
                    if (value.StartsWith("\"") && value.EndsWith("\""))
                    {
                        // Strips one pair of surrounding quotes, so "abc" becomes abc. A value
                        // that is a lone quote character passes both tests, makes Substring throw,
                        // and the whole payload then returns null.
                        value = value.Substring(1, value.Length - 2);
                    }

                    switch (key)
                    {
                        // Store Name
                        case "1":
                            deserialized.StoreName = value;
                            _checkedSettingsForPayload.Add("check_StoreName");
                            break;
                        // Store #
                        case "2":
                            deserialized.StoreNumber = value;
                            _checkedSettingsForPayload.Add("check_StoreNumber");
                            break;
                        // Device #
                        case "3":
                            deserialized.DeviceNumber = value;
                            _checkedSettingsForPayload.Add("check_DeviceNumber");
                            break;
                        // Device IP
                        case "4":
                            deserialized.DeviceIP = value;
                            _checkedSettingsForPayload.Add("check_DeviceIP");
                            break;
                        // DHCP Enabled
                        case "5":
                            // For each bool and number conversion, the second argument equals the
                            // InitDefaultObj default for that field, here true.
                            deserialized.DhcpEnabled = GenericDataFunctions.ConvertStringToBool(value, true);
                            _checkedSettingsForPayload.Add("check_DhcpEnabled");
                            break;
                        // Default Gateway
                        case "6":
                            deserialized.DefaultGateway = value;
                            _checkedSettingsForPayload.Add("check_DefaultGateway");
                            break;
                        // Subnet Mask
                        case "7":
                            deserialized.SubnetMask = value;
                            _checkedSettingsForPayload.Add("check_SubnetMask");
                            break;
                        // Audible Price Enabled
                        case "8":
                            deserialized.AudiblePriceEnabled = GenericDataFunctions.ConvertStringToBool(value, true);
                            _checkedSettingsForPayload.Add("check_AudiblePriceEnabled");
                            break;
                        // Scanner Config Pin
                        case "9":
                            // Key 9 goes through RC2Crypt.Decrypt. Key 32 sets PIN as well, so
                            // when both are present the one that comes later in the file wins;
                            // both record check_PIN.
                            deserialized.PIN = RC2Crypt.Decrypt(value);
                            _checkedSettingsForPayload.Add("check_PIN");
                            break;
                        // Printer Port
                        case "10":
                            deserialized.PrinterPort = value;
                            _checkedSettingsForPayload.Add("check_PrinterPort");
                            break;
                        // Primary Color
                        case "11":
                            deserialized.PrimaryColor = value;
                            _checkedSettingsForPayload.Add("check_PrimaryColor");
                            break;
                        // Accent Color
                        case "12":
                            deserialized.AccentColor = value;
                            _checkedSettingsForPayload.Add("check_AccentColor");
                            break;
                        // Web Service URL
                        case "13":
                            deserialized.WebRequestURL = value;
                            _checkedSettingsForPayload.Add("check_WebRequestURL");
                            break;
                        // Enable Web Service
                        case "14":
                            deserialized.EnableWebRequestTimer = GenericDataFunctions.ConvertStringToBool(value, true);
                            _checkedSettingsForPayload.Add("check_EnableWebRequestTimer");
                            break;
                        // Barcode Field
                        case "15":
                            deserialized.BarcodeField = value;
                            _checkedSettingsForPayload.Add("check_BarcodeField");
                            break;
                        // Name Field
                        case "16":
                            deserialized.NameField = value;
                            _checkedSettingsForPayload.Add("check_NameField");
                            break;
                        // Short Desc Field
                        case "17":
                            deserialized.ShortDescField = value;
                            break;
                        // Detail Desc Field
                        case "18":
                            deserialized.DetailDescField = value;
                            _checkedSettingsForPayload.Add("check_DetailDescField");
                            break;
                        // Actual Price Field
                        case "19":
                            deserialized.ActualPriceField = value;
                            _checkedSettingsForPayload.Add("check_ActualPriceField");
                            break;
                        // Retail Price Field
                        case "20":
                            deserialized.RetailPriceField = value;
                            _checkedSettingsForPayload.Add("check_RetailPriceField");
                            break;
                        // Product Img Field
                        case "21":
                            deserialized.ProductImgField = value;
                            _checkedSettingsForPayload.Add("check_ProductImgField");
                            break;
                        // Promo Desc Field
                        case "22":
                            deserialized.PromoDescField = value;
                            _checkedSettingsForPayload.Add("check_PromoDescField");
                            break;
                        // Scan For Price Image Enabled
                        case "23":
                            deserialized.ScanForPriceImageEnabled = GenericDataFunctions.ConvertStringToBool(value, true);
                            _checkedSettingsForPayload.Add("check_ScanForPriceImageEnabled");
                            break;
                        // Slideshow Image Url
                        case "24":
                            deserialized.SlideshowImageIndexUrl = value;
                            _checkedSettingsForPayload.Add("check_SlideshowImageIndexUrl");
                            break;
                        // Slideshow Video Url
                        case "25":
                            deserialized.SlideshowVideoIndexUrl = value;
                            _checkedSettingsForPayload.Add("check_SlideshowVideoIndexUrl");
                            break;
                        // Slideshow Update Time
                        case "26":
                            deserialized.SlideshowUpdateTime = value;
                            _checkedSettingsForPayload.Add("check_SlideshowUpdateTime");
                            break;
                        // Slideshow Interval
                        case "27":
                            // SlideshowInterval is filled in from the payload like the others, and
                            // 6000 matches its default.
                            deserialized.SlideshowInterval = GenericDataFunctions.ConvertStringToInt32(value, 6000);
                            break;
                        // Product Display Duration
                        case "28":
                            deserialized.ProductDisplayDuration = GenericDataFunctions.ConvertStringToInt32(value, 15000);
                            _checkedSettingsForPayload.Add("check_ProductDisplayDuration");
                            break;
                        // Price Request Timeoout
                        case "29":
                            deserialized.PriceRequestTimeout = GenericDataFunctions.ConvertStringToInt32(value, 3000);
                            _checkedSettingsForPayload.Add("check_PriceRequestTimeout");
                            break;
                        // Web service Type
                        case "30":
                            // The number is cast straight to the enum; 0 is the second argument
                            // passed to the conversion.
                            deserialized.WebServiceOption = (WebServiceOption)GenericDataFunctions.ConvertStringToInt32(value, 0);
                            _checkedSettingsForPayload.Add("check_WebServiceOption");
                            break;
                        // PIN 2 (AES)
                        case "32":
                            // PIN2 keeps the key 32 value and PIN is overwritten with it; a key 9
                            // appearing later would overwrite PIN again.
                            deserialized.PIN2 = AESCrypt.Decrypt(value);
                            deserialized.PIN = deserialized.PIN2;
                            _checkedSettingsForPayload.Add("check_PIN");
                            break;
                        // Actual Quantity Field
                        case "33":
                            deserialized.ActualPriceQuantityField = value;
                            _checkedSettingsForPayload.Add("check_ActualPriceQuantityField");
                            break;
                        // Retail Quantity Field
                        case "34":
                            deserialized.RetailPriceQuantityField = value;
                            _checkedSettingsForPayload.Add("check_RetailPriceQuantityField");
                            break;
                        // Currency Symbol
                        case "35":
                            deserialized.CurrencySymbol = value;
                            _checkedSettingsForPayload.Add("check_CurrencySymbol");
                            break;
                        // Protocol
                        case "36":
                            deserialized.Protocol = value;
                            _checkedSettingsForPayload.Add("check_Protocol");
                            break;
                        // Custom Headers
                        case "37":
                            // The value is itself JSON text for a list of CustomHeaderEntry and is
                            // parsed a second time; malformed text throws and makes the whole
                            // payload return null.
                            deserialized.RequestCustomHeader = JsonConvert.DeserializeObject<List<CustomHeaderEntry>>(value);
                            break;
                        // Custom User Agent
                        case "38":
                            deserialized.CustomUserAgent = value;
                            _checkedSettingsForPayload.Add("check_CustomUserAgent");
                            break;
                        // DNS1
                        case "39":
                            // DNS1 and DNS2 both add check_DNS, so a payload with both keys lists
                            // that name twice.
                            deserialized.DNS1 = value;
                            _checkedSettingsForPayload.Add("check_DNS");
                            break;
                        // DNS2
                        case "40":
                            deserialized.DNS2 = value;
                            _checkedSettingsForPayload.Add("check_DNS");
                            break;
                        // SetAppAsLauncher
                        case "41":
                            deserialized.SetAppAsLauncher = GenericDataFunctions.ConvertStringToBool(value, false);
                            _checkedSettingsForPayload.Add("check_SetAppAsLauncher");
                            break;
                        // PrintWidth
                        case "42":
                            deserialized.PrintWidth = GenericDataFunctions.ConvertStringToInt32(value, 58);
                            _checkedSettingsForPayload.Add("check_PrintWidth");
                            break;
                        // Actual Unit
                        case "43":
                            deserialized.ActualPriceUnitField = value;
                            _checkedSettingsForPayload.Add("check_ActualPriceUnitField");
                            break;
                        // Retail Unit
                        case "44":
                            deserialized.RetailPriceUnitField = value;
                            _checkedSettingsForPayload.Add("check_RetailPriceUnitField");
                            break;
                    }
                }
            }
            catch (Exception)
            {

                // Any exception, such as bad JSON, a malformed header list or anything thrown by
                // the conversion and decryption helpers, discards the whole object and returns
                // null.
                deserialized = null;
            }

            return deserialized;
        }

        /// <summary>
        /// Builds the slideshow list and the two special images from the extracted VALBERIO_Slideshow
        /// folder. This needs _workingDeviceConfig to be set first, because it reads the
        /// scan-for-price flag and the video index URL.
        /// </summary>
        private void SetupSlideshowMedia()
        {
            // Everything sits in one try, so an exception part way through leaves
            // slideshowMediaList with only the items added so far; the error is logged, not
            // rethrown.
            try
            {
                // Always setup the slideshow items
                AppConfig.slideshowMediaList = new List<MediaObj>();
                MediaObj mediaObj = null;

                // The slideshow folder inside the extraction folder; every file name taken from an
                // index file is resolved against it.
                string configPath = new StringBuilder().Append(AppConfig.tempPath).Append("VALBERIO_Slideshow\\").ToString();

                string[] files = null;

                // MEDIA TYPES
                const int image = 1;
                // Type codes for index lines: ordinary slide, scan-for-price image, product
                // background image. type is declared outside the loop, so its value carries over
                // from one line to the next.
                const int scanForPriceImage = 2;
                const int productBackcolorImage = 3;
                int type = 0;

                // Check if the directory containing media files exists
                if (Directory.Exists(configPath))
                {
                    // Get all the media files in the slideshow folder
                    files = Directory.GetFiles(configPath);
                    // The whole media setup, including the video index below, is skipped when the
                    // folder is missing or empty, which leaves an empty list.
                    if (files != null && files.Length > 0)
                    {
                        // Setup configuration defined slideshow files...
                        string indexPath = new StringBuilder().Append(configPath).Append("ss_index.txt").ToString();
                        // With ss_index.txt the index decides which files are used, their order
                        // and their durations; without it every file in the folder is listed in
                        // the order Directory.GetFiles returns them.
                        if (File.Exists(indexPath))
                        {
                            // Read the files names/order from the index text file
                            string indexText = File.ReadAllText(indexPath);
                            string filePathFromIndex = null;

                            if (!String.IsNullOrEmpty(indexText))
                            {
                                // Parse out the lines in between the carriage returns
                                string[] lines = indexText.Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);

                                // Define the default image display time in milliseconds
                                int duration = 0;

                                // Set the default file name
                                string fileName = null;

                                // Loop through the parsed out lines and setup the media items...
                                foreach (string line in lines)
                                {
                                    // Splitting on \r leaves a leading \n on every line after the
                                    // first in a CRLF file, and it is dropped here. Example:
                                    // "a.jpg,10\r\nb.png" gives "a.jpg,10" and "\nb.png", and the
                                    // second becomes b.png.
                                    if (line.StartsWith("\n"))
                                    {
                                        fileName = line.Substring(1);
                                    }
                                    else
                                    {
                                        fileName = line;
                                    }

                                    // Setup scan for price and product backcolor settings...
                                    if (_workingDeviceConfig.ScanForPriceImageEnabled == true)
                                    {
                                        // Videos
                                        if (fileName.ToLower().EndsWith(".mp4") || fileName.ToLower().EndsWith(".wmv"))
                                        {
                                            // In this branch videos are tested first, so a .mp4 or
                                            // .wmv is an ordinary slide even if its name contains
                                            // one of the reserved words.
                                            type = image;
                                        }
                                        // Not a system file; denote its a normal image
                                        else if (fileName.ToLower().IndexOf("scan_for_price") == -1 &&
                                           fileName.ToLower().IndexOf("scan-for-price") == -1 &&
                                           fileName.ToLower().IndexOf("product_backcolor") == -1 &&
                                           fileName.ToLower().IndexOf("video-slide.png") == -1 &&
                                           fileName.ToLower().IndexOf("error_icon.jpg") == -1)
                                        {
                                            // Case-insensitive substring tests. A name containing
                                            // none of the reserved words, such as promo1.jpg, is
                                            // an ordinary slide; scan_for_price.png or
                                            // Scan-For-Price.jpg become the scan image, and
                                            // product_backcolor.png becomes the background image.
                                            type = image;
                                        }
                                        // Scan for Price image
                                        else if (fileName.ToLower().IndexOf("scan_for_price") != -1 || fileName.ToLower().IndexOf("scan-for-price") != -1)
                                        {
                                            type = scanForPriceImage;
                                        }
                                        // Product backcolor image
                                        else if (fileName.ToLower().IndexOf("product_backcolor") != -1)
                                        {
                                            type = productBackcolorImage;
                                        }
                                    }
                                    else
                                    {
                                        // Not a system file; denote its a normal image
                                        if (fileName.ToLower().IndexOf("product_backcolor") == -1 &&
                                           fileName.ToLower().IndexOf("video-slide.png") == -1 &&
                                           fileName.ToLower().IndexOf("error_icon.jpg") == -1)
                                        {
                                            // With the scan image disabled, scan_for_price names
                                            // are not reserved here, so such a file becomes an
                                            // ordinary slide.
                                            type = image;
                                        }
                                        // Product backcolor image
                                        else if (fileName.ToLower().IndexOf("product_backcolor") != -1)
                                        {
                                            type = productBackcolorImage;
                                        }
                                    }

                                    switch (type)
                                    {
                                        // Image
                                        case image:
                                            // Check if we have a display time with the filename
                                            if (fileName.IndexOf(',') != -1)
                                            {
                                                // Store the time interval then remove it off the string
                                                string[] split = fileName.Split(new char[] { ',' });
                                                try
                                                {
                                                    // The part after the first comma is seconds,
                                                    // converted to milliseconds: "a.jpg, 10" gives
                                                    // 10000. Zero or text that is not a number falls
                                                    // back to 6000, the same as a line with no comma;
                                                    // anything after a second comma is ignored.
                                                    duration = Int32.Parse(split[1].Trim());
                                                    duration *= 1000;

                                                    // Set a default if for some reason the duration was set to 0
                                                    if (duration == 0)
                                                    {
                                                        duration = 6000;
                                                    }
                                                }
                                                catch
                                                {
                                                    duration = 6000;
                                                }

                                                // Remove the duration for proper file use
                                                fileName = split[0];
                                            }
                                            else
                                            {
                                                duration = 6000;
                                            }

                                            // Get the full filepath of the media file
                                            filePathFromIndex = new StringBuilder().Append(configPath).Append(fileName).ToString();

                                            // Only add the media object if the physical file exists...
                                            if (!File.Exists(filePathFromIndex))
                                            {
                                                // break leaves the switch and skips this line when
                                                // its file is absent; the loop moves on to the next
                                                // index line.
                                                break;
                                            }
                                            mediaObj = new MediaObj()
                                            {
                                                duration = duration,
                                                mediaPath = filePathFromIndex,
                                            };

                                            // mediaType is set from the extension; any other
                                            // extension leaves it unassigned by this code.
                                            if (filePathFromIndex.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) || filePathFromIndex.EndsWith(".jpeg", StringComparison.CurrentCultureIgnoreCase) ||
                                                filePathFromIndex.EndsWith(".bmp", StringComparison.CurrentCultureIgnoreCase) || filePathFromIndex.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                mediaObj.mediaType = MediaType.Image;
                                            }
                                            else if (filePathFromIndex.EndsWith(".wmv", StringComparison.CurrentCultureIgnoreCase) || filePathFromIndex.EndsWith(".mp4", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                mediaObj.mediaType = MediaType.Video;
                                            }
                                            AppConfig.slideshowMediaList.Add(mediaObj);
                                            mediaObj = null;
                                            break;
                                        // ScanForPrice
                                        case scanForPriceImage:
                                            filePathFromIndex = new StringBuilder().Append(configPath).Append(fileName).ToString();
                                            // The scan image must be an existing jpg, jpeg, bmp or
                                            // png file. If several lines qualify, the last one
                                            // wins, and unlike slides it gets no duration.
                                            if ((!filePathFromIndex.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) && !filePathFromIndex.EndsWith(".jpeg", StringComparison.CurrentCultureIgnoreCase) &&
                                                !filePathFromIndex.EndsWith(".bmp", StringComparison.CurrentCultureIgnoreCase) && !filePathFromIndex.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase)) || !File.Exists(filePathFromIndex))
                                            {
                                                break;
                                            }

                                            AppConfig.scanForPriceImage = new MediaObj()
                                            {
                                                mediaPath = filePathFromIndex,
                                                mediaType = MediaType.Image
                                            };
                                            break;
                                        // Product Backcolor
                                        case productBackcolorImage:
                                            filePathFromIndex = new StringBuilder().Append(configPath).Append(fileName).ToString();
                                            // Same rules as the scan image: an image extension and
                                            // an existing file, with the last match winning; the
                                            // result goes to AppConfig.productBackColorImage.
                                            if (filePathFromIndex.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) || filePathFromIndex.EndsWith(".jpeg", StringComparison.CurrentCultureIgnoreCase) ||
                                                filePathFromIndex.EndsWith(".bmp", StringComparison.CurrentCultureIgnoreCase) || filePathFromIndex.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                if (File.Exists(filePathFromIndex))
                                                {
                                                    AppConfig.productBackColorImage = new MediaObj()
                                                    {
                                                        mediaPath = filePathFromIndex,
                                                        mediaType = MediaType.Image
                                                    };
                                                }
                                            }
                                            break;
                                    }

                                }
                            }
                        }
                        // No index, render all files in the directory
                        else
                        {
                            // Without an index every file gets duration 0, including any non-media
                            // file such as a video index text file, whose mediaType is left
                            // unassigned.
                            int allFilesDisplayTime = 0;
                            if (Directory.Exists(configPath))
                            {
                                foreach (string file in files)
                                {
                                    mediaObj = new MediaObj()
                                    {
                                        duration = allFilesDisplayTime,
                                        mediaPath = file,
                                    };

                                    if (file.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) || file.EndsWith(".jpeg", StringComparison.CurrentCultureIgnoreCase) ||
                                        file.EndsWith(".bmp", StringComparison.CurrentCultureIgnoreCase) || file.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        mediaObj.mediaType = MediaType.Image;
                                    }
                                    else if (file.EndsWith(".wmv", StringComparison.CurrentCultureIgnoreCase) || file.EndsWith(".mp4", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        mediaObj.mediaType = MediaType.Video;
                                    }

                                    AppConfig.slideshowMediaList.Add(mediaObj);
                                    mediaObj = null;
                                }
                            }
                        }

                        // If the video index url is specified we need to parse out the file
                        string videoIndexPath = null;
                        string videoIndexFile = null;

                        // Setup Slideshow Video Index file objects
                        if (!String.IsNullOrEmpty(_workingDeviceConfig.SlideshowVideoIndexUrl))
                        {
                            int index = _workingDeviceConfig.SlideshowVideoIndexUrl.LastIndexOf("/");
                            videoIndexFile = _workingDeviceConfig.SlideshowVideoIndexUrl.Substring(index + 1, _workingDeviceConfig.SlideshowVideoIndexUrl.Length - (index + 1));
                            videoIndexPath = new StringBuilder().Append(configPath).Append(videoIndexFile).ToString();
                            // Video entries are appended after the slides from ss_index.txt or
                            // from the folder listing; this block runs whether or not ss_index.txt
                            // exists.
                            if (File.Exists(videoIndexPath))
                            {
                                // Read the files names/order from the index text file
                                string indexText = File.ReadAllText(videoIndexPath);
                                string filePathFromIndex = null;

                                if (!String.IsNullOrEmpty(indexText))
                                {
                                    // Parse out the lines in between the carriage returns
                                    string[] lines = indexText.Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);

                                    // Define the default image display time in milliseconds
                                    int duration = 0;

                                    // Set the default file name
                                    string fileName = null;

                                    // Loop through the parsed out lines and setup the media items...
                                    foreach (string line in lines)
                                    {
                                        if (line.StartsWith("\n"))
                                        {
                                            fileName = line.Substring(1);
                                        }
                                        else
                                        {
                                            fileName = line;
                                        }

                                        // Reserved names are skipped outright here, whatever the
                                        // scan-image flag says.
                                        if (fileName.ToLower().IndexOf("scan_for_price") != -1 ||
                                           fileName.ToLower().IndexOf("scan-for-price") != -1 ||
                                           fileName.ToLower().IndexOf("product_backcolor") != -1 ||
                                           fileName.ToLower().IndexOf("video-slide.png") != -1 ||
                                           fileName.ToLower().IndexOf("error_icon.jpg") != -1)
                                        {
                                            
                                        }
                                        else
                                        {
                                            // Check if we have a display time with the filename
                                            if (fileName.IndexOf(',') != -1)
                                            {
                                                // Store the time interval then remove it off the string
                                                string[] split = fileName.Split(new char[] { ',' });
                                                try
                                                {
                                                    duration = Int32.Parse(split[1].Trim());
                                                    duration *= 1000;

                                                    // Set a default if for some reason the duration was set to 0
                                                    if (duration == 0)
                                                    {
                                                        duration = 6000;
                                                    }
                                                }
                                                catch
                                                {
                                                    duration = 6000;
                                                }

                                                // Remove the duration for proper file use
                                                fileName = split[0];
                                            }
                                            else
                                            {
                                                duration = 6000;
                                            }

                                            // Get the full filepath of the media file
                                            filePathFromIndex = new StringBuilder().Append(configPath).Append(fileName).ToString();

                                            // Only add the media object if the physical file exists...
                                            if (!File.Exists(filePathFromIndex))
                                            {
                                                // continue goes straight to the next index line when
                                                // the listed file is absent.
                                                continue;
                                            }

                                            mediaObj = new MediaObj()
                                            {
                                                duration = duration,
                                                mediaPath = filePathFromIndex,
                                            };

                                            // Only .wmv and .mp4 entries are kept from the video
                                            // index; images listed in it are dropped.
                                            if (filePathFromIndex.EndsWith(".wmv", StringComparison.CurrentCultureIgnoreCase) || filePathFromIndex.EndsWith(".mp4", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                mediaObj.mediaType = MediaType.Video;
                                                AppConfig.slideshowMediaList.Add(mediaObj);
                                            }
                                            mediaObj = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppConfig.LogException(ex, "SetupSlideshowMedia()");
            }
        }

        /// <summary>
        /// Shows the start panel over a dimming overlay, fading both in from opacity 0. It can be
        /// called from any thread, and the overlay is created on the first call and reused after
        /// that.
        /// </summary>
        private void ShowSelectStartup()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // Called from the loader thread, it re-enters itself through the dispatcher;
                // Invoke waits until the UI work is done.
                this.Dispatcher.Invoke((Action)(() => 
                {
                    ShowSelectStartup();
                }));
                return;
            }

            if (_blackOut == null)
            {
                _blackOut = new Grid();
                // An alpha of 191 out of 255 gives roughly 75 percent black.
                _blackOut.Background = new SolidColorBrush(Color.FromArgb(191, 0, 0, 0));
                _blackOut.Height = Double.NaN;
                _blackOut.Width = Double.NaN;
                _blackOut.HorizontalAlignment = HorizontalAlignment.Stretch;
                _blackOut.VerticalAlignment = VerticalAlignment.Stretch;
                _blackOut.Margin = new Thickness(0);

                // A click on the overlay, which means anywhere outside the panel, dismisses the
                // start options.
                _blackOut.PreviewMouseUp += _blackOut_PreviewMouseUp;

                // Inserting at the panel's index puts the overlay directly beneath the panel in
                // z-order, so clicks on the panel reach the panel and clicks elsewhere reach the
                // overlay.
                int index = grid_Main.Children.IndexOf(_loadSettingsGrid);
                grid_Main.Children.Insert(index, _blackOut);
            }

            _loadSettingsGrid.Opacity = 0;
            // Hit testing is turned back on here because HideSelectStartup turns it off for both.
            _loadSettingsGrid.IsHitTestVisible = true;
            _blackOut.IsHitTestVisible = true;
            _blackOut.Opacity = 0;

            FadeInStartUpOptions();
        }

        /// <summary>
        /// Turns off hit testing at once, so clicks pass through during the 0.25-second fade-out,
        /// then fades the panel and any overlay out; the panel itself stays in the tree.
        /// </summary>
        private void HideSelectStartup()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    HideSelectStartup();
                }));
                return;
            }

            if (_blackOut != null)
            {
                _blackOut.IsHitTestVisible = false;
            }
            _loadSettingsGrid.IsHitTestVisible = false;

            FadeOutStartUpOptions();
        }

        #endregion

        #region UI functions

        /// <summary>
        /// Setup UI attributes with device configuration file
        /// </summary>
        private void Setup()
        {
            // Order matters: the pages must exist before ShowSettings makes the price check page
            // visible. Each helper called here marshals itself, so Setup can run from the loader
            // thread.
            SetupUI();
            HideLoading();
            ShowMenu();

            // Setup Price Check tab on initial load
            ShowSettings("tbx_PriceCheck");
            // Recorded so that the first menu click knows which page to hide and which highlight
            // to clear.
            _selectedSettings = "tbx_PriceCheck";

            // The price check menu item gets the same translucent highlight that a click would
            // give it.
            Dispatcher.Invoke((Action)(() =>
            {
                tbx_PriceCheck.Background = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            }));

            // From now on, loads ask for confirmation and call RemoveUI first.
            _initialLoad = false;
        }

        /// <summary>
        /// Creates a fresh instance of each settings page and adds it to the panels, so calling it
        /// twice without RemoveUI would leave two sets. The price check page starts visible at
        /// opacity 0 so ShowSettings can fade it in; the others start collapsed and ignore input.
        /// </summary>
        private void SetupUI()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    SetupUI();
                }));
                return;
            }


            lbl_Version.Content = AppConfig.version;

            // Price Check
            _priceCheck = new Settings.PriceCheck();
            _priceCheck.Margin = new Thickness(0, 0, 0, 0);
            _priceCheck.Opacity = 0;
            _priceCheck.IsHitTestVisible = true;
            stack_Settings.Children.Add(_priceCheck);

            // Device
            _deviceStore = new Settings.DeviceAndStore();
            // Only the device page is given a Name among the pages created here.
            _deviceStore.Name = "DeviceAndStore";
            _deviceStore.Margin = new Thickness(0, 0, 0, 0);
            _deviceStore.Visibility = Visibility.Collapsed;
            _deviceStore.IsHitTestVisible = false;
            stack_Settings.Children.Add(_deviceStore);

            // Graphics
            _graphics = new Settings.Graphics();
            _graphics.Margin = new Thickness(0, 0, 0, 0);
            _graphics.Opacity = 0;
            _graphics.Visibility = Visibility.Collapsed;
            _graphics.IsHitTestVisible = false;
            stack_Settings.Children.Add(_graphics);

            // View Media (Root Grid)
            _viewMedia = new ViewMedia();
            _viewMedia.Margin = new Thickness(0, 0, 0, 0);
            _viewMedia.Opacity = 0;
            _viewMedia.Visibility = Visibility.Collapsed;
            grid_Settings.Children.Add(_viewMedia);

            // Misc
            _misc = new Settings.Miscellaneous();
            _misc.Margin = new Thickness(0, 0, 0, 0);
            _misc.Opacity = 0;
            _misc.Visibility = Visibility.Collapsed;
            _misc.IsHitTestVisible = false;
            stack_Settings.Children.Add(_misc);

            // Output
            _output = new Settings.Output();
            _output.Margin = new Thickness(0, 0, 0, 0);
            _output.Opacity = 0;
            _output.Visibility = Visibility.Collapsed;
            _output.IsHitTestVisible = false;
            stack_Settings.Children.Add(_output);
        }

        /// <summary>
        /// Remove entire form/cached memory
        /// </summary>
        private void RemoveUI()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    RemoveUI();
                }));
                return;
            }

            // Price Check
            if (_priceCheck != null)
            {
                // The null checks let this run before any page exists, or twice in a row.
                stack_Settings.Children.Remove(_priceCheck);
                _priceCheck = null;
            }

            // Device
            if (_deviceStore != null)
            {
                stack_Settings.Children.Remove(_deviceStore);
                _deviceStore = null;
            }

            // Graphics
            if (_graphics != null)
            {
                stack_Settings.Children.Remove(_graphics);
                _graphics = null;
            }

            // View Media (Root Grid)
            if (_viewMedia != null)
            {
                grid_Settings.Children.Remove(_viewMedia);
                _viewMedia = null;
            }
            
            // Misc
            if (_misc != null)
            {
                stack_Settings.Children.Remove(_misc);
                _misc = null;
            }

            // Output
            if (_output != null)
            {
                stack_Settings.Children.Remove(_output);
                _output = null;
            }

            // Media of the previous payload
            AppConfig.slideshowMediaList = new List<MediaObj>();
            // The special images are cleared here because SetupSlideshowMedia only assigns them
            // when a payload has a matching file, so an old image would otherwise carry over into
            // the next load.
            AppConfig.scanForPriceImage = null;
            AppConfig.productBackColorImage = null;
        }

        /// <summary>
        /// Ensure both _originalDeviceConfig and _workingDeviceConfig objects refer to the same underlying value
        /// so future changes don't refer or share the same reference (which they would without this sync function)
        /// </summary>
        private void SyncUpConfigObjects()
        {
            // Only members that Newtonsoft.Json serializes are carried over; anything it skips
            // comes back in the copy with DeviceConfig's own initial value.
            string serialized = JsonConvert.SerializeObject(_workingDeviceConfig);
            _originalDeviceConfig = JsonConvert.DeserializeObject<DeviceConfig>(serialized);
        }

        #endregion

        #region Animations

        /// <summary>
        /// Makes the working overlay visible and fades it from 0 to 1 over half a second; it can be
        /// called from any thread.
        /// </summary>
        private void ShowLoading()
        {
            if (!grid_Working.Dispatcher.CheckAccess())
            {
                grid_Working.Dispatcher.Invoke((Action)(() =>
                {
                    ShowLoading();
                }));
                return;
            }

            if (grid_Working.Visibility != Visibility.Visible)
            {
                grid_Working.Visibility = Visibility.Visible;
            }

            Storyboard sb = new Storyboard();
            sb.Name = "ShowLoading";
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            DoubleAnimation an = new DoubleAnimation(0, 1, sb.Duration);
            an.DecelerationRatio = 0.2;

            sb.Children.Add(an);
            Storyboard.SetTarget(an, grid_Working);
            Storyboard.SetTargetProperty(an, new PropertyPath(Grid.OpacityProperty));
            sb.Begin();
        }

        private void HideLoading()
        {
            if (!grid_Working.Dispatcher.CheckAccess())
            {
                grid_Working.Dispatcher.Invoke((Action)(() =>
                {
                    HideLoading();
                }));
                return;
            }

            // Input is blocked before the fade starts. The grid stays Visible, and once done the
            // storyboard holds it at opacity 0 through its default fill behavior.
            grid_Working.IsHitTestVisible = false;

            Storyboard sb = new Storyboard();
            sb.Name = "HideLoading";
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            DoubleAnimation an = new DoubleAnimation(1, 0, sb.Duration);
            an.DecelerationRatio = 0.2;

            sb.Children.Add(an);
            Storyboard.SetTarget(an, grid_Working);
            Storyboard.SetTargetProperty(an, new PropertyPath(Grid.OpacityProperty));
            sb.Begin();
        }

        /// <summary>
        /// Grows the loading text from 24 to 32 points over one second. Its Completed handler
        /// starts ShrinkLoading, whose handler starts this again, which gives a continuous pulse;
        /// the storyboard Name is how Sb_Completed tells the two apart.
        /// </summary>
        private void EnlargeLoading()
        {
            Storyboard sb = new Storyboard();
            sb.Name = "EnlargeLoading";
            sb.Duration = new Duration(TimeSpan.FromSeconds(1.0));
            DoubleAnimation an = new DoubleAnimation(24, 32, sb.Duration);
            an.DecelerationRatio = 0.2;

            sb.Children.Add(an);
            Storyboard.SetTarget(an, tbx_Loading);
            Storyboard.SetTargetProperty(an, new PropertyPath(TextBox.FontSizeProperty));
            sb.Completed -= Sb_Completed;
            sb.Completed += Sb_Completed;
            sb.Begin();
        }

        /// <summary>
        /// Mirror of EnlargeLoading, going from 32 back to 24 points over one second.
        /// </summary>
        private void ShrinkLoading()
        {
            Storyboard sb = new Storyboard();
            sb.Name = "ShrinkLoading";
            sb.Duration = new Duration(TimeSpan.FromSeconds(1.0));
            DoubleAnimation an = new DoubleAnimation(32, 24, sb.Duration);
            an.DecelerationRatio = 0.2;

            sb.Children.Add(an);
            Storyboard.SetTarget(an, tbx_Loading);
            Storyboard.SetTargetProperty(an, new PropertyPath(TextBox.FontSizeProperty));
            sb.Completed -= Sb_Completed;
            sb.Completed += Sb_Completed;
            sb.Begin();
        }

        /// <summary>
        /// sender is the storyboard's clock group, whose Timeline.Name is EnlargeLoading or
        /// ShrinkLoading. The pulse continues only while tbx_Loading is not collapsed, so
        /// collapsing it ends the pulse at the next completion.
        /// </summary>
        private void Sb_Completed(object sender, EventArgs e)
        {
            if (tbx_Loading.Visibility != Visibility.Collapsed)
            {
                ClockGroup cg = sender as ClockGroup;

                if (cg.Timeline.Name == "EnlargeLoading")
                {
                    ShrinkLoading();
                }
                else
                {
                    EnlargeLoading();
                }
            }
        }

        /// <summary>
        /// Fades the panel and the overlay together from 0 to 1 in 0.25 seconds; _blackOut must
        /// already exist, which ShowSelectStartup makes sure of.
        /// </summary>
        private void FadeInStartUpOptions()
        {
            Storyboard sb = new Storyboard();
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            DoubleAnimation an = new DoubleAnimation(0, 1, sb.Duration);
            sb.Children.Add(an);
            Storyboard.SetTarget(an, _loadSettingsGrid);
            Storyboard.SetTargetProperty(an, new PropertyPath(UIElement.OpacityProperty));


            DoubleAnimation an2 = new DoubleAnimation(0, 1, sb.Duration);
            sb.Children.Add(an2);
            Storyboard.SetTarget(an2, _blackOut);
            Storyboard.SetTargetProperty(an2, new PropertyPath(UIElement.OpacityProperty));

            sb.Begin();
        }

        private void FadeOutStartUpOptions()
        {
            Storyboard sb = new Storyboard();
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            // Starts from the current opacity, so interrupting a half-finished fade-in does not
            // jump to full first.
            DoubleAnimation an = new DoubleAnimation(_loadSettingsGrid.Opacity, 0, sb.Duration);
            sb.Children.Add(an);
            Storyboard.SetTarget(an, _loadSettingsGrid);
            Storyboard.SetTargetProperty(an, new PropertyPath(UIElement.OpacityProperty));

            // The overlay is null until ShowSelectStartup first runs, as when the user picks an
            // option from the very first panel.
            if (_blackOut != null)
            {
                DoubleAnimation an2 = new DoubleAnimation(_blackOut.Opacity, 0, sb.Duration);
                sb.Children.Add(an2);
                Storyboard.SetTarget(an2, _blackOut);
                Storyboard.SetTargetProperty(an2, new PropertyPath(UIElement.OpacityProperty));
            }

            sb.Begin();
        }

        /// <summary>
        /// Slides the menu in by animating its left margin to 0. The ThicknessAnimation has no From
        /// value, so it starts from the negative margin set in SetupStartOptions.
        /// </summary>
        private void ShowMenu()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    ShowMenu();
                }));
                return;
            }

            grid_Menu.Visibility = Visibility.Visible;
            Storyboard sb = new Storyboard();
            sb.Name = "ShowMenu";
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            ThicknessAnimation an = new ThicknessAnimation(new Thickness(0, 0, 0, 0), sb.Duration);
            an.DecelerationRatio = 0.2;

            sb.Children.Add(an);
            Storyboard.SetTarget(an, grid_Menu);
            Storyboard.SetTargetProperty(an, new PropertyPath(Grid.MarginProperty));
            sb.Begin();
        }

        /// <summary>
        /// Reverse of ShowMenu, animating the left margin back to minus the menu width. It does not
        /// marshal itself, so it has to be called on the UI thread.
        /// </summary>
        private void HideMenu()
        {
            Storyboard sb = new Storyboard();
            sb.Name = "HideMenu";
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            ThicknessAnimation an = new ThicknessAnimation(new Thickness(grid_Menu.Width * -1, 0, 0, 0), sb.Duration);
            an.DecelerationRatio = 0.2;

            sb.Children.Add(an);
            Storyboard.SetTarget(an, grid_Menu);
            Storyboard.SetTargetProperty(an, new PropertyPath(Grid.MarginProperty));
            sb.Begin();
        }

        /// <summary>
        /// Makes the page for a menu item name visible and able to take input, then fades it in
        /// from 0 over 0.75 seconds. A name with no case here leaves everything unchanged and
        /// starts no animation.
        /// </summary>
        private void ShowSettings(string settingsName)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    ShowSettings(settingsName);
                }));
                return;
            }

            // setupStory stops the storyboard from starting when no target was set.
            bool setupStory = false;

            Storyboard sb = new Storyboard();
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.75));
            DoubleAnimation an = new DoubleAnimation(0, 1, sb.Duration);
            sb.Children.Add(an);

            switch (settingsName)
            {
                // Device and Store
                case "tbx_Device":
                    _deviceStore.Visibility = Visibility.Visible;
                    Storyboard.SetTarget(an, _deviceStore);
                    setupStory = true;
                    _deviceStore.IsHitTestVisible = true;
                    break;
                // Price Check
                case "tbx_PriceCheck":
                    _priceCheck.Visibility = Visibility.Visible;
                    Storyboard.SetTarget(an, _priceCheck);
                    setupStory = true;
                    _priceCheck.IsHitTestVisible = true;
                    break;
                // Graphics
                case "tbx_Graphics":
                    _graphics.Visibility = Visibility.Visible;
                    Storyboard.SetTarget(an, _graphics);
                    setupStory = true;
                    _graphics.IsHitTestVisible = true;
                    break;
                // Output
                case "tbx_Output":
                    _output.Visibility = Visibility.Visible;
                    Storyboard.SetTarget(an, _output);
                    setupStory = true;
                    _output.IsHitTestVisible = true;
                    break;
            }

            if (setupStory == true)
            {
                Storyboard.SetTargetProperty(an, new PropertyPath(UIElement.OpacityProperty));
                sb.Begin();
            }
        }

        /// <summary>
        /// Collapses a page at once, with no fade. Its opacity stays at its last value, which
        /// ShowSettings resets by animating from 0.
        /// </summary>
        private void HideSettings(string settingsName)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    HideSettings(settingsName);
                }));
                return;
            }

            switch (settingsName)
            {
                case "tbx_Device":
                    _deviceStore.Visibility = Visibility.Collapsed;
                    _deviceStore.IsHitTestVisible = false;
                    break;
                case "tbx_PriceCheck":
                    _priceCheck.Visibility = Visibility.Collapsed;
                    _priceCheck.IsHitTestVisible = false;
                    break;
                case "tbx_Graphics":
                    _graphics.Visibility = Visibility.Collapsed;
                    _graphics.IsHitTestVisible = false;
                    break;
                case "tbx_Output":
                    _output.Visibility = Visibility.Collapsed;
                    _output.IsHitTestVisible = false;
                    break;
            }
        }

        #region View preview

        /// <summary>
        /// Reveals the preview area and displays selected img or video media...
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="type"></param>
        public void ShowPreview(string filePath, MediaType type)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    ShowPreview(filePath, type);
                }));
                return;
            }

            // The media is loaded before the fade starts. _viewMedia is null before Setup and
            // after RemoveUI, so this is only usable while the pages exist.
            _viewMedia.ShowMedia(filePath, type);
            _viewMedia.Visibility = Visibility.Visible;

            Storyboard sb = new Storyboard();
            sb.Name = "ShowPreview";
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            DoubleAnimation an = new DoubleAnimation(0, 1, sb.Duration);
            an.DecelerationRatio = 0.2;

            sb.Children.Add(an);
            Storyboard.SetTarget(an, _viewMedia);
            Storyboard.SetTargetProperty(an, new PropertyPath(UIElement.OpacityProperty));
            sb.Begin();
        }

        public void HidePreview()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    HidePreview();
                }));
                return;
            }
            Storyboard sb = new Storyboard();
            sb.Name = "HidePreview";
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            // The Completed handler collapses the control once the fade ends; each call attaches
            // it to a new storyboard.
            sb.Completed += HidePreview_Completed;
            DoubleAnimation an = new DoubleAnimation(1, 0, sb.Duration);
            an.DecelerationRatio = 0.2;

            sb.Children.Add(an);
            Storyboard.SetTarget(an, _viewMedia);
            Storyboard.SetTargetProperty(an, new PropertyPath(UIElement.OpacityProperty));
            sb.Begin();
        }

        /// <summary>
        /// Runs after the 0.25-second fade-out; collapsing the control stops the transparent
        /// preview from catching clicks over the settings pages.
        /// </summary>
        private void HidePreview_Completed(object sender, EventArgs e)
        {
            _viewMedia.Visibility = Visibility.Collapsed;
        }

        #endregion

        #endregion

        #region Event functions

        /// <summary>
        /// Remembers which menu TextBox was pressed. e.Source is cast directly, so the handler
        /// expects the event to come from a TextBox.
        /// </summary>
        private void grid_Menu_Option_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TextBox tbx = (TextBox)e.Source;
            _mouseDownName = tbx.Name;
        }

        /// <summary>
        /// A press and release on the same item counts as a click. With tbx_PriceCheck selected,
        /// clicking tbx_Graphics highlights and fades in the graphics page, collapses the price
        /// check page, clears its highlight and records tbx_Graphics. Clicking the selected item
        /// again only replays its fade.
        /// </summary>
        private void grid_Menu_Option_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TextBox tbx = (TextBox)e.Source;
            if (tbx.Name == _mouseDownName)
            {
                //Show the selected settings control
                tbx.Background = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
                ShowSettings(tbx.Name);
                // FindName looks up the previous item by its XAML name so that its highlight can
                // be cleared.
                object control = this.FindName(_selectedSettings);
                if (control != null && tbx.Name != _selectedSettings)
                {
                    HideSettings(_selectedSettings);
                    ((TextBox)control).Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                }

                _selectedSettings = tbx.Name;
            }
            _mouseDownName = null;
        }

        /// <summary>
        /// Reopens the start options only for a full click on the item recorded at mouse down; the
        /// current settings stay until a new load is confirmed.
        /// </summary>
        private void tbx_Load_Config_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TextBox tbx = (TextBox)e.Source;
            if (tbx.Name == _mouseDownName)
            {
                ShowSelectStartup();
            }
            _mouseDownName = null;
        }

        /// <summary>
        /// Dismisses the start options when the dimmed area around the panel is clicked.
        /// </summary>
        private void _blackOut_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HideSelectStartup();
        }

        /// <summary>
        /// Reset Button on Mouse Entering control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as Button).BorderBrush = _blackBrush;
            (sender as Button).BorderThickness = new Thickness(2);
        }

        /// <summary>
        /// Reset Button on Mouse Leaving control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as Button).BorderThickness = new Thickness(0);
            (sender as Button).BorderBrush = null;
        }

        /// <summary>
        /// Reset Setting Button
        /// </summary>
        private void Btn_ResetForm_Click(object sender, RoutedEventArgs e)
        {
            // Only reopens the start panel; nothing is cleared until the user picks a file or
            // defaults and confirms.
            ShowSelectStartup();
        }
        #endregion
        /// <summary>
        /// Shared brush for button hover borders; as a field initializer it is assigned before the
        /// constructor body runs.
        /// </summary>
        public SolidColorBrush _blackBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
    }
}
