/*
 * Holds the auto-backup and include-media choices for the upload options dialog, seeded from
 * constructor arguments. Turning media on while the journal provider reports media as not allowed
 * runs the caller's updatePlan callback, and the choice is still stored. UpdatePlanVisibility
 * shows the plan option under that same condition. OK closes the passed window with DialogResult
 * true on the window's own thread.
 */
using System;
using System.Windows;
using FTM.Data.DF.DataObjectProvider.Journal;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault.ViewModels
{
    /// <summary>
    /// ViewModel for <see cref="TreeVaultUploadOptionsDialog" />.
    /// </summary>
    ///
    /// <seealso cref="FTM.Shared.ViewModels.ViewModelBase" />
    public class TreeVaultUploadOptionsViewModel : ViewModelBase
    {
        #region Fields

        private readonly ITreeVaultJournalProvider _journalProvider;

        private bool _autoBackup;
        private bool _includeMedia;
        /// <summary>
        /// Supplied by the caller and may be null; OnUpdatePlan invokes it only when set.
        /// </summary>
        private readonly Action _updatePlan;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeVaultUploadOptionsViewModel" /> class.
        /// </summary>
        public TreeVaultUploadOptionsViewModel(ITreeVaultJournalProvider journalProvider, Action updatePlan, bool autoBackup, bool includeMedia)
        {
            _journalProvider = journalProvider;
            _updatePlan = updatePlan;
            _autoBackup = autoBackup;
            _includeMedia = includeMedia;
        }

        #endregion

        #region Propertyes

        public bool AutoBackup
        {
            get => _autoBackup;
            set
            {
                // Equal values return early, so no notification is raised.
                if (_autoBackup == value) return;
                _autoBackup = value;
                RaisePropertyChanged(nameof(AutoBackup));
            }
        }

        public bool IncludeMedia
        {
            get => _includeMedia;
            set
            {
                if (_includeMedia == value) return;
                if (value)
                {
                    // IsMediaAllowed is compared as a nullable bool. A null provider gives null,
                    // not false, so only an explicit false from an existing provider triggers the
                    // plan update.
                    if (_journalProvider?.IsMediaAllowed == false)
                    {
                        UpdatePlan.Execute(null);
                    }
                }
                // Stored even when media is not allowed; the plan callback does not veto the
                // change.
                _includeMedia = value;
                RaisePropertyChanged(nameof(IncludeMedia));
            }
        }
        public RelayCommand UpdatePlan => Get<RelayCommand>() ?? CreateCommand(OnUpdatePlan);
        private void OnUpdatePlan()
        {
            _updatePlan?.Invoke();
        }

        public Visibility UpdatePlanVisibility
        {
            get
            {
                // Visible only when a provider exists and reports media as not allowed; a null
                // provider collapses the option.
                if (_journalProvider?.IsMediaAllowed == false) return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }
        public RelayCommand HelpCommand => Get<RelayCommand>() ?? CreateCommand(OnHelp);
        private static void OnHelp()
        {
        }
        /// <summary>
        /// The command for pressing the OK button <see cref="RelayCommand{T}.Execute" />.
        /// </summary>
        public RelayCommand<Window> OkCommand => Get<RelayCommand<Window>>() ?? CreateCommand<Window>(OnOk);
        /// <summary>
        /// Parameters that are not a Window are ignored. DialogResult must be set on the window's
        /// thread, so from any other thread the assignment runs synchronously through its
        /// Dispatcher.
        /// </summary>
        private static void OnOk(object parameter)
        {
            if (parameter is Window window)
            {
                if (window.CheckAccess())
                {
                    window.DialogResult = true;
                }
                else
                {
                    window.Dispatcher.Invoke(() => window.DialogResult = true);
                }
            }
        }

        #endregion
    }
}
