using System.Windows;

namespace FTM.UI.Common
{
    /// <summary>A file-open dialog, as the views that pick a file see it.</summary>
    public interface IOpenFileDialog
    {
        string FileName { get; set; }

        string InitialDirectory { get; set; }

        string Filter { get; set; }

        string Title { get; set; }

        bool RestoreDirectory { get; set; }

        /// <summary>True when the user chose a file.</summary>
        bool ShowDialog();
    }

    /// <summary>A folder dialog, as the views that pick a folder see it.</summary>
    public interface IFolderBrowserDialog
    {
        string SelectedPath { get; set; }

        /// <summary>True when the user chose a folder.</summary>
        bool ShowDialog();
    }

    /// <summary>Shows message boxes for views and their controllers.</summary>
    public interface IMessageBoxFactory
    {
        MessageBoxResult Show(string text, string caption, MessageBoxButton buttons, MessageBoxImage image = MessageBoxImage.None);
    }
}
