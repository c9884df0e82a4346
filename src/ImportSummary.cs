/*
 * Shows the result of an import as ten caption and value rows, plus a link to the log and an OK
 * button. The constructor lays out the rows. SetData fills the values and decides whether the link
 * shows. TimeLabel and RateLabel read back the last two values.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FTM.Import;
using FTM.Shared;

namespace FTM.UI.PlanModule
{
    /// <summary>Tells what an import brought into the new tree: its counts, time and rate, with a link to its log.</summary>
    public class ImportSummary : Form
    {
        /// <summary>
        /// Indexes 0 to 7 come from SetData's values array, 8 holds the time and 9 the rate.
        /// </summary>
        private readonly Label[] _values = new Label[10];
        private readonly LinkLabel _logLink = new LinkLabel { Text = ImportStrings.SummaryViewLog, Location = new Point(12, 240), AutoSize = true };
        private string _logFile;

        public ImportSummary()
        {
            Text = ImportStrings.ImportSummaryTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowIcon = ShowInTaskbar = false;
            BackColor = Settings.Default.ControlLightColor;
            var captions = new[]
            {
                ImportStrings.SummaryImportedFile, ImportStrings.SummaryTreeFile, ImportStrings.LabelIndividuals, ImportStrings.LabelFamilies,
                ImportStrings.LabelSources, ImportStrings.LabelMedia, ImportStrings.SummaryRecords, ImportStrings.LabelErrors,
                ImportStrings.SummaryTime, ImportStrings.SummaryRate
            };
            for (var i = 0; i < captions.Length; i++)
            {
                // Row i sits at y = 12 + i * 22, so the tenth row is at 210, above the link at
                // 240.
                Controls.Add(new Label { Text = captions[i], Location = new Point(12, 12 + i * 22), Size = new Size(110, 20) });
                // UseMnemonic off shows an "&" in a path literally, and AutoEllipsis shortens
                // paths too long for 320 pixels.
                _values[i] = new Label { Location = new Point(125, 12 + i * 22), Size = new Size(320, 20), AutoEllipsis = true, UseMnemonic = false };
                Controls.Add(_values[i]);
            }

            // The link is shown only when the log file existed at SetData time.
            _logLink.LinkClicked += (sender, e) => Process.Start(_logFile);
            var ok = new Button { Text = ImportStrings.SummaryOk, DialogResult = DialogResult.OK, Location = new Point(369, 236), Size = new Size(76, 26) };
            Controls.Add(_logLink);
            Controls.Add(ok);
            // Enter and Esc both close the form with OK.
            AcceptButton = CancelButton = ok;
            ClientSize = new Size(457, 274);
        }

        /// <summary>The import time as shown, e.g. "00:01:05".</summary>
        public string TimeLabel => _values[8].Text;

        /// <summary>The records imported per second as shown.</summary>
        public string RateLabel => _values[9].Text;

        /// <summary>Fills the summary; logFile null (or missing) hides the log link. seconds gives the rate.</summary>
        public void SetData(string importFile, string treeFile, string logFile, int individuals, int families, int media, int sources,
            int records, int errors, double seconds, TimeSpan time)
        {
            // The order follows the captions, with sources before media, not the parameter order.
            var values = new object[] { importFile, treeFile, individuals, families, sources, media, records, errors };
            for (var i = 0; i < values.Length; i++)
            {
                // Counts are shown with group separators from the current culture, e.g. 12345
                // becomes "12,345"; the file names are shown as they are.
                _values[i].Text = values[i] is int count ? count.ToString("N0") : (string)values[i];
            }

            _values[8].Text = time.ToString(@"hh\:mm\:ss");
            // The division is done in double, e.g. 1200 records in 60 seconds gives 20. When
            // seconds is zero, the record count itself is shown, so there is no division by zero.
            _values[9].Text = string.Format(ImportStrings.RecordsPerSecond, seconds > 0 ? records / seconds : records);
            _logFile = logFile;
            _logLink.Visible = !string.IsNullOrEmpty(logFile) && File.Exists(logFile);
        }
    }
}
