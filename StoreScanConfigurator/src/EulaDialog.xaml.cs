/*
 * Shows the license text in a window and records acceptance. The constructor loads
 * resources\EULA.rtf into rtbx_Terms, and the Agree button stays disabled until the text is
 * scrolled to its end, or is enabled at once if the text fits. Agreeing closes the dialog with
 * DialogResult true and, when the don't-show box is checked, writes eula_agree.txt into
 * publicDocPath. The static EulaRegKeyExist reads that file back, so both sides must keep the same
 * layout and UTF-16 encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace StoreScanConfigurator
{
    /// <summary>
    /// Interaction logic for EulaDialog.xaml
    /// </summary>
    public partial class EulaDialog : Window
    {
        private byte[] _encBytes = new byte[] { 1, 2, 3, 4, 5, 6 };

        private static byte[] _encKey = new byte[32];

        private static byte[] _vector = new byte[] { 222, 109, 7, 28, 236, 250, 189, 185,
            123, 70, 101, 125, 132, 146, 177, 50
            };

        public EulaDialog()
        {
            InitializeComponent();
            btn_Agree.IsEnabled = false;
            // IsCancel lets Escape close the window, leaving DialogResult false.
            btn_Close.IsCancel = true;

            string plainRtf = File.ReadAllText(AppConfig.exePath + @"resources\EULA.rtf");
            using (var stream =
                new System.IO.MemoryStream(Encoding.UTF8.GetBytes(plainRtf)))
            {
                // Selecting everything first makes Load replace the box's whole content rather
                // than insert at the caret. A missing RTF file throws out of the constructor.
                rtbx_Terms.SelectAll();
                rtbx_Terms.Selection.Load(stream, DataFormats.Rtf);
            }
        }

        /// <summary>
        /// The stored file holds the cached EULA text, a blank line, then "EULA Accepted on " and a
        /// date; stripping the cached text plus "\r\n\r\n" leaves the accepted line. Returns false
        /// when the file is missing, empty or unreadable, or when its date does not parse. The date
        /// is written with DateTime.Today.ToString() and read with TryParse, both in the current
        /// culture, so a file written under another date format can read as not accepted.
        /// </summary>
        public static bool EulaRegKeyExist()
        {
            bool result = true;

            try
            {
                string file = AppConfig.publicDocPath + "eula_agree.txt";
                string cachedEula = File.ReadAllText(AppConfig.exePath + @"Resources\eula.txt");

                string text = null;
                if (File.Exists(file))
                {
                    text = File.ReadAllText(file, Encoding.Unicode);

                    if (!String.IsNullOrEmpty(text))
                    {
                        string storedEula = text.Replace(cachedEula + "\r\n\r\n", "");

                        if (storedEula.StartsWith("EULA Accepted on "))
                        {
                            string date = storedEula.Replace("EULA Accepted on ", "");

                            // try to parse date time
                            DateTime timestamp;

                            if (!DateTime.TryParse(date, out timestamp))
                            {
                                result = false;
                            }
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        private void btn_Agree_Click(object sender, RoutedEventArgs e)
        {
            // A failed write is logged inside WriteDoNotShowEulaKey and ignored here; the dialog
            // still closes as agreed.
            if (cbox_DontShow.IsChecked == true)
            {
                WriteDoNotShowEulaKey();
            }
            DialogResult = true;
        }

        private bool WriteDoNotShowEulaKey()
        {
            bool result = true;

            try
            {
                string eulaTag =
                File.ReadAllText(AppConfig.exePath + @"Resources\eula.txt") + "\r\n" +
                "\r\n" + "EULA Accepted on " + DateTime.Today.ToString();

                File.WriteAllText(AppConfig.publicDocPath + "eula_agree.txt", eulaTag, Encoding.Unicode);
            }
            catch (Exception ex)
            {
                AppConfig.LogException(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Decides once, at load, whether scrolling is needed. If the text box is taller than the
        /// scroll viewer, Agree waits for ScrollChanged; otherwise it is enabled immediately and
        /// the box stretches to fill the viewer.
        /// </summary>
        private void scroll_Eula_Loaded(object sender, RoutedEventArgs e)
        {

            // if needed to scroll for eula to apear
            if (scroll_Eula.ActualHeight < rtbx_Terms.ActualHeight)
            {
                scroll_Eula.ScrollChanged += new ScrollChangedEventHandler(scroll_Eula_ScrollChanged);
            }
            else
            {
                this.btn_Agree.IsEnabled = true;
                rtbx_Terms.VerticalAlignment = VerticalAlignment.Stretch;
            }

        }

        /// <summary>
        /// At the bottom, extent minus offset equals the viewport height: an extent of 1000,
        /// viewport of 300 and offset of 700 give 300. Once enabled, Agree is never disabled again.
        /// </summary>
        private void scroll_Eula_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            double height = e.ViewportHeight;
            double verticalScollPosition = e.VerticalOffset;
            double totalOffset = e.ExtentHeight - verticalScollPosition;

            if (totalOffset == height)
            {
                this.btn_Agree.IsEnabled = true;
            }
        }


    }
}
