using System.Windows;
using System.Windows.Forms;

namespace FTM.UI.Common.StandartWindows
{
    /// <summary>IOpenFileDialog over a Windows Forms OpenFileDialog.</summary>
    public class WinFormOpenFileDialog : IOpenFileDialog
    {
        private readonly OpenFileDialog _dialog;

        public WinFormOpenFileDialog(OpenFileDialog dialog, bool multiselect)
        {
            _dialog = dialog;
            _dialog.Multiselect = multiselect;
        }

        public string FileName
        {
            get => _dialog.FileName;
            set => _dialog.FileName = value;
        }

        public string InitialDirectory
        {
            get => _dialog.InitialDirectory;
            set => _dialog.InitialDirectory = value;
        }

        public string Filter
        {
            get => _dialog.Filter;
            set => _dialog.Filter = value;
        }

        public string Title
        {
            get => _dialog.Title;
            set => _dialog.Title = value;
        }

        public bool RestoreDirectory
        {
            get => _dialog.RestoreDirectory;
            set => _dialog.RestoreDirectory = value;
        }

        public bool ShowDialog()
        {
            return _dialog.ShowDialog() == DialogResult.OK;
        }
    }

    /// <summary>IMessageBoxFactory over the Windows Forms MessageBox.</summary>
    public class WinFormMessageBoxFactory : IMessageBoxFactory
    {
        public MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage image = MessageBoxImage.None)
        {
            // The WPF and Windows Forms enums give their members the same numbers.
            var result = System.Windows.Forms.MessageBox.Show(text, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)image);
            return (MessageBoxResult)result;
        }
    }
}
