/*
 * Lets the user pick a book file, builds an import provider for it, and runs the import on a
 * background STA thread while a modal progress dialog shows counts. RunImportBooks wires the
 * provider's events to this form's progress handlers, InitializeProgressDialog creates the worker
 * thread and the dialog, and ShowDialog blocks until ImportThread sets that dialog's result. Text
 * updates coming from the provider are throttled by DoUpdateProgress using _progressUpdateDivisor,
 * which SetProgressRange recomputes from the item count. A cancel request sets the provider's
 * IsCancelling flag, waits on _importThreadCompleted, and then cleans up and raises
 * ImportCancelled.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using FTM.Data;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Import;
using FTM.Shared;
using FTM.Shared.Controls;

namespace FTM.UI.PlanModule
{
    [ToolboxItem(false)]
    public class ImportFtwBooksDialog : Form
    {
        private DataManager _dataManager;
        private ImportProvider _importProvider;
        private IFtmDatabaseNext _dbProvider;
        private ProgressDialog _progressDlg;
        /// <summary>
        /// A new instance is created for each progress dialog. ImportThread completes it exactly
        /// once, in its finally block, with the import result.
        /// </summary>
        private TaskCompletionSource<bool> _importThreadCompleted;
        internal Stopwatch _stopwatch;
        /// <summary>
        /// Written after the progress dialog closes and reset to false by btnCancel; exposed
        /// through ImportComplete.
        /// </summary>
        private bool _importComplete;

        private IContainer components;
        private Button btnStart;
        private Label label1;
        private Button btnCancel;
        private Button btnHelp;
        private OpenFileDialog openDlg;

        public event EventHandler<EventArgs> ImportCompleted;
        public event EventHandler<EventArgs> ImportCancelled;
        public event EventHandler<EventArgs<string>> ImportFailed;

        public bool ImportComplete
        {
            get { return _importComplete; }
        }

        protected bool IsCancelling
        {
            // False before any import has started, because no progress dialog exists yet.
            get { return _progressDlg != null && _progressDlg.IsCancelling; }
        }

        /// <summary>
        /// Text updates pass only when NumItems is a multiple of this value. It starts at 7 until
        /// SetProgressRange replaces it with range / 100.
        /// </summary>
        private int _progressUpdateDivisor = 7;

        /// <summary>
        /// Private, so callers must supply a DataManager.
        /// </summary>
        private ImportFtwBooksDialog(){}

        /// <summary>
        /// The FileName of NextDB becomes the import target and is shown in the progress dialog's
        /// file row.
        /// </summary>
        public ImportFtwBooksDialog(DataManager dm)
        {
            _dataManager = dm;
            _dbProvider = dm.NextDB;
            InitializeComponent();
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            RunImportBooks();
        }

        /// <summary>
        /// Runs the whole import: it picks a file, validates the extension, wires up the provider,
        /// shows the progress dialog, and finally raises events and shows the summary. It closes
        /// this form on every path, including when the file dialog is cancelled.
        /// </summary>
        public void RunImportBooks()
        {
            if (this.openDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var fileName = this.openDlg.FileName;

                var fileInfo = new FileInfo(fileName);
                // ToUpper makes the check case-insensitive, so "book.fbk" passes. A name with no
                // extension yields an empty string and is rejected.
                var ext = fileInfo.Extension.ToUpper();
                if (ext != ".FTW" && ext != ".FBK")
                {
                    MessageBox.Show(
                        ImportStrings.ImportBooksNotAFtwFile,
                        GlobalStrings.ErrorCaption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                    this.btnCancel.Focus();
                    return;
                }

                // A fresh provider is created for each run. The handlers below route its callbacks
                // into the progress dialog: family counts go to the "books" row and individual
                // counts go to the "items" row.
                this._importProvider = new FTWImportBooksProvider(fileName, this._dataManager);
                this._importProvider.DatabaseFilename = this._dbProvider.FileName;
                this._importProvider.PreProcessingCompleted +=
                    new EventHandler<EventArgs<int>>(importProvider_PreProcessingCompleted);
                this._importProvider.IncrementRecordsProcessed +=
                    new EventHandler(IncrementProgressDialog);
                this._importProvider.RecordsProcessed +=
                    new EventHandler<EventArgs<int>>(SetProgressPos);
                this._importProvider.RecordsToProcessUpdated +=
                    new EventHandler<EventArgs<int>>(SetProgressRange);
                this._importProvider.IncrementedErrors +=
                    new EventHandler<EventArgs<int>>(IncErrors);
                this._importProvider.IncrementedFamilies +=
                    new EventHandler<EventArgs<int>>(IncBooks);
                this._importProvider.IncrementedIndividuals +=
                    new EventHandler<EventArgs<int>>(IncItems);

                // Stays false if InitImport fails; in that case no progress dialog is shown.
                var importComplete = false;

                // initialize the importer
                if (this._importProvider.InitImport(
                    ImportMode.Normal, 
                    this._dbProvider, 
                    this._dataManager,
                    false))
                {
                    ImportPreviewInfo info = this._importProvider.GetImportPreviewInfo();

                    this.InitializeProgressDialog(info);

                    // Blocks until ImportThread's finally block sets the progress dialog's
                    // DialogResult. Only OK counts as complete.
                    importComplete = this._progressDlg.ShowDialog(this.Parent) == DialogResult.OK;
                }

                // ImportFailed is raised only when the provider recorded a CriticalError. A
                // cancelled run without one raises neither event here.
                if (importComplete)
                    OnImportCompleted();
                else if (this._importProvider.CriticalError != null)
                    this.OnImportFailed(this._importProvider.CriticalError);

                this._importComplete = importComplete;

                if (importComplete)
                {
                    // The summary's family and individual counts fill the success message format.
                    var summary = this._importProvider.GetImportSummaryInfo();

                    MessageBox.Show(
                        string.Format(
                            ImportStrings.ImportBooksSuccessFormat,
                            summary.NumFamilies,
                            summary.NumIndividuals),
                        GlobalStrings.SuccessCaption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
            }

            this.Close();
        }

        /// <summary>
        /// Fires when the analysis pass ends. It swaps the uncancellable marquee set in
        /// InitializeProgressDialog for a cancellable block bar whose range is e.Data.
        /// </summary>
        private void importProvider_PreProcessingCompleted(object sender, EventArgs<int> e)
        {
            if (this._progressDlg != null)
            {
                this._progressDlg.SetCancellable(true);
                this._progressDlg.SetProgressBarStyle(ProgressBarStyle.Blocks);
                this._progressDlg.SetText(null, ImportStrings.ImportPercentComplete);
                this.SetProgressRange(this, new EventArgs<int>(e.Data));
            }
        }

        private void OnImportCompleted()
        {
            if (ImportCompleted != null)
                ImportCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// The null check on the provider lets this run even before any import was set up;
        /// Cleanup(false) runs before listeners are told.
        /// </summary>
        private void OnImportFailed(string msg)
        {
            if (this._importProvider != null)
                this._importProvider.Cleanup(false);

            if (ImportFailed != null)
                ImportFailed(this, new EventArgs<string>(msg));
        }

        private void OnImportCancelled()
        {
            if (this._importProvider != null)
                this._importProvider.Cleanup(false);

            // The event args are passed as null, so handlers must not dereference e.
            if (ImportCancelled != null)
                ImportCancelled(this, null);
        }

        /// <summary>
        /// Builds the row list as file, then the provider's labels, then errors and percent
        /// complete. For example, two labels give five entries: file, L0, L1, errs, comp. With no
        /// labels there are three entries. The first part of each pipe-separated entry is the key
        /// used by SetText, such as "errs".
        /// </summary>
        protected void InitializeProgressDialog(ImportPreviewInfo info)
        {
            string[] fieldNames;

            if (info.Labels == null || info.Labels.Length == 0)
            {
                fieldNames = new string[3];
            }
            else
            {
                fieldNames = new string[info.Labels.Length + 3];
                Array.Copy(info.Labels, 0, fieldNames, 1, info.Labels.Length);
            }

            fieldNames[0] = "file|p|" + ImportStrings.LabelFile + "|" +
                            this._dbProvider.FileName;
            fieldNames[fieldNames.Length - 2] = "errs||" + ImportStrings.LabelErrors +
                            "|0";
            fieldNames[fieldNames.Length - 1] = "comp|%c+||" +
                            ImportStrings.ImportPercentComplete;

            // The thread is not started here but handed to ProgressDialog. It copies the UI
            // culture so localized text matches, uses STA, and is a background thread so it does
            // not keep the process alive.
            var importThread = new Thread(new ThreadStart(this.ImportThread));
            importThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            importThread.SetApartmentState(ApartmentState.STA);
            importThread.IsBackground = true;
            importThread.Priority = ThreadPriority.Lowest;
            // ImportThread completes it last, so the cancel cleanup waits for the worker to stop.
            _importThreadCompleted = new TaskCompletionSource<bool>();
            this._progressDlg = new ProgressDialog(
                info.Title, false, info.Maximum, importThread, fieldNames);

            this._progressDlg.StartPosition = FormStartPosition.CenterParent;
            this._progressDlg.Canceled += this.CancelImporting;

            // Providers that pre-process start with an uncancellable marquee until
            // PreProcessingCompleted switches the bar to blocks.
            if (this._importProvider.PerformsPreProcessing)
            {
                this._progressDlg.SetCancellable(false);
                this._progressDlg.SetProgressBarStyle(ProgressBarStyle.Marquee);
                this._progressDlg.SetText(null, ImportStrings.AnalyzingFileProgress);
            }
        }

        /// <summary>
        /// Runs on the worker thread. cleanup stays true unless DoImport returns true and
        /// CriticalError is empty; any exception leaves complete false.
        /// </summary>
        private void ImportThread()
        {
            bool complete = false;
            bool cleanup = true;
            try
            {
                complete = this._importProvider.DoImport(new CancellationToken());

                if (complete)
                {
                    if (string.IsNullOrEmpty(this._importProvider.CriticalError))
                    {
                        cleanup = false;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                complete = false;

                // No message is shown while a cancel is in progress, so a cancelled import closes
                // without an error box.
                if (!this.IsCancelling)
                {
                    MessageBox.Show(
                        string.Format(GlobalStrings.CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory,
                        Path.GetDirectoryName(this._dbProvider.FileName)),
                        ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (FtmDbException)
            {
                complete = false;

                if (!this.IsCancelling)
                {
                    MessageBox.Show(
                        ImportStrings.ImportFailedUnknownErrorWarning,
                        ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            catch (ImportException imEx)
            {
                complete = false;
                // The unsupported-version message is shown even during a cancel, unlike the other
                // failures.
                if (imEx.Type == ImportExceptionType.UnsupportedVersion)
                {
                    MessageBox.Show(
                        GlobalStrings.ErrorImportingFTW4OrOlder,
                        ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                else
                {
                    if (!this.IsCancelling)
                    {
                        MessageBox.Show(
                            ImportStrings.ImportFTWFailedUnknownErrorWarning,
                            ImportStrings.ImportErrorTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception)
            {
                complete = false;
                if (!this.IsCancelling)
                {
                    MessageBox.Show(
                        ImportStrings.ImportFTWFailedUnknownErrorWarning,
                        ImportStrings.ImportErrorTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Setting DialogResult on the modal progress dialog ends its ShowDialog call in
                // RunImportBooks. It is OK only when DoImport returned true without throwing.
                _progressDlg.DialogResult = complete ? DialogResult.OK : DialogResult.Cancel;
                if (cleanup)
                {
                    _progressDlg.HideOnError();
                }
                // This is set after DialogResult and HideOnError, so CancelImporting resumes only
                // once the dialog has been resolved.
                _importThreadCompleted.SetResult(complete);
            }
        }

        /// <summary>
        /// async void because it is an event handler attached to the progress dialog's Canceled
        /// event.
        /// </summary>
        private async void CancelImporting(object sender, EventArgs e)
        {
            // Sets the flag, then runs Cleanup once the worker has stopped.
            this._importProvider.IsCancelling = true;
            await _importThreadCompleted.Task;
            this.OnImportCancelled();
        }

        private bool DoUpdateProgress(bool forceUpdate)
        {
            // With a range of 750 the divisor is 7, so updates pass at NumItems 1, 7, 14 and so
            // on. With a range of 50 the divisor is 0, so every update passes. forceUpdate
            // bypasses the throttle entirely.
            return this._progressDlg != null && this._importProvider != null &&
                  (forceUpdate ||
                  this._importProvider.NumItems == 1 ||
                  this._progressUpdateDivisor == 0 ||
                  this._importProvider.NumItems % this._progressUpdateDivisor == 0);
        }

        private void SetText(string item, string text, bool forceUpdate)
        {
            if (this.DoUpdateProgress(forceUpdate))
                this._progressDlg.SetText(item, text);
        }

        private void SetText(string item, string text)
        {
            if (this.DoUpdateProgress(false))
                this._progressDlg.SetText(item, text);
        }

        private void SetText(string item, int count)
        {
            if (this.DoUpdateProgress(false))
                this._progressDlg.SetText(item, count.ToString());
        }

        private void SetText(string item, int count1, int count2)
        {
            if (this.DoUpdateProgress(false))
                this._progressDlg.SetText(item, count1 + "/" + count2);
        }

        private void SetProgressPos(object sender, EventArgs<int> args)
        {
            if (this._progressDlg != null)
                this._progressDlg.StepTo(args.Data);
        }

        /// <summary>
        /// Each step also passes a cancel request from the progress dialog on to the provider, so
        /// the worker sees the request at its next increment.
        /// </summary>
        private void IncrementProgressDialog(object sender, EventArgs e)
        {
            if (this._progressDlg != null)
            {
                this._progressDlg.PerformStep();

                if (this.IsCancelling)
                {
                    this._importProvider.IsCancelling = true;
                }
            }
        }

        private void SetProgressRange(object sender, EventArgs<int> args)
        {
            if (this._progressDlg != null)
            {
                this._progressDlg.SetRange(0, args.Data);

                // Integer division: a range of 2500 gives 25, which means about a hundred text
                // refreshes across the run.
                _progressUpdateDivisor = args.Data / 100;
            }
        }

        private void ProgressSetStep(int val)
        {
            if (this._progressDlg != null)
                this._progressDlg.SetPosition(val);
        }

        /// <summary>
        /// "errs" matches the error row that InitializeProgressDialog adds with an initial value of
        /// 0.
        /// </summary>
        private void IncErrors(object sender, EventArgs<int> args)
        {
            this.SetText("errs", args.Data);
        }

        private void IncItems(object sender, EventArgs<int> args)
        {
            this.SetText("items", args.Data);
        }

        private void IncBooks(object sender, EventArgs<int> args)
        {
            this.SetText("books", args.Data);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Leaves ImportComplete false even if an earlier run in this dialog succeeded.
            this._importComplete = false;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ImportFtwBooksDialog));
            btnStart = new Button();
            label1 = new Label();
            btnCancel = new Button();
            btnHelp = new Button();
            openDlg = new OpenFileDialog();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            resources.ApplyResources(btnStart, "btnStart");
            btnStart.Name = "btnStart";
            btnStart.UseVisualStyleBackColor = true;
            btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(btnHelp, "btnHelp");
            btnHelp.Name = "btnHelp";
            btnHelp.UseVisualStyleBackColor = true;
            // 
            // openDlg
            // 
            resources.ApplyResources(openDlg, "openDlg");
            // 
            // ImportFtwBooksDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(btnHelp);
            this.Controls.Add(btnCancel);
            this.Controls.Add(label1);
            this.Controls.Add(btnStart);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportFtwBooksDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
