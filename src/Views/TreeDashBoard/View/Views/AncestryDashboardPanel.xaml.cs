/*
 * Code-behind for a WPF user control that loads its XAML and exposes one bindable HeaderMargin
 * property, whose default is a zero Thickness.
 */
using System.Windows;
using System.Windows.Controls;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View.Views
{
    /// <summary>
    /// Interaction logic for AncestryDashboardPanel.xaml
    /// </summary>
    public partial class AncestryDashboardPanel : UserControl
    {
        /// <summary>
        /// Because this is a dependency property, XAML bindings and styles set it through the
        /// property system and skip the CLR wrapper below. Any logic added to that wrapper would
        /// not run for them.
        /// </summary>
        public static readonly DependencyProperty HeaderMarginProperty =
            DependencyProperty.Register("HeaderMargin", typeof(Thickness), typeof(AncestryDashboardPanel),
                new PropertyMetadata(new Thickness()));

        public Thickness HeaderMargin
        {
            get { return (Thickness)this.GetValue(HeaderMarginProperty); }
            set { this.SetValue(HeaderMarginProperty, value); }
        }

        public AncestryDashboardPanel()
        {
            InitializeComponent();
        }
    }
}
