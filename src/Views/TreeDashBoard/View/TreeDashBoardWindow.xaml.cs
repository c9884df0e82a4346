/*
 * WPF window built on CloseableWindow that loads its XAML, turns on closeable behaviour and
 * removes the maximize and minimize options.
 */
using System;
using System.Windows;
using WindowCustomizer;
using FTM.UI.Common.ClosableBase;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.View
{
    /// <summary>
    /// Interaction logic for TreeDashBoardWindow.xaml
    /// </summary>
    public partial class TreeDashBoardWindow : CloseableWindow
    {
        #region Public Methods

        public TreeDashBoardWindow()
        {
            InitializeComponent();
            InitializeCloseable(true);
        }

        #endregion

        protected override void OnSourceInitialized(EventArgs e)
        {
            // OnSourceInitialized is the first point at which the window's Win32 handle exists, so
            // the maximize and minimize options are removed here rather than in the constructor.
            WindowHelper.DisableMaximize(this);
            WindowHelper.DisableMinimize(this);

            base.OnSourceInitialized(e);
        }
    }
}
