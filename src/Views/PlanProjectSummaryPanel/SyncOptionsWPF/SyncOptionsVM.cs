/*
 * A view model for a sync options dialog that exposes five bool settings, each raising
 * PropertyChanged on every set. It also offers OK and Help commands that take the dialog Window as
 * their parameter. DownloadAcomCitationMedia can only become true while
 * CanDownloadAcomCitationMedia is true, so the permission has to be set first.
 */
using System.Windows;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.SyncOptionsWPF
{
    public class SyncOptionsVM : ViewModelBase
    {
        private bool _autoUpdate;
        private bool _showChangeLog;
        private bool _DownloadAcomCitationMedia;
        private bool _canDownloadAcomCitationMedia;
        private bool _closeSyncChangeLog;
        /// <summary>
        /// Help topic path handed to the help viewer by HelpCommand.
        /// </summary>
        private const string HelpTopic = "z_CS_Help\\Update_Options.htm";

        #region prop

        public bool AutoUpdate
        {
            get { return _autoUpdate; }
            set
            {
                _autoUpdate = value;
                RaisePropertyChanged(nameof(AutoUpdate));
            }
        }

        public bool ShowChangeLog
        {
            get { return _showChangeLog; }
            set
            {
                _showChangeLog = value;
                RaisePropertyChanged(nameof(ShowChangeLog));
            }
        }

        public bool DownloadAcomCitationMedia
        {
            get { return _DownloadAcomCitationMedia; }
            set
            {
                // Gated by the permission at set time only. If CanDownloadAcomCitationMedia is
                // false, assigning true stores false, and a later true permission does not restore
                // it.
                _DownloadAcomCitationMedia = value && CanDownloadAcomCitationMedia;
                RaisePropertyChanged(nameof(DownloadAcomCitationMedia));
            }
        }

        public bool CloseSyncChangeLog
        {
            get => _closeSyncChangeLog;
            set
            {
                _closeSyncChangeLog = value;
                RaisePropertyChanged(nameof(CloseSyncChangeLog));
            }
        }

        public bool CanDownloadAcomCitationMedia
        {
            get { return _canDownloadAcomCitationMedia; }
            set
            {
                _canDownloadAcomCitationMedia = value;
                RaisePropertyChanged(nameof(CanDownloadAcomCitationMedia));
            }
        }

        #endregion

        #region command

        /// <summary>
        /// With a null parameter it does nothing. Otherwise it marks the dialog accepted and closes
        /// it; WPF allows DialogResult only on a window shown with ShowDialog.
        /// </summary>
        private RelayCommand<Window> _ok =
            new RelayCommand<Window>(w =>
            {
                if (w != null)
                {
                    w.DialogResult = true;
                    w.Close();
                }
            });

        /// <summary>
        /// The window is used only as a null guard; the help shown is the fixed topic in the
        /// application help file.
        /// </summary>
        private RelayCommand<Window> _helpCommand =
            new RelayCommand<Window>(w =>
                {
                    if (w == null)
                        return;

                    HelpUtility.ShowHelp(Utils.GetHelpFilePath(), System.Windows.Forms.HelpNavigator.Topic, HelpTopic);
                }
            );

        public RelayCommand<Window> OK => _ok;

        public RelayCommand<Window> HelpCommand => _helpCommand;

        #endregion
    }
}
