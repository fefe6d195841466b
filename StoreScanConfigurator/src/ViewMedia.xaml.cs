/*
 * A preview pane that shows one media file at a time. ShowMedia either puts an image in img_View
 * or plays a video in a VideoPlayer, and hides whichever of the two isn't used. The constructor
 * adds that player to grid_Main with a 40-pixel margin. The close label only acts when it is
 * pressed and released on itself. It then stops playback, clears both sources and asks
 * MainWindow._this to hide the pane.
 */
using static DataObjects;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace StoreScanConfigurator
{
    /// <summary>
    /// Interaction logic for ViewMedia.xaml
    /// </summary>
    public partial class ViewMedia : UserControl
    {
        public VideoPlayer _media;
        private BitmapSource _bmpSrc = null;
        /// <summary>
        /// Holds the name of the label that got the last press, so a release closes the pane only
        /// when it lands on that same label.
        /// </summary>
        private string _mouseDownEle = null;

        public ViewMedia()
        {
            InitializeComponent();
            _media = new VideoPlayer();
            _media.Margin = new Thickness(40);
            grid_Main.Children.Add(_media);
        }

        public void ShowMedia(string filepath, MediaType type)
        {
            if (File.Exists(filepath))
            {
                FileInfo fi = new FileInfo(filepath);
                lbl_FileName.Content = fi.Name;

                if (type == MediaType.Image)
                {
                    //show image
                    _bmpSrc = BitmapFrame.Create(new Uri(filepath), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    img_View.Source = _bmpSrc;
                    _media.Visibility = Visibility.Hidden;
                    img_View.Visibility = Visibility.Visible;

                }
                else if (type == MediaType.Video)
                {
                    //play video
                    _media.media_Main.Source = new Uri(filepath);
                    _media.ResetPlayerControls();
                    _media.media_Main.Play();
                    _media.Visibility = Visibility.Visible;
                    img_View.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // A missing file changes only the label; any image or video shown before stays
                // visible.
                lbl_FileName.Content = "The selected file cannot be found.";
            }
        }

        private void lbl_CloseView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Label lab = sender as Label;
            _mouseDownEle = lab.Name;
        }

        private void lbl_CloseView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Label lab = sender as Label;
            if (_mouseDownEle == lab.Name)
            {
                if (_media != null)
                {
                    _media.media_Main.Stop();
                }
                _media.media_Main.Source = null;
                img_View.Source = null;
                _bmpSrc = null;
                MainWindow._this.HidePreview();
            }
            // This is cleared on every release, so a later release without a new press does
            // nothing.
            _mouseDownEle = null;
        }
    }
}
