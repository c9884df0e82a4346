using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    public class ImageButton : Button
    {
        /// <summary>
        /// The bitmap properties are not read anywhere in this class, so their effect depends on
        /// the style applied to it.
        /// </summary>
        static ImageButton()
        {
            // Without this override the control keeps the plain Button style. With it, WPF looks
            // up a default style keyed to ImageButton, normally in Themes/Generic.xaml.
            DefaultStyleKeyProperty.OverrideMetadata( typeof(ImageButton), new FrameworkPropertyMetadata( typeof(ImageButton) ) ); 
        }


        // Using a DependencyProperty as the backing store for BitmapStretch.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BitmapStretchProperty =
            DependencyProperty.Register("BitmapStretch", typeof(Stretch), typeof(ImageButton), new PropertyMetadata(Stretch.None));

        /// <summary>
        /// Defaults to Stretch.None, so images show at their native size unless this is set.
        /// </summary>
        public Stretch BitmapStretch
        {
            get { return (Stretch)GetValue(BitmapStretchProperty); }
            set { SetValue(BitmapStretchProperty, value); }
        }


        // Using a DependencyProperty as the backing store for BitmapNormal.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BitmapNormalProperty =
            DependencyProperty.Register("BitmapNormal", typeof(BitmapSource), typeof(ImageButton));

        /// <summary>
        /// This property and the hover and pressed bitmaps below have no default value, so each is
        /// null until assigned.
        /// </summary>
        public BitmapSource BitmapNormal
        {
            get { return (BitmapSource)GetValue(BitmapNormalProperty); }
            set { SetValue(BitmapNormalProperty, value); }
        }


        // Using a DependencyProperty as the backing store for BitmapOver.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BitmapOverProperty =
            DependencyProperty.Register("BitmapOver", typeof(BitmapSource), typeof(ImageButton));

        public BitmapSource BitmapOver
        {
            get { return (BitmapSource)GetValue(BitmapOverProperty); }
            set { SetValue(BitmapOverProperty, value); }
        }



        // Using a DependencyProperty as the backing store for BitmapPressed.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty BitmapPressedProperty =
            DependencyProperty.Register("BitmapPressed", typeof(BitmapSource), typeof(ImageButton));

        public BitmapSource BitmapPressed
        {
            get { return (BitmapSource)GetValue(BitmapPressedProperty); }
            set { SetValue(BitmapPressedProperty, value); }
        }
    }
}
