namespace FTM.UI.PlanModule
{
    partial class TaskFilterDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskFilterDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonClearFilter = new System.Windows.Forms.Button();
            this.listViewCategories = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.helpProvider.SetHelpKeyword(this.buttonOK, resources.GetString("buttonOK.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonOK, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonOK.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonOK, resources.GetString("buttonOK.HelpString"));
            this.buttonOK.Name = "buttonOK";
            this.helpProvider.SetShowHelp(this.buttonOK, ((bool)(resources.GetObject("buttonOK.ShowHelp"))));
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpProvider.SetHelpKeyword(this.buttonCancel, resources.GetString("buttonCancel.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonCancel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonCancel.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonCancel, resources.GetString("buttonCancel.HelpString"));
            this.buttonCancel.Name = "buttonCancel";
            this.helpProvider.SetShowHelp(this.buttonCancel, ((bool)(resources.GetObject("buttonCancel.ShowHelp"))));
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.helpProvider.SetHelpKeyword(this.buttonHelp, resources.GetString("buttonHelp.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonHelp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonHelp.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonHelp, resources.GetString("buttonHelp.HelpString"));
            this.buttonHelp.Name = "buttonHelp";
            this.helpProvider.SetShowHelp(this.buttonHelp, ((bool)(resources.GetObject("buttonHelp.ShowHelp"))));
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.helpProvider.SetHelpKeyword(this.label1, resources.GetString("label1.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.label1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label1.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.label1, resources.GetString("label1.HelpString"));
            this.label1.Name = "label1";
            this.helpProvider.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.helpProvider.SetHelpKeyword(this.buttonSelectAll, resources.GetString("buttonSelectAll.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonSelectAll, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonSelectAll.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonSelectAll, resources.GetString("buttonSelectAll.HelpString"));
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.helpProvider.SetShowHelp(this.buttonSelectAll, ((bool)(resources.GetObject("buttonSelectAll.ShowHelp"))));
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // buttonClearFilter
            // 
            resources.ApplyResources(this.buttonClearFilter, "buttonClearFilter");
            this.helpProvider.SetHelpKeyword(this.buttonClearFilter, resources.GetString("buttonClearFilter.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonClearFilter, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonClearFilter.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonClearFilter, resources.GetString("buttonClearFilter.HelpString"));
            this.buttonClearFilter.Name = "buttonClearFilter";
            this.helpProvider.SetShowHelp(this.buttonClearFilter, ((bool)(resources.GetObject("buttonClearFilter.ShowHelp"))));
            this.buttonClearFilter.UseVisualStyleBackColor = true;
            this.buttonClearFilter.Click += new System.EventHandler(this.buttonClearFilter_Click);
            // 
            // listViewCategories
            // 
            resources.ApplyResources(this.listViewCategories, "listViewCategories");
            this.listViewCategories.CheckBoxes = true;
            this.listViewCategories.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewCategories.FullRowSelect = true;
            this.listViewCategories.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.helpProvider.SetHelpKeyword(this.listViewCategories, resources.GetString("listViewCategories.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.listViewCategories, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("listViewCategories.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.listViewCategories, resources.GetString("listViewCategories.HelpString"));
            this.listViewCategories.Name = "listViewCategories";
            this.helpProvider.SetShowHelp(this.listViewCategories, ((bool)(resources.GetObject("listViewCategories.ShowHelp"))));
            this.listViewCategories.ShowItemToolTips = true;
            this.listViewCategories.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewCategories.UseCompatibleStateImageBehavior = false;
            this.listViewCategories.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // helpProvider
            // 
            resources.ApplyResources(this.helpProvider, "helpProvider");
            // 
            // TaskFilterDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.listViewCategories);
            this.Controls.Add(this.buttonClearFilter);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaskFilterDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.Button buttonClearFilter;
        private System.Windows.Forms.ListView listViewCategories;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.HelpProvider helpProvider;
    }
}
