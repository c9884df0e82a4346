using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    /// <summary>Shows that the tree list is being read (a progress bar of unknown length).</summary>
    public class CircularProgressBar : ProgressBar
    {
        public CircularProgressBar()
        {
            IsIndeterminate = true;
            Width = 120;
            Height = 8;
        }
    }
}
