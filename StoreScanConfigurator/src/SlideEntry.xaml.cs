/*
 * A row control for one slide, filled from a MediaObj. It shows the file name and a duration in
 * seconds. For videos it reads that duration from the file itself and locks the field. Its
 * handlers pass preview and remove requests to MainWindow._this using values kept in the clicked
 * element's Tag, and tint the row while the mouse is held down. UpdateFileName points both
 * _fileInfo and the MediaObj at a copy of the file whose name has no spaces.
 */
using static DataObjects;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace StoreScanConfigurator
{
    /// <summary>
    /// Interaction logic for SlideEntry.xaml
    /// </summary>
    public partial class SlideEntry : UserControl
    {
        /// <summary>
        /// This is set only when the constructor gets a non-null MediaObj, and UpdateFileName reads
        /// it without a null check.
        /// </summary>
        public FileInfo _fileInfo = null;
        public MediaObj _mediaObj = null;

        public SlideEntry(MediaObj media)
        {
            InitializeComponent();
            if (media != null)
            {
                _mediaObj = media;


                // Stored durations are in milliseconds, so 4500 shows as "4.5"; zero or a negative
                // value falls back to a 6-second default.
                if (_mediaObj.duration > 0)
                {
                    tbx_Duration.Text = (_mediaObj.duration * 0.001).ToString();
                }
                else
                {
                    tbx_Duration.Text = "6";
                }

                _fileInfo = new FileInfo(_mediaObj.mediaPath);
                tbx_MediaFile.Text = _fileInfo.Name;
                if(_mediaObj.mediaType == MediaType.Video)
                {
                    // For videos, the file's own length replaces the text set above, and the field
                    // is disabled so it can't be edited; the constructor waits for this polling
                    // call.
                    tbx_Duration.Text = GetVideoDuration(_mediaObj.mediaPath);
                    tbx_Duration.IsEnabled = false;
                    img_View.Source = new BitmapImage(new Uri(AppConfig.exePath + @"Resources\" + "play-icon-white.png"));
                }
            }
        }

        /// <summary>
        /// Opens the file muted and polls until its length is known, up to 200 checks 250 ms apart
        /// (about 50 s). The length is returned in seconds as text, e.g. "12.48". A length that is
        /// still unknown gives the slide's stored duration. The player is closed afterwards.
        /// </summary>
        private string GetVideoDuration(string file)
        {
            MediaPlayer ply = new MediaPlayer();
            ply.Volume = 0;
            ply.Position = new TimeSpan(0);
            ply.Open(new Uri(file));
            ply.Play();

            bool success = false;
            int count = 0;
            while (!success)
            {
                if (count == 200)
                {
                    break;
                }
                count++;
                // The check runs before the sleep, so a length that is already known still costs
                // one more 250 ms wait before the loop ends.
                success = ply.NaturalDuration.HasTimeSpan;
                System.Threading.Thread.Sleep(250);
            }
            ply.Pause();
            ply.Position = new TimeSpan(0);
            TimeSpan d = ply.NaturalDuration.HasTimeSpan ? ply.NaturalDuration.TimeSpan : TimeSpan.FromMilliseconds(_mediaObj.duration);
            string duration = d.TotalSeconds.ToString();
            ply.Close();
            ply = null;
            return duration;
        }

        /// <summary>
        /// this causes the media in question to get moved from its originally chosen position, not ideal but works.
        /// </summary>
        public void UpdateFileName()
        {
            if (File.Exists(_fileInfo.FullName))
            {
                // Only spaces are replaced, so "my clip.mp4" becomes "my_clip.mp4" in the same
                // folder; File.Copy overwrites any file already using that name, and the original
                // file stays where it was.
                string fpath = Path.Combine(_fileInfo.DirectoryName, _fileInfo.Name.Replace(" ", "_"));
                File.Copy(_fileInfo.FullName, fpath, true);
                _fileInfo = new FileInfo(fpath);
                _mediaObj.mediaPath = fpath;
            }
        }

        private void img_View_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The Image's Tag holds the media path and its type name separated by commas; the
            // first part is the path and the second is the type.
            string path = (sender as Image).Tag as string;
            string[] values = path.Split(',');
            MainWindow._this.ShowPreview(values[0], DataObjects.GetMediaTypeFromString(values[1]));
        }

        /// <summary>
        /// On focus the field turns opaque white with black text; LostFocus brings back the faint
        /// white background (alpha 25) with white text.
        /// </summary>
        private void tbx_Duration_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            (sender as TextBox).Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        }

        private void tbx_Duration_LostFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Background = new SolidColorBrush(Color.FromArgb(25, 255, 255, 255));
            (sender as TextBox).Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        }

        private void btn_RemoveSlide_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the row id that is passed to RemoveSlide.
            string rowId = (sender as Button).Tag as string;
            MainWindow._this._graphics.RemoveSlide(rowId);
        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing tints the row red at alpha 100; a release or a drop on this control
            // restores the half-transparent black (alpha 127).
            grid_Main.Background = new SolidColorBrush(Color.FromArgb(100, 181,0,0));
        }

        private void UserControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            grid_Main.Background = new SolidColorBrush(Color.FromArgb(127, 0, 0, 0));
        }

        private void UserControl_PreviewDrop(object sender, DragEventArgs e)
        {
            grid_Main.Background = new SolidColorBrush(Color.FromArgb(127, 0, 0, 0));
        }
    }
}
