using System;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// The Current Tree tab's left column: the tree summary, under it the sharing panel that fits
    /// the open tree (shared or not shared) and the cloud backup widget.
    /// </summary>
    [ToolboxItem(false)]
    [SmartPart]
    public class PlanProjectSummaryContainerControl : UserControl, IPlanProjectSummaryContainerControl
    {
        private PlanProjectSummaryContainerControlPresenter _presenter;
        private PlanProjectSummaryPanel _summaryPanel;
        private PlanProjectTreeVaultPanel _treeVaultPanel;
        private Control _sharingPanel;
        private int _sharingPanelHeight;

        [CreateNew]
        public PlanProjectSummaryContainerControlPresenter Presenter
        {
            get { return _presenter; }
            set
            {
                _presenter = value;
                _presenter.View = this;
                _summaryPanel = _presenter.GetProjectSummaryPanel();
                _summaryPanel.Dock = DockStyle.Fill;
                Controls.Add(_summaryPanel);
            }
        }

        public void ShowSyncNotSharedPanel()
        {
            var panel = _presenter.GetProjectSharingNotSharedPanel();
            if (panel.Presenter.SummaryContainer == null)
            {
                panel.Presenter.SummaryContainer = this;
                panel.SharedPanelExapandedCollapsed = SharingPanelExpandedCollapsed;
                panel.SharedPanelBeginExpand = SharingPanelBeginExpand;
            }

            ShowSharingPanel(panel);
        }

        public void ShowSyncSharedPanel()
        {
            var panel = _presenter.GetProjectSharingSharedPanel();
            if (panel.Presenter.SummaryContainer == null)
            {
                panel.Presenter.SummaryContainer = this;
                panel.SharedPanelExapandedCollapsed = SharingPanelExpandedCollapsed;
                panel.SharedPanelBeginExpand = SharingPanelBeginExpand;
            }

            ShowSharingPanel(panel);
        }

        public void Activating()
        {
            _summaryPanel.Activating();
        }

        public void Deactivating()
        {
            _summaryPanel.Deactivating();
        }

        /// <summary>Puts the panel at the bottom in place of the other sharing panel, with the cloud backup widget under it.</summary>
        private void ShowSharingPanel(Control panel)
        {
            if (_treeVaultPanel == null)
            {
                _treeVaultPanel = _presenter.GetProjectTreeVaultPanel();
                _treeVaultPanel.Dock = DockStyle.Bottom;
                Controls.Add(_treeVaultPanel);
            }

            if (_sharingPanel == panel)
                return;
            if (_sharingPanel != null)
                Controls.Remove(_sharingPanel);
            _sharingPanel = panel;
            _sharingPanelHeight = panel.Height;
            panel.Dock = DockStyle.Bottom;
            Controls.Add(panel);
            _treeVaultPanel.SendToBack();
            _summaryPanel.BringToFront();
        }

        /// <summary>The sharing panel takes the height of its caption panel once that has expanded or collapsed.</summary>
        private void SharingPanelExpandedCollapsed(object sender, int height)
        {
            ((Control)sender).Height = height;
        }

        /// <summary>An expanding sharing panel gets its full height back, so its caption panel has room to grow.</summary>
        private void SharingPanelBeginExpand(object sender, EventArgs e)
        {
            ((Control)sender).Height = _sharingPanelHeight;
        }
    }
}
