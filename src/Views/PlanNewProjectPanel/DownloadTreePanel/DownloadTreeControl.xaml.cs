/*
 * Code-behind for the download tree control. It adds a HeaderMargin dependency property and a
 * static list of sort choices, each pairing an AncestrySortByOptions value with its localized
 * label. The four values match the four cases that DownloadTreeVM maps to item property names.
 */
using System.Collections.Generic;
using System.Windows;
using FTM.UI.PlanModule.Properties;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel.ViewModel;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    /// <summary>
    /// Interaction logic for DownloadTreeControl.xaml
    /// </summary>
    public partial class DownloadTreeControl
    {
        public DownloadTreeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is a Thickness with every side at zero.
        /// </summary>
        public static readonly DependencyProperty HeaderMarginProperty = DependencyProperty.Register(
            "HeaderMargin", typeof (Thickness), typeof (DownloadTreeControl), new PropertyMetadata(default(Thickness)));

        public Thickness HeaderMargin
        {
            get { return (Thickness)GetValue(HeaderMarginProperty); }
            set { SetValue(HeaderMarginProperty, value); }
        }

        /// <summary>
        /// An immutable pair of a sort option and the text shown for it.
        /// </summary>
        public class SortByOptionsItem
        {
            public SortByOptionsItem(AncestrySortByOptions value, string desc)
            {
                Value = value;
                Desc = desc;
            }

            public AncestrySortByOptions Value { get; }
            public string Desc { get; }
        }

        /// <summary>
        /// Created once and shared by every instance. The array order is the order the options are
        /// listed in.
        /// </summary>
        public static IEnumerable<SortByOptionsItem> SortByOptionsItems { get; } = new[]
        {
            new SortByOptionsItem(AncestrySortByOptions.Name, Properties.Resources.TreeNameSortByOption),
            new SortByOptionsItem(AncestrySortByOptions.CreationDate, Properties.Resources.DateCreatedSortByOption),
            new SortByOptionsItem(AncestrySortByOptions.ModificationDate, Properties.Resources.DateModifiedSortByOption),
            new SortByOptionsItem(AncestrySortByOptions.Status, Properties.Resources.StatusSortByOption),
        };
    }
}
