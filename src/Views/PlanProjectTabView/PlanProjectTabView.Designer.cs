namespace FTM.UI.PlanModule.Views.PlanProjectTabView
{
    partial class PlanProjectTabView
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this._panelTabPlanArea = new System.Windows.Forms.Panel();
            this._panelTabArea = new FTM.UI.Common.Panel3D();
            this._tabChanges = new FTM.UI.Common.TabButton();
            this._tabTasks = new FTM.UI.Common.TabButton();
            this._panelTabPlanArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelTabPlanArea
            // 
            this._panelTabPlanArea.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._panelTabPlanArea.Controls.Add(this._tabTasks);
            this._panelTabPlanArea.Controls.Add(this._tabChanges);
            this._panelTabPlanArea.Controls.Add(this._panelTabArea);
            this._panelTabPlanArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panelTabPlanArea.Location = new System.Drawing.Point(0, 0);
            this._panelTabPlanArea.Name = "_panelTabPlanArea";
            this._panelTabPlanArea.Size = new System.Drawing.Size(707, 395);
            this._panelTabPlanArea.TabIndex = 1;
            // 
            // _panelTabArea
            // 
            this._panelTabArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._panelTabArea.AutoScroll = true;
            this._panelTabArea.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this._panelTabArea.Draw3D = false;
            this._panelTabArea.GradientBegin = System.Drawing.Color.Empty;
            this._panelTabArea.GradientEnd = System.Drawing.Color.Empty;
            this._panelTabArea.Location = new System.Drawing.Point(0, 25);
            this._panelTabArea.Name = "_panelTabArea";
            this._panelTabArea.Padding = new System.Windows.Forms.Padding(2, 2, 4, 4);
            this._panelTabArea.Size = new System.Drawing.Size(707, 370);
            this._panelTabArea.TabIndex = 3;
            // 
            // _tabChanges
            // 
            this._tabChanges.AutoEllipsis = true;
            this._tabChanges.Cursor = System.Windows.Forms.Cursors.Hand;
            this._tabChanges.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._tabChanges.Location = new System.Drawing.Point(103, 0);
            this._tabChanges.Name = "_tabChanges";
            this._tabChanges.Size = new System.Drawing.Size(100, 25);
            this._tabChanges.State = System.Windows.Forms.VisualStyles.PushButtonState.Default;
            this._tabChanges.TabIndex = 2;
            this._tabChanges.Text = "Change Log";
            this._tabChanges.UseVisualStyleBackColor = false;
            this._tabChanges.Click += new System.EventHandler(this._tabChanges_Click);
            // 
            // _tabTasks
            // 
            this._tabTasks.AutoEllipsis = true;
            this._tabTasks.Cursor = System.Windows.Forms.Cursors.Hand;
            this._tabTasks.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._tabTasks.Location = new System.Drawing.Point(5, 0);
            this._tabTasks.Name = "_tabTasks";
            this._tabTasks.Size = new System.Drawing.Size(100, 25);
            this._tabTasks.State = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
            this._tabTasks.TabIndex = 1;
            this._tabTasks.Text = "Tasks";
            this._tabTasks.UseVisualStyleBackColor = false;
            this._tabTasks.Click += new System.EventHandler(this._tabTasks_Click);
            // 
            // PlanProjectTabView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this._panelTabPlanArea);
            this.Name = "PlanProjectTabView";
            this.Size = new System.Drawing.Size(707, 395);
            this._panelTabPlanArea.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel _panelTabPlanArea;
        private FTM.UI.Common.TabButton _tabTasks;
        private FTM.UI.Common.TabButton _tabChanges;
        private FTM.UI.Common.Panel3D _panelTabArea;
    }
}
