/*
 * Confirmation window that shows a machine name joined to a file path, shortened with "..." until
 * it fits the width of NoteMachinePathTextBlock. Text widths are measured with FormattedText in
 * that block's font. The constructor fills the text blocks first and then sets both tooltips to
 * the full unshortened path. Continue closes the window with DialogResult true, and Help opens a
 * help topic.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using FTM.Shared;
using WF = System.Windows.Forms;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault
{
    /// <summary>
    /// Interaction logic for ConnectCloudCopyTVDialog.xaml
    /// </summary>
    public partial class ConnectCloudCopyTVDialog : Window
    {
        /// <summary>
        /// These three fields are filled by FillTextBlocks and read by GetToolTipText, so the
        /// constructor must call FillTextBlocks first.
        /// </summary>
        private string _currFileName;
        private string _pathToFile;
        private string _machine;

        public ConnectCloudCopyTVDialog(string machine, string fileName)
        {
            InitializeComponent();
            _machine = machine;

            FillTextBlocks(fileName);

            NoteMachinePathTextBlock.ToolTip = GetToolTipText();
            // The file-name block holds text only when the full path did not fit, so it gets a
            // tooltip only in that case.
            if (!string.IsNullOrWhiteSpace(NoteFileNameTextBlock.Text))
            {
                NoteFileNameTextBlock.ToolTip = NoteMachinePathTextBlock.ToolTip;
            }
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private string GetToolTipText()
        {
            return _currFileName + Environment.NewLine + Properties.TreeVaultKeepCloudCopyDialog.PathToolTip
                   + _machine + "\\" + _pathToFile;
        }

        private void FillTextBlocks(string fileNamePath)
        {
            // Example: machine "PC" and path "Docs\Trees\a.ftm" give "PC\Docs\Trees\a.ftm", file
            // name "a.ftm", folder path "Docs\Trees\" and last-folder form "\Trees\".
            string equalsToMachinePathFilePath = _machine + "\\" + fileNamePath;

            _currFileName = Path.GetFileName(fileNamePath);
            _pathToFile = fileNamePath.Remove(fileNamePath.Length - (_currFileName?.Length ?? 0));
            string equalsToMachinePathFolderPath = "\\" + new DirectoryInfo(_pathToFile).Name + "\\";

            // Forms are tried longest first: the full path with the file name, then the machine
            // plus folder, then that folder path shortened before its last folder, then the last
            // folder alone, shortened.
            if (CheckFitInTextBlock(equalsToMachinePathFilePath))
            {
                NoteMachinePathTextBlock.Text = equalsToMachinePathFilePath;
                // Returning here leaves NoteFileNameTextBlock empty, which the constructor checks
                // before giving it a tooltip.
                return;
            }

            string equalsToMachinePathPath = $@"{_machine}\{_pathToFile}";
            if (CheckFitInTextBlock(equalsToMachinePathPath))
            {
                NoteMachinePathTextBlock.Text = equalsToMachinePathPath;
            }
            else
            {
                if (CheckFitInTextBlock(equalsToMachinePathFolderPath))
                {
                    NoteMachinePathTextBlock.Text = GetFormatedText(equalsToMachinePathPath, true);
                }
                else
                {
                    NoteMachinePathTextBlock.Text = GetFormatedText(equalsToMachinePathFolderPath);
                }
            }
            NoteFileNameTextBlock.Text = CheckFitInTextBlock(_currFileName) ? _currFileName : GetFormatedText(_currFileName);
        }

        /// <summary>
        /// Width is compared with the block's Width property, so the block needs an explicit width.
        /// If Width is NaN, the comparison is false and no text counts as fitting.
        /// </summary>
        private bool CheckFitInTextBlock(string someString)
        {
            FontFamily family = NoteMachinePathTextBlock.FontFamily;
            double size = NoteMachinePathTextBlock.FontSize;
            Typeface typo = new Typeface(family, NoteMachinePathTextBlock.FontStyle, NoteMachinePathTextBlock.FontWeight, NoteMachinePathTextBlock.FontStretch);
            FormattedText formatted = new FormattedText(
                someString,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                typo,
                size,
                NoteMachinePathTextBlock.Foreground);

            if (formatted.Width <= NoteMachinePathTextBlock.Width)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the last count characters, which are the last folder name plus its two backslashes
        /// when isPath is set, and removes one character before that tail per pass. Example:
        /// "PC\Docs\Trees\" with count 7 becomes "PC\Docs...\Trees\", then "PC\Doc...\Trees\", and
        /// so on until it fits.
        /// </summary>
        private string GetFormatedText(string inputString, bool isPath = false)
        {
            FontFamily family = NoteMachinePathTextBlock.FontFamily;
            double size = NoteMachinePathTextBlock.FontSize;
            Typeface typo = new Typeface(family, NoteMachinePathTextBlock.FontStyle, NoteMachinePathTextBlock.FontWeight, NoteMachinePathTextBlock.FontStretch);
            int count = 0;
            if (isPath)
            {
                count = new DirectoryInfo(_pathToFile).Name.Length + 2;
            }
            inputString = inputString.Insert(inputString.Length - count, "...");
            FormattedText formatted;
            do
            {
                // Stops once fewer than four characters lie before the tail, so Remove never gets
                // a negative index. In that case the result may still be wider than the block.
                if (inputString.Length - count - 4 < 0)
                {
                    break;
                }
                inputString = inputString.Remove(inputString.Length - 4 - count, 4);
                inputString = inputString.Insert(inputString.Length - count, "...");
                formatted = new FormattedText(
                    inputString,
                    CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    typo,
                    size,
                    NoteMachinePathTextBlock.Foreground);
            }
            while (formatted.Width > NoteMachinePathTextBlock.Width);
            return inputString;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Help failures are caught and only written to debug output, so the dialog stays
                // usable.
                HelpUtility.ShowHelp(Utils.GetHelpFilePath(), WF.HelpNavigator.Topic, "c_Plan/Choosing_a_Source_tree.htm");
            }
            catch (Exception)
            {
                Debug.WriteLine(Properties.TreeVaultHelpDialog.Exception);
            }
        }
    }
}
