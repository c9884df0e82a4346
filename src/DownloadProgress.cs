using FTM.Shared.Controls;
using System.Windows.Forms;
using System;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Adapts download progress reports to a progress dialog: Item1 the bar style, Item2 the
    /// position, Item3 the text.
    /// </summary>
    public class DownloadProgress : IProgress<Tuple<ProgressBarStyle, int, string>>
    {
        ProgressDialog _progress;

        public DownloadProgress(ProgressDialog dialog)
        {
            _progress = dialog;
        }

        public void Report(Tuple<ProgressBarStyle, int, string> value)
        {
            // Style is set before position so the position applies under the new style.
            _progress.SetText(0, value.Item3);
            _progress.SetProgressBarStyle(value.Item1);
            _progress.SetPosition(value.Item2);
        }
    }
}
