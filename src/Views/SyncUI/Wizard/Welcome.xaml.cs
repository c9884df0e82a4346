/*
 * The welcome page of the sync wizard. It paints its background from the application's colour
 * settings and holds a small image carousel. The left and right handlers move index through the
 * images list and slide two image elements with margin animations. The index is shared by both
 * handlers, and both bound their moves by the list's count. It also exposes welcome and
 * previous/next commands as bindable dependency properties.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace FTM.UI.PlanModule.Views.SyncUI.Wizard
{
    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome : UserControl
    {
        public Welcome()
        {
            InitializeComponent();

            // The colour is a System.Drawing colour, so it is copied channel by channel into a WPF
            // brush.
            var color = Settings.Default.UseSystemColors ? System.Drawing.SystemColors.Window : Settings.Default.WindowColor;
            Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));

            // If loading an image throws, the constructor swallows the exception and the list is
            // left shorter. The click handlers check bounds against images.Count, so they then
            // just do nothing.
            try
            {
                images.Add(new BitmapImage(new Uri("pack://application:,,,/PlM;component/Resources/SyncUIWizard/BG.png")));
                images.Add(new BitmapImage(new Uri("pack://application:,,,/PlM;component/Resources/SyncUIWizard/BG.png")));
            }
            catch (Exception)
            {
            }
        }

        public RelayCommand WelcomeCommand
        {
            get { return (RelayCommand)GetValue(WelcomeCommandProperty); }
            set { SetValue(WelcomeCommandProperty, value); }
        }

        public RelayCommand GoNext
        {
            get { return (RelayCommand)GetValue(GoNextProperty); }
            set { SetValue(GoNextProperty, value); }
        }

        public RelayCommand GoPrev
        {
            get { return (RelayCommand)GetValue(GoPrevProperty); }
            set { SetValue(GoPrevProperty, value); }
        }

        /// <summary>
        /// Slides back one image. With index at 0, nothing happens. Otherwise img1 shows the
        /// current image and img2 the previous one, index drops by one, and img1 moves right by
        /// imageWidth while img2 comes in from the left.
        /// </summary>
        private void LeftButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {

                if (index > 0)
                {
                    this.img1.Source = images[index];
                    this.img2.Source = images[index - 1];
                    if (index > 0)
                    {
                        index--;
                    }

                    // Parks img2 one image width to the left, where its animation starts.
                    this.img2.Margin = new Thickness(-imageWidth, 0, 0, 0);

                    ThicknessAnimation animation1 = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(imageWidth, 0, 0, 0), TimeSpan.FromSeconds(1));
                    ThicknessAnimation animation2 = new ThicknessAnimation(new Thickness(-imageWidth, 0, 0, 0), new Thickness(0, 0, 0, 0), TimeSpan.FromSeconds(1));


                    this.img1.BeginAnimation(MarginProperty, animation1);
                    this.img2.BeginAnimation(MarginProperty, animation2);

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Slides forward one image. For example, with two images and index 0, img1 shows images[0]
        /// and img2 shows images[1], and index becomes 1. Then img1 moves from 0 to -imageWidth
        /// while img2 moves from imageWidth to 0, so a further right click does nothing.
        /// </summary>
        private void RightButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (index < images.Count - 1)
                {
                    this.img1.Source = images[index];
                    this.img2.Source = images[index + 1];
                    if (index < images.Count - 1)
                    {
                        index++;
                    }


                    ThicknessAnimation animation1 = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(-imageWidth, 0, 0, 0), TimeSpan.FromSeconds(1));
                    ThicknessAnimation animation2 = new ThicknessAnimation(new Thickness(imageWidth, 0, 0, 0), new Thickness(0, 0, 0, 0), TimeSpan.FromSeconds(1));


                    this.img1.BeginAnimation(MarginProperty, animation1);
                    this.img2.BeginAnimation(MarginProperty, animation2);
                }
            }
            catch (Exception)
            {
            }
        }

        #region private fields
        /// <summary>
        /// Position of the currently shown image in images; it starts at 0.
        /// </summary>
        private int index;
        private List<BitmapSource> images = new List<BitmapSource>();
        private double imageWidth = 709;
        #endregion

        public static readonly DependencyProperty WelcomeCommandProperty =
            DependencyProperty.Register("WelcomeCommand", typeof(RelayCommand), typeof(Welcome));

        public static readonly DependencyProperty GoNextProperty =
            DependencyProperty.Register("GoNext", typeof(RelayCommand), typeof(Welcome));

        public static readonly DependencyProperty GoPrevProperty =
            DependencyProperty.Register("GoPrev", typeof(RelayCommand), typeof(Welcome));
    }
}
