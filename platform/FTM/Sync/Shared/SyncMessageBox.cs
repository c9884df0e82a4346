using System.Windows.Forms;

namespace FTM.Sync.Shared
{
    /// <summary>A message about a sync; with log, the message also goes to the sync log.</summary>
    public class SyncMessageBox
    {
        private readonly bool _log;

        public SyncMessageBox(bool log)
        {
            _log = log;
        }

        public DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxIcon icon)
        {
            if (_log)
                SyncLog.AddLogEntry(caption + ": " + text);
            return MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, icon);
        }
    }
}
