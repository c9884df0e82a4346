/*
 * Shows the recently used family files as rows in a grid, with a toolbar drop-down and a
 * right-click menu whose actions pass the selected row's file path to the presenter. The presenter
 * is injected through the Presenter property, whose setter links the presenter back to this view
 * and fills the grid at once. Menu enabled states are recalculated at several points: when the
 * grid is refilled, when the selection changes, and each time a menu opens. IsUploading and the
 * start buttons both go through the presenter's root work item, so they need the presenter to be
 * set first. The five start buttons are left/right label pairs, and the "selected" Tag on each
 * left label blocks its command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using FTM.Shared;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library.Commands;
using FTM.Sync.Manager;
using FTM.UI.PlanModule.Views;

namespace FTM.UI.PlanModule
{
    [System.ComponentModel.ToolboxItem(false)]
    [SmartPart]
    public partial class PlanProjectMruPanel : UserControl, IPlanProjectMruPanel
    {
        /// <summary>
        /// Holds the three options items (delete, rename, remove) whose Enabled state is recomputed
        /// every time the options drop-down opens.
        /// </summary>
        private readonly IList<System.Windows.Forms.ToolStripDropDownItem> _mutableItemsDropDownItems
            = new List<System.Windows.Forms.ToolStripDropDownItem>();

        public PlanProjectMruPanel()
        {
            InitializeComponent();
            // The position is computed from the strip's width as set by the designer, before the
            // next line resizes it, so the strip sits 1 px inside the panel's right edge and 2 px
            // from its top.
            this.toolStrip.Location = new Point(this.panelMRUArea.Width - this.toolStrip.Width - 1, 2);
            // The strip is sized to fit its two items plus 4 px, e.g. items 70 and 24 px wide give
            // a 98 px strip.
            this.toolStrip.Width = (this.toolStrip.Items[0].Width + this.toolStrip.Items[1].Width) + 4;
            this.toolStrip.Renderer = new MruToolStripRenderer();
            this.tsbOpen.Image = GlobalResources.OpenProject;

            lblBtnFamilySearchLeft.Visible = true;
            lblBtnFamilySearchRight.Visible = true;

            // Replaces the fixed designer colors with the current settings colors;
            // PreferencesChanged calls it again later.
            SetDisplayColors();

            HelpUtility.SetHelpKeyword(this, "z_CS_Help\\the_plan_workspace.htm");
            this.HelpRequested += HelpUtility.HandleHelpRequested;
            this.tsbOptions.DropDownOpening += TsbOptions_DropDownOpening;
            _mutableItemsDropDownItems.Add(tsbOptionsDelete);
            _mutableItemsDropDownItems.Add(tsbOptionsRename);
            _mutableItemsDropDownItems.Add(tbsOptionsRemove);
        }

        /// <summary>
        /// The three items are enabled only when the stored MRU list has entries and no tree upload
        /// is running, e.g. an empty list disables all three even while idle.
        /// </summary>
        private void TsbOptions_DropDownOpening(object sender, EventArgs e)
        {
            foreach (var item in _mutableItemsDropDownItems)
            {
                item.Enabled = Settings.Default.MRU.Count > 0 && !this.IsUploading();
            }
        }

        /// <summary>
        /// The service is cast with "as", so a missing service or one of another type gives null
        /// and then false. The result is true only when the sync state reports syncing and the
        /// setting is TreeSyncing. This dereferences Presenter, so it must not be called before the
        /// presenter is injected.
        /// </summary>
        private bool IsUploading()
        {
            var syncManager = this.Presenter.WorkItem.RootWorkItem.Services.Get<FTM.Shared.Services.ISyncService>() as SyncManager;
            var state = syncManager?.GetCurrentState();
            return state != null && state.IsSyncing && FTM.Shared.Settings.Default.SyncValidateState == SyncValidateState.TreeSyncing;
        }

        /// <summary>
        /// CreateNew tells the object builder to create a new presenter and assign it through this
        /// setter. The setter calls DisplayMruList with null, so no row is marked as the open file
        /// on the first fill.
        /// </summary>
        [CreateNew]
        public PlanProjectMruPanelPresenter Presenter
        {
            get
            {
                return this._presenter;
            }
            set
            {
                this._presenter = value;
                this._presenter.View = this;

                // populate the grid with the MRU list
                DisplayMruList(null);
            }
        }
        private PlanProjectMruPanelPresenter _presenter;

        public void Activating()
        {

        }

        public void Deactivating()
        {

        }

        /// <summary>
        /// Takes all panel, caption, toolbar and selection colors from the current settings.
        /// </summary>
        private void SetDisplayColors()
        {
            this.BackColor = Settings.Default.BackgroundPanel;
            this.panelMRUArea.BackColor = Settings.Default.ControlColor;
            this.panelMRUArea.BorderColor = Settings.Default.GrayTextColor;
            this.panelMRUArea.CaptionForeColor = Settings.Default.ControlTextColor;
            this.panelMRUArea.CaptionGradientBegin = Settings.Default.ControlDarkColor;
            this.panelMRUArea.CaptionGradientEnd = Settings.Default.ControlDarkDarkColor;
            this.toolStrip.BackColor = Settings.Default.ControlColor;
            this.mruGrid.RowsDefaultCellStyle.SelectionBackColor = Settings.Default.ControlDarkDarkColor;
        }

        /// <summary>
        /// Tests the Colors bit of the flags value, so changes that do not include colors leave the
        /// display as it is.
        /// </summary>
        void IPlanProjectMruPanel.PreferencesChanged(FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if ((info & FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged.Colors) != 0)
            {
                SetDisplayColors();
            }
        }

        /// <summary>
        /// Rebuilds the grid from scratch from the presenter's date-keyed list. Files that still
        /// exist become rows, and files missing on disk are dropped from the stored MRU setting
        /// rather than shown.
        /// </summary>
        public void DisplayMruList(string currentFtmDatabase)
        {
            // clear the rows
            this.mruGrid.Rows.Clear();

            // retrieve the MRU list of databases
            var list = this._presenter.GetMruList();
            var rows = new List<MruGridRow>();
            if (list != null && list.Count > 0)
            {
                MruGridRow row = null;

                // create the grid rows
                foreach (DateTime date in list.Keys)
                {
                    if (list.TryGetValue(date, out string file))
                    {
                        if (File.Exists(file))
                        {
                            row = new MruGridRow(this.mruGrid, file, date);

                            // mark the currently-open file
                            if (!string.IsNullOrEmpty(currentFtmDatabase) && file == currentFtmDatabase)
                            {
                                // The date column of the open file shows the now-open text
                                // instead; the menu handlers below compare against this text to
                                // stop the open file being reopened.
                                row.Cells[1].Value = GlobalStrings.MruListFileNowOpen;
                            }

                            rows.Add(row);
                        }
                        else
                        {
                            // A missing file is deleted from the persisted MRU setting, so it will
                            // not come back on the next fill.
                            Settings.Default.MRU.Remove(Settings.Default.MRU.Find(file));
                        }
                    }
                }

                // add the rows to the grid
                if (0 < rows.Count && 0 < this.mruGrid.Columns.Count)
                {
                    this.mruGrid.Rows.AddRange(rows.ToArray());
                }
            }

            // Open starts enabled only when rows exist and one is selected; the next check then
            // turns it off if the selected row is the file marked as now open.
            this.tsbOpen.Enabled = this.mruGrid.Rows.Count != 0 && this.mruGrid.SelectedRows.Count != 0;
            if (this.mruGrid.SelectedRows.Count > 0 && this.mruGrid.SelectedRows[0].Cells.Count > 1)
            {
                this.tsbOpen.Enabled &= (string)this.mruGrid.SelectedRows[0].Cells[1].Value != GlobalStrings.MruListFileNowOpen;
            }
            // Stays disabled after a refill until a selection change enables it again.
            this.tsbOpenTreeInWindow.Enabled = false;
            // Rename, delete and remove depend only on whether the grid has rows, not on which row
            // is selected.
            this.tsbOptionsRename.Enabled = this.mruGrid.Rows.Count != 0;
            this.tsbOptionsDelete.Enabled = this.mruGrid.Rows.Count != 0;

            this.tbsOptionsRemove.Enabled = this.mruGrid.Rows.Count != 0;
        }

        /// <summary>
        /// 0 = New; 1 = Import; 2 = Download; 3 = FamilySearch; 4 = Cloud sync
        /// </summary>
        /// <param name="buttonID"></param>
        public void SelectStartButton(int buttonID)
        {
            // Each pair gets the selected images and the "selected" tag only when its index
            // matches, so any other value such as -1 or 5 shows all five buttons as unselected.
            lblBtnNewLeft.Tag = (buttonID == 0 ? "selected" : string.Empty);
            lblBtnNewLeft.Image = (buttonID == 0 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_left : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left);
            lblBtnNewRight.Image = (buttonID == 0 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_right : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right);

            lblBtnImportLeft.Tag = (buttonID == 1 ? "selected" : string.Empty);
            lblBtnImportLeft.Image = (buttonID == 1 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_left : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left);
            lblBtnImportRight.Image = (buttonID == 1 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_right : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right);

            lblBtnDownloadLeft.Tag = (buttonID == 2 ? "selected" : string.Empty);
            lblBtnDownloadLeft.Image = (buttonID == 2 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_left : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left);
            lblBtnDownloadRight.Image = (buttonID == 2 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_right : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right);

            lblBtnFamilySearchLeft.Tag = (buttonID == 3 ? "selected" : string.Empty);
            lblBtnFamilySearchLeft.Image = (buttonID == 3 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_left : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left);
            lblBtnFamilySearchRight.Image = (buttonID == 3 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_right : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right);

            lblBtnCloudSyncLeft.Tag = (buttonID == 4 ? "selected" : string.Empty);
            lblBtnCloudSyncLeft.Image = (buttonID == 4 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_left : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_left);
            lblBtnCloudSyncRight.Image = (buttonID == 4 ? global::FTM.UI.PlanModule.Properties.Resources.btn_selected_right : global::FTM.UI.PlanModule.Properties.Resources.btn_notSelected_right);
        }

        #region Event handlers

        /// <summary>
        /// The bounds check skips the header row, whose index is -1. Existence is checked again
        /// because the file can disappear after the list was built; a missing file is reported,
        /// removed from the MRU and not opened.
        /// </summary>
        private void mruGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (0 <= e.RowIndex && e.RowIndex < this.mruGrid.Rows.Count)
            {
                if (this.mruGrid.Rows[e.RowIndex] is MruGridRow mruGridRow)
                {
                    if (!new FileInfo(mruGridRow.File).Exists)
                    {
                        MessageBox.Show(string.Format(GlobalStrings.PlanOpenDB_FileDoesNotExist, mruGridRow.File), GlobalStrings.PlanOpenDB_FileDoesNotExistTitle);
                        this._presenter.RemoveFtmDatabaseFromMru(mruGridRow.File);
                        return;
                    }
                    this._presenter.OpenFtmDatabase(mruGridRow.File);
                }
            }
        }

        /// <summary>
        /// Open is allowed for any file other than the presenter's current database. If
        /// CurrentFtmDatabase is null, string.CompareTo(null) returns a positive value, so every
        /// row can be opened. When the selected row is not an MruGridRow, the states stay as they
        /// were.
        /// </summary>
        private void mruGrid_SelectionChanged(object sender, EventArgs e)
        {
            // enable/disable based on selection count
            if (this.mruGrid.SelectedRows.Count > 0)
            {
                if (this.mruGrid.SelectedRows[0] is MruGridRow row)
                {
                    string selectedTreeLocation = row.File;
                    this.tsbOpen.Enabled = this.tsbOptionsOpen.Enabled = selectedTreeLocation.CompareTo(this._presenter.CurrentFtmDatabase) != 0;
                    this.tsbOpenTreeInWindow.Enabled = (selectedTreeLocation.CompareTo(this._presenter.CurrentFtmDatabase) != 0);
                }
            }
            else
            {
                this.tsbOpen.Enabled = false;
                this.tsbOptionsOpen.Enabled = false;
                this.tsbOpenTreeInWindow.Enabled = false;
            }
        }

        private void mruGrid_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks on headers or on empty grid space are ignored, so the selection does not
            // change.
            var info = this.mruGrid.HitTest(e.X, e.Y);
            if (info.Type != DataGridViewHitTestType.Cell)
            {
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                // Right-click selects the row under the pointer before the context menu opens, so
                // the menu acts on that row and not on the previous selection.
                this.mruGrid.Rows[info.RowIndex].Selected = true;
                this.mruGrid.CurrentCell = this.mruGrid[0, info.RowIndex];
                this.mruGrid.Focus();
            }
        }

        // The highlighted row in the grid doesn't encompass the column width
        //	correctly. This code resolves the issue by toggling the enables.
        private void mruGrid_VisibleChanged(object sender, EventArgs e)
        {
            if (this.mruGrid.Visible)
            {
                this.mruGrid.Enabled = false;
                this.mruGrid.Enabled = true;
            }
        }

        /// <summary>
        /// Like the other row handlers, this acts on the first selected row only; MultiSelect is
        /// off, so that is the only selected row.
        /// </summary>
        private void openTreeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.mruGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (this.mruGrid.SelectedRows[0] is MruGridRow row)
            {
                this._presenter.OpenFtmDatabase(row.File);
            }
        }

        private void openTreeInNewWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.mruGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (this.mruGrid.SelectedRows[0] is MruGridRow row)
            {
                this._presenter.OpenFtmDatabaseInNewWindow(row.File);
            }
        }

        private void renameItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.mruGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (this.mruGrid.SelectedRows[0] is MruGridRow row)
            {
                this._presenter.RenameFtmDatabase(row.File);
            }
        }

        private void deleteItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.mruGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (this.mruGrid.SelectedRows[0] is MruGridRow row)
            {
                this._presenter.DeleteFtmDatabase(row.File);
            }
        }

        private void removeItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.mruGrid.SelectedRows.Count <= 0)
            {
                return;
            }

            if (this.mruGrid.SelectedRows[0] is MruGridRow row)
            {
                this._presenter.RemoveFtmDatabaseFromMru(row.File);
            }
        }

        /// <summary>
        /// Needs no selection, so it stays available even when the grid is empty.
        /// </summary>
        private void browseItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._presenter.BrowseForFtmDatabase();
        }

        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Open is disabled when the selected row's date cell holds the now-open text. Open in
            // new window always follows the same state.
            this.openTreeToolStripMenuItem.Enabled = this.mruGrid.Rows.Count != 0 && this.mruGrid.SelectedRows.Count != 0 && (string)this.mruGrid.SelectedRows[0].Cells[1].Value != GlobalStrings.MruListFileNowOpen;
            this.openTreeInNewWindowToolStripMenuItem.Enabled = this.openTreeToolStripMenuItem.Enabled;
            // Unlike the options drop-down, which counts stored MRU entries, these checks count
            // grid rows, and upload activity disables all three edit items.
            bool enabled = !this.IsUploading() && this.mruGrid.Rows.Count != 0;
            this.renameTreeToolStripMenuItem.Enabled = enabled;
            this.deleteTreeToolStripMenuItem.Enabled = enabled;
            this.removeItemToolStripMenuItem.Enabled = enabled;
        }

        /// <summary>
        /// Each start button runs its named root command only when it is not already the selected
        /// button, so clicking the highlighted one does nothing.
        /// </summary>
        private void lblBtnNewLeft_Click(object sender, EventArgs e)
        {
            if ((string)lblBtnNewLeft.Tag != "selected")
            {
                this._presenter.WorkItem.RootWorkItem.Commands["CreateNewDatabase"].Execute();
            }
        }

        private void lblBtnImportLeft_Click(object sender, EventArgs e)
        {
            if ((string)lblBtnImportLeft.Tag != "selected")
            {
                ((MyCommand)this._presenter.WorkItem.RootWorkItem.Commands["ImportNewDatabase"]).Execute(new EventArgs<bool>(false));
            }
        }

        private void lblBtnDownloadLeft_Click(object sender, EventArgs e)
        {
            if ((string)lblBtnDownloadLeft.Tag != "selected")
            {
                this._presenter.WorkItem.RootWorkItem.Commands["DownloadNewDatabase"].Execute();
            }
        }

        private void lblBtnFamilySearchLeft_Click(object sender, EventArgs e)
        {
            if ((string)lblBtnFamilySearchLeft.Tag != "selected")
            {
                this._presenter.WorkItem.RootWorkItem.Commands["DownloadFamilySearch"].Execute();
            }
        }

        private void lblBtnCloudSyncLeft_Click(object sender, EventArgs e)
        {
            if ((string)lblBtnCloudSyncLeft.Tag != "selected")
            {
                this._presenter.WorkItem.RootWorkItem.Commands["CloudSync"].Execute();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Disposing the container also disposes the context menu, which was registered with it in
        /// InitializeComponent, before the base control cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
