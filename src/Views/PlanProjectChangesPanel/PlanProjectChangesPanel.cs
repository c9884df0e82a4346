/*
 * A WinForms panel that shows a WPF change log by hosting the ChangeLog control inside an
 * ElementHost that fills the panel. It serves as the view for PlanProjectChangesPanelPresenter.
 * When the container assigns the presenter, the presenter is given a reference back to this panel.
 * The presenter then calls UpdateView and PreferencesChanged. UpdateView takes the
 * ChangeLogViewModel owned by the presenter and uses it as the change log's data.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using FTM.Shared;
using FTM.UI.Common.ChangeLogControl;
using FTM.UI.Common.ProjectTabView;
using Microsoft.Practices.ObjectBuilder;

namespace FTM.UI.PlanModule.Views.PlanProjectChangesPanel
{
    public class PlanProjectChangesPanel: UserControl, IPlanProjectChangesPanel
    {
        #region Public Methods

        public PlanProjectChangesPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Properties

        private PlanProjectChangesPanelPresenter _presenter;

        [CreateNew]
        public PlanProjectChangesPanelPresenter Presenter
        {
            get { return _presenter; }
            // Setting the presenter also sets its View to this panel. UpdateView reads _presenter
            // without a null check, so the presenter must be assigned before the first refresh.
            set 
            { 
                _presenter = value;
                _presenter.View = this;
            }
        }

        #endregion

        #region IPlanProjectChangesPanel Members

        /// <summary>
        /// info is a set of flags, and each bit is tested on its own. A value carrying both
        /// ProgramColors and IncludeLivingPeopleOnReports recolours the panel and then refreshes
        /// the log.
        /// </summary>
        public void PreferencesChanged(Common.ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & Common.ProgramSettingsInfoChanged.SettingsChanged.ProgramColors) != 0)
            {
                SetDisplayColors();
            }

            if ((info & Common.ProgramSettingsInfoChanged.SettingsChanged.IncludeLivingPeopleOnReports) != 0)
            {
                UpdateView(false);
            }
        }

        /// <summary>
        /// The model may be null before the presenter is built up. In that case Refresh is skipped
        /// and DataContext stays null. A later call that finds a model binds it then. The layout
        /// and inner controls are refreshed in either case.
        /// </summary>
        public void UpdateView(bool clearOnly)
        {
            var changeLogModel = _presenter.GetModel();

            changeLogModel?.Refresh(clearOnly);

            if (_changeLog.DataContext == null)
            {
                _changeLog.DataContext = changeLogModel;
            }

            _changeLog.UpdateLayout();
            _changeLog.RefreshInnerControls();
        }

        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private ElementHost _elementHost;
        private ChangeLog _changeLog;

        private void SetDisplayColors()
        {
            BackColor = Shared.Settings.Default.ControlLightColor;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null )
            {
                // The presenter is disposed together with the designer components, only on the
                // managed disposal path.
                _presenter?.Dispose();
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this._elementHost = new System.Windows.Forms.Integration.ElementHost();
            this._changeLog = new FTM.UI.Common.ChangeLogControl.ChangeLog();
            this.SuspendLayout();
            // 
            // _elementHost
            // 
            this._elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this._elementHost.Location = new System.Drawing.Point(0, 0);
            this._elementHost.Name = "_elementHost";
            this._elementHost.Size = new System.Drawing.Size(150, 150);
            this._elementHost.TabIndex = 0;
            this._elementHost.Text = "_elementHost";
            this._elementHost.Child = this._changeLog;
            // 
            // PlanProjectChangesPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._elementHost);
            this.Name = "PlanProjectChangesPanel";
            this.ResumeLayout(false);
        }
        #endregion



    }
}
