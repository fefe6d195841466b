/*
 * Wraps the media_Main element with play, pause, mute and volume buttons. Play and Pause form a
 * pair, as do btn_Mute and btn_Unmute: each handler hides the clicked button and shows its
 * partner, so only the next available action is visible. _volume holds the level to restore when
 * sound is brought back, and MediaEnded rewinds the media and shows Play.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace StoreScanConfigurator
{
    /// <summary>
    /// Interaction logic for VideoPlayer.xaml
    /// </summary>
    public partial class VideoPlayer : UserControl
    {
        /// <summary>
        /// Starts at 0, so clicking btn_Mute before any unmute or volume click leaves the volume at
        /// 0.
        /// </summary>
        double _volume = 0;

        public VideoPlayer()
        {
            InitializeComponent();

            media_Main.Loaded += new RoutedEventHandler(Media_Main_Loaded);
            media_Main.MediaEnded += new RoutedEventHandler(Media_MediaEnded);
        }

        /// <summary>
        /// Puts the buttons in the playing state, the same as when the media element loads.
        /// </summary>
        public void ResetPlayerControls()
        {
            
            this.btn_Play.Visibility = Visibility.Hidden;
            this.btn_Pause.Visibility = Visibility.Visible;
        }

        private void Media_Main_Loaded(object sender, RoutedEventArgs e)
        {
            this.btn_Play.Visibility = Visibility.Hidden;
            this.btn_Pause.Visibility = Visibility.Visible;
        }

        private void Media_MediaEnded(object sender, RoutedEventArgs e)
        {
            this.btn_Pause.Visibility = Visibility.Hidden;
            this.btn_Play.Visibility = Visibility.Visible;

            // Stopping and rewinding to zero makes the next Play start from the beginning.
            media_Main.Stop();
            media_Main.Position = new TimeSpan(0);
        }

        private void btn_Play_Click(object sender, RoutedEventArgs e)
        {
            media_Main.Play();
            this.btn_Play.Visibility = Visibility.Hidden;
            this.btn_Pause.Visibility = Visibility.Visible;
        }

        private void btn_Pause_Click(object sender, RoutedEventArgs e)
        {
            media_Main.Pause();
            this.btn_Play.Visibility = Visibility.Visible;
            this.btn_Pause.Visibility = Visibility.Hidden;
        }

        private void btn_Mute_Click(object sender, RoutedEventArgs e)
        {
            media_Main.Volume = _volume;
            this.btn_Mute.Visibility = Visibility.Hidden;
            this.btn_Unmute.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Saves the current level before silencing, so btn_Mute_Click can restore it.
        /// </summary>
        private void btn_Unmute_Click(object sender, RoutedEventArgs e)
        {
            _volume = media_Main.Volume;
            media_Main.Volume = 0;
            this.btn_Mute.Visibility = Visibility.Visible;
            this.btn_Unmute.Visibility = Visibility.Hidden;
        }

        private void btn_VolumeDown_Click(object sender, RoutedEventArgs e)
        {
            // Steps by 0.1 and records the new level so a later restore uses it; 0.5 becomes 0.4.
            media_Main.Volume = media_Main.Volume - 0.1;
            _volume = media_Main.Volume;
        }

        private void btn_VolumeUp_Click(object sender, RoutedEventArgs e)
        {
            // Same as VolumeDown in the other direction; 0.5 becomes 0.6 and is saved to _volume.
            media_Main.Volume = media_Main.Volume + 0.1;
            _volume = media_Main.Volume;
        }
    }
}
