using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace StoreScanConfigurator
{
    /// <summary>
    /// Interaction logic for PopupBox.xaml
    /// </summary>
    public partial class PopupBox : UserControl
    {
        public PopupBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any mouse release inside the main grid, including one on the popup's content, starts the
        /// fade-out.
        /// </summary>
        private void grid_Main_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HidePopup();
        }

        public void ShowPopup()
        {
            // A new storyboard is built for each call and animates this control's Opacity from 0
            // to 1 over 0.25 s. The last 20% (0.05 s) decelerates.
            var sb = new Storyboard();
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            var fadeInAnimation = new DoubleAnimation(0, 1, sb.Duration);
            fadeInAnimation.DecelerationRatio = 0.2;
            sb.Children.Add(fadeInAnimation);
            Storyboard.SetTarget(fadeInAnimation, this);
            Storyboard.SetTargetProperty(fadeInAnimation, new PropertyPath(UIElement.OpacityProperty));
            // Hit-testing changes only when the fade ends, not when it starts.
            sb.Completed += Sb_Completed;
            sb.Begin();
        }

        /// <summary>
        /// Runs after either fade. Once the popup has faded out (Opacity below 0.02), it stops
        /// catching clicks so controls beneath it get them. After a fade-in it takes input again.
        /// </summary>
        private void Sb_Completed(object sender, EventArgs e)
        {
            if (Opacity < 0.02)
            {
                IsHitTestVisible = false;
            }
            else
            {
                IsHitTestVisible = true;
            }
        }

        private void HidePopup()
        {
            var sb = new Storyboard();
            sb.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            // This mirrors ShowPopup, with Opacity running from 1 to 0.
            var fadeOutAnimation = new DoubleAnimation(1, 0, sb.Duration);
            fadeOutAnimation.DecelerationRatio = 0.2;
            sb.Children.Add(fadeOutAnimation);
            Storyboard.SetTarget(fadeOutAnimation, this);
            Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath(UIElement.OpacityProperty));
            sb.Completed += Sb_Completed;
            sb.Begin();
        }
    }
}
