namespace FTM.UI.PlanModule
{
    partial class PlanProjectSharingNotSharedPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenter != null) _presenter.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanProjectSharingNotSharedPanel));
            this.panelSummary = new FTM.UI.Common.CaptionPanel();
            this.panelLayout = new System.Windows.Forms.TableLayoutPanel();
            this.panelSyncStatus = new System.Windows.Forms.TableLayoutPanel();
            this.lblSyncState = new System.Windows.Forms.Label();
            this.picTreeSyncedState = new System.Windows.Forms.Integration.ElementHost();
            this.lblSyncStateDetails = new System.Windows.Forms.Label();
            this.lblDivider = new System.Windows.Forms.Label();
            this.lblEasy = new System.Windows.Forms.Label();
            this.lblAccess = new System.Windows.Forms.Label();
            this.lblChanges = new System.Windows.Forms.Label();
            this.btnUpload = new System.Windows.Forms.Button();
            this.lblBenefits = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panelSummary.SuspendLayout();
            this.panelLayout.SuspendLayout();
            this.panelSyncStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelSummary
            // 
            this.panelSummary.AnimationEnabled = true;
            this.panelSummary.AnimationHeightStep = 30;
            this.panelSummary.AnimationInterval = 10;
            this.panelSummary.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(245)))), ((int)(((byte)(249)))));
            this.panelSummary.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panelSummary.BorderRoundedBottom = true;
            this.panelSummary.BorderRoundedTop = true;
            this.panelSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSummary.CaptionFont = null;
            this.panelSummary.CaptionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(64)))), ((int)(((byte)(96)))));
            this.panelSummary.CaptionGradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(178)))), ((int)(((byte)(201)))));
            this.panelSummary.CaptionGradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(116)))), ((int)(((byte)(160)))));
            this.panelSummary.CaptionGradientPaint = false;
            this.panelSummary.CaptionHeight = 27;
            resources.ApplyResources(this.panelSummary, "panelSummary");
            this.panelSummary.CaptionTextWidth = -1;
            this.panelSummary.CaptionVisible = true;
            this.panelSummary.Controls.Add(this.panelLayout);
            this.panelSummary.Exapandable = false;
            this.panelSummary.ExpanderShiftX = -10;
            this.panelSummary.ExpanderShiftY = 4;
            this.panelSummary.ExpanderVisibility = false;
            this.panelSummary.FixResize = false;
            this.panelSummary.IsExpanded = true;
            this.panelSummary.Name = "panelSummary";
            this.panelSummary.PanelGradientPaint = false;
            this.panelSummary.Resize += new System.EventHandler(this.panelSummary_Resize);
            // 
            // panelLayout
            // 
            resources.ApplyResources(this.panelLayout, "panelLayout");
            this.panelLayout.Controls.Add(this.panelSyncStatus, 0, 0);
            this.panelLayout.Controls.Add(this.lblDivider, 0, 2);
            this.panelLayout.Controls.Add(this.lblEasy, 0, 4);
            this.panelLayout.Controls.Add(this.lblAccess, 0, 5);
            this.panelLayout.Controls.Add(this.lblChanges, 0, 6);
            this.panelLayout.Controls.Add(this.btnUpload, 0, 8);
            this.panelLayout.Controls.Add(this.lblBenefits, 0, 3);
            this.panelLayout.Name = "panelLayout";
            // 
            // panelSyncStatus
            // 
            resources.ApplyResources(this.panelSyncStatus, "panelSyncStatus");
            this.panelSyncStatus.Controls.Add(this.lblSyncState, 0, 0);
            this.panelSyncStatus.Controls.Add(this.picTreeSyncedState, 1, 0);
            this.panelSyncStatus.Controls.Add(this.lblSyncStateDetails, 0, 1);
            this.panelSyncStatus.Name = "panelSyncStatus";
            // 
            // lblSyncState
            // 
            resources.ApplyResources(this.lblSyncState, "lblSyncState");
            this.lblSyncState.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.lblSyncState.Name = "lblSyncState";
            // 
            // picTreeSyncedState
            // 
            resources.ApplyResources(this.picTreeSyncedState, "picTreeSyncedState");
            this.picTreeSyncedState.Name = "picTreeSyncedState";
            this.picTreeSyncedState.TabStop = false;
            this.toolTip1.SetToolTip(this.picTreeSyncedState, resources.GetString("picTreeSyncedState.ToolTip"));
            this.picTreeSyncedState.ChildChanged += new System.EventHandler<System.Windows.Forms.Integration.ChildChangedEventArgs>(this.PicTreeSyncedState_ChildChanged);
            this.picTreeSyncedState.Child = null;
            // 
            // lblSyncStateDetails
            // 
            this.lblSyncStateDetails.AutoEllipsis = true;
            this.panelSyncStatus.SetColumnSpan(this.lblSyncStateDetails, 2);
            resources.ApplyResources(this.lblSyncStateDetails, "lblSyncStateDetails");
            this.lblSyncStateDetails.Name = "lblSyncStateDetails";
            // 
            // lblDivider
            // 
            this.lblDivider.BackColor = System.Drawing.Color.Silver;
            resources.ApplyResources(this.lblDivider, "lblDivider");
            this.lblDivider.Name = "lblDivider";
            // 
            // lblEasy
            // 
            this.lblEasy.AutoEllipsis = true;
            resources.ApplyResources(this.lblEasy, "lblEasy");
            this.lblEasy.Name = "lblEasy";
            // 
            // lblAccess
            // 
            resources.ApplyResources(this.lblAccess, "lblAccess");
            this.lblAccess.AutoEllipsis = true;
            this.lblAccess.Name = "lblAccess";
            this.lblAccess.Click += new System.EventHandler(this.label6_Click);
            // 
            // lblChanges
            // 
            resources.ApplyResources(this.lblChanges, "lblChanges");
            this.lblChanges.AutoEllipsis = true;
            this.lblChanges.Name = "lblChanges";
            // 
            // btnUpload
            // 
            resources.ApplyResources(this.btnUpload, "btnUpload");
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new System.EventHandler(this.button1_Click);
            // 
            // lblBenefits
            // 
            resources.ApplyResources(this.lblBenefits, "lblBenefits");
            this.lblBenefits.Name = "lblBenefits";
            // 
            // PlanProjectSharingNotSharedPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelSummary);
            this.Name = "PlanProjectSharingNotSharedPanel";
            this.panelSummary.ResumeLayout(false);
            this.panelLayout.ResumeLayout(false);
            this.panelLayout.PerformLayout();
            this.panelSyncStatus.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        

        public FTM.UI.Common.CaptionPanel panelSummary;
        private System.Windows.Forms.Label lblDivider;
        private System.Windows.Forms.Label lblAccess;
        private System.Windows.Forms.Label lblEasy;
        private System.Windows.Forms.Label lblSyncState;
        private System.Windows.Forms.Integration.ElementHost picTreeSyncedState;
        private System.Windows.Forms.Label lblChanges;
        private System.Windows.Forms.Label lblSyncStateDetails;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel panelLayout;
        private System.Windows.Forms.Button btnUpload;
        private System.Windows.Forms.TableLayoutPanel panelSyncStatus;
        private System.Windows.Forms.Label lblBenefits;
    }
}
