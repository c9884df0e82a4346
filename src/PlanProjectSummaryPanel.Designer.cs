namespace FTM.UI.PlanModule {
	partial class PlanProjectSummaryPanel {
		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.Label valueRootPerson;
		private System.Windows.Forms.Label valueFileSize;
		private System.Windows.Forms.Label valuePeopleCount;
		private System.Windows.Forms.Label valueMarriageCount;
		private System.Windows.Forms.Label labelCurrentPerson;
		private System.Windows.Forms.Label valueCurrentPerson;
		private System.Windows.Forms.Label valueCreationDate;
		private System.Windows.Forms.Label labelCreationDate;
		private System.Windows.Forms.Label valueLastSaved;
		private System.Windows.Forms.Label labelLastSaved;
		private System.Windows.Forms.Label valueLastBackup;
		private System.Windows.Forms.Label labelLastBackup;
		public System.Windows.Forms.Button btnIndex;
		public FTM.UI.Common.CaptionPanel panelSummary;
		public System.Windows.Forms.Button moreStatisticsButton;
		private System.Windows.Forms.Label valueRootPersonLifespan;
		private System.Windows.Forms.Label valueCurrentPersonLifespan;
		private System.Windows.Forms.PictureBox pictRootPerson;
		private System.Windows.Forms.PictureBox pictCurrentPerson;
		private System.Windows.Forms.PictureBox pictPeople;
		private System.Windows.Forms.Label labelPeople;
		private System.Windows.Forms.PictureBox pictMarriages;
		private System.Windows.Forms.Label labelMarriages;
		private System.Windows.Forms.PictureBox pictFileSize;
		private System.Windows.Forms.Label labelFileSize;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lable1;
		
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (_presenter != null) {
					_presenter.Dispose();
				}
				if (components != null) {
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		
		private void InitializeComponent() {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof (PlanProjectSummaryPanel));
      this.panelSummary = new FTM.UI.Common.CaptionPanel();
      this.label1 = new System.Windows.Forms.Label();
      this.lable1 = new System.Windows.Forms.Label();
      this.btnIndex = new System.Windows.Forms.Button();
      this.pictRootPerson = new System.Windows.Forms.PictureBox();
      this.valueRootPerson = new System.Windows.Forms.Label();
      this.valueRootPersonLifespan = new System.Windows.Forms.Label();
      this.labelCurrentPerson = new System.Windows.Forms.Label();
      this.pictCurrentPerson = new System.Windows.Forms.PictureBox();
      this.valueCurrentPerson = new System.Windows.Forms.Label();
      this.valueCurrentPersonLifespan = new System.Windows.Forms.Label();
      this.pictPeople = new System.Windows.Forms.PictureBox();
      this.labelPeople = new System.Windows.Forms.Label();
      this.valuePeopleCount = new System.Windows.Forms.Label();
      this.pictMarriages = new System.Windows.Forms.PictureBox();
      this.labelMarriages = new System.Windows.Forms.Label();
      this.valueMarriageCount = new System.Windows.Forms.Label();
      this.pictFileSize = new System.Windows.Forms.PictureBox();
      this.labelFileSize = new System.Windows.Forms.Label();
      this.valueFileSize = new System.Windows.Forms.Label();
      this.labelCreationDate = new System.Windows.Forms.Label();
      this.labelLastSaved = new System.Windows.Forms.Label();
      this.valueLastSaved = new System.Windows.Forms.Label();
      this.labelLastBackup = new System.Windows.Forms.Label();
      this.valueLastBackup = new System.Windows.Forms.Label();
      this.valueCreationDate = new System.Windows.Forms.Label();
      this.moreStatisticsButton = new System.Windows.Forms.Button();
      this.panelSummary.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictRootPerson)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictCurrentPerson)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictPeople)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictMarriages)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictFileSize)).BeginInit();
      this.SuspendLayout();
      // 
      // panelSummary
      // 
      resources.ApplyResources(this.panelSummary, "panelSummary");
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
      this.panelSummary.CaptionTextWidth = -1;
      this.panelSummary.CaptionVisible = true;
      this.panelSummary.Controls.Add(this.label1);
      this.panelSummary.Controls.Add(this.lable1);
      this.panelSummary.Controls.Add(this.btnIndex);
      this.panelSummary.Controls.Add(this.pictRootPerson);
      this.panelSummary.Controls.Add(this.valueRootPerson);
      this.panelSummary.Controls.Add(this.valueRootPersonLifespan);
      this.panelSummary.Controls.Add(this.labelCurrentPerson);
      this.panelSummary.Controls.Add(this.pictCurrentPerson);
      this.panelSummary.Controls.Add(this.valueCurrentPerson);
      this.panelSummary.Controls.Add(this.valueCurrentPersonLifespan);
      this.panelSummary.Controls.Add(this.pictPeople);
      this.panelSummary.Controls.Add(this.labelPeople);
      this.panelSummary.Controls.Add(this.valuePeopleCount);
      this.panelSummary.Controls.Add(this.pictMarriages);
      this.panelSummary.Controls.Add(this.labelMarriages);
      this.panelSummary.Controls.Add(this.valueMarriageCount);
      this.panelSummary.Controls.Add(this.pictFileSize);
      this.panelSummary.Controls.Add(this.labelFileSize);
      this.panelSummary.Controls.Add(this.valueFileSize);
      this.panelSummary.Controls.Add(this.labelCreationDate);
      this.panelSummary.Controls.Add(this.labelLastSaved);
      this.panelSummary.Controls.Add(this.valueLastSaved);
      this.panelSummary.Controls.Add(this.labelLastBackup);
      this.panelSummary.Controls.Add(this.valueLastBackup);
      this.panelSummary.Controls.Add(this.valueCreationDate);
      this.panelSummary.Controls.Add(this.moreStatisticsButton);
      this.panelSummary.FixResize = true;
      this.panelSummary.Name = "panelSummary";
      this.panelSummary.PanelGradientPaint = false;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
      this.label1.Name = "label1";
      // 
      // lable1
      // 
      resources.ApplyResources(this.lable1, "lable1");
      this.lable1.BackColor = System.Drawing.SystemColors.ControlDark;
      this.lable1.Name = "lable1";
      // 
      // btnIndex
      // 
      resources.ApplyResources(this.btnIndex, "btnIndex");
      this.btnIndex.AutoEllipsis = true;
      this.btnIndex.FlatAppearance.BorderSize = 0;
      this.btnIndex.Name = "btnIndex";
      this.btnIndex.UseVisualStyleBackColor = true;
      this.btnIndex.Click += new System.EventHandler(this.btnIndex_Click);
      this.btnIndex.MouseEnter += new System.EventHandler(this.btnIndex_MouseEnter);
      this.btnIndex.MouseLeave += new System.EventHandler(this.btnIndex_MouseLeave);
      // 
      // pictRootPerson
      // 
      resources.ApplyResources(this.pictRootPerson, "pictRootPerson");
      this.pictRootPerson.BackColor = System.Drawing.Color.White;
      this.pictRootPerson.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictRootPerson.Name = "pictRootPerson";
      this.pictRootPerson.TabStop = false;
      // 
      // valueRootPerson
      // 
      resources.ApplyResources(this.valueRootPerson, "valueRootPerson");
      this.valueRootPerson.AutoEllipsis = true;
      this.valueRootPerson.Cursor = System.Windows.Forms.Cursors.Hand;
      this.valueRootPerson.Name = "valueRootPerson";
      this.valueRootPerson.UseMnemonic = false;
      this.valueRootPerson.Click += new System.EventHandler(this.valueRootPerson_Click);
      this.valueRootPerson.MouseEnter += new System.EventHandler(this.person_MouseEnter);
      this.valueRootPerson.MouseLeave += new System.EventHandler(this.person_MouseLeave);
      // 
      // valueRootPersonLifespan
      // 
      resources.ApplyResources(this.valueRootPersonLifespan, "valueRootPersonLifespan");
      this.valueRootPersonLifespan.AutoEllipsis = true;
      this.valueRootPersonLifespan.Cursor = System.Windows.Forms.Cursors.Default;
      this.valueRootPersonLifespan.Name = "valueRootPersonLifespan";
      this.valueRootPersonLifespan.UseMnemonic = false;
      // 
      // labelCurrentPerson
      // 
      resources.ApplyResources(this.labelCurrentPerson, "labelCurrentPerson");
      this.labelCurrentPerson.AutoEllipsis = true;
      this.labelCurrentPerson.Name = "labelCurrentPerson";
      // 
      // pictCurrentPerson
      // 
      resources.ApplyResources(this.pictCurrentPerson, "pictCurrentPerson");
      this.pictCurrentPerson.BackColor = System.Drawing.Color.White;
      this.pictCurrentPerson.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictCurrentPerson.Name = "pictCurrentPerson";
      this.pictCurrentPerson.TabStop = false;
      // 
      // valueCurrentPerson
      // 
      resources.ApplyResources(this.valueCurrentPerson, "valueCurrentPerson");
      this.valueCurrentPerson.AutoEllipsis = true;
      this.valueCurrentPerson.Cursor = System.Windows.Forms.Cursors.Hand;
      this.valueCurrentPerson.Name = "valueCurrentPerson";
      this.valueCurrentPerson.UseMnemonic = false;
      this.valueCurrentPerson.Click += new System.EventHandler(this.valueCurrentPerson_Click);
      this.valueCurrentPerson.MouseEnter += new System.EventHandler(this.person_MouseEnter);
      this.valueCurrentPerson.MouseLeave += new System.EventHandler(this.person_MouseLeave);
      // 
      // valueCurrentPersonLifespan
      // 
      resources.ApplyResources(this.valueCurrentPersonLifespan, "valueCurrentPersonLifespan");
      this.valueCurrentPersonLifespan.AutoEllipsis = true;
      this.valueCurrentPersonLifespan.Cursor = System.Windows.Forms.Cursors.Default;
      this.valueCurrentPersonLifespan.Name = "valueCurrentPersonLifespan";
      this.valueCurrentPersonLifespan.UseMnemonic = false;
      // 
      // pictPeople
      // 
      resources.ApplyResources(this.pictPeople, "pictPeople");
      this.pictPeople.Name = "pictPeople";
      this.pictPeople.TabStop = false;
      // 
      // labelPeople
      // 
      resources.ApplyResources(this.labelPeople, "labelPeople");
      this.labelPeople.AutoEllipsis = true;
      this.labelPeople.Name = "labelPeople";
      // 
      // valuePeopleCount
      // 
      resources.ApplyResources(this.valuePeopleCount, "valuePeopleCount");
      this.valuePeopleCount.AutoEllipsis = true;
      this.valuePeopleCount.Name = "valuePeopleCount";
      this.valuePeopleCount.UseMnemonic = false;
      // 
      // pictMarriages
      // 
      resources.ApplyResources(this.pictMarriages, "pictMarriages");
      this.pictMarriages.Name = "pictMarriages";
      this.pictMarriages.TabStop = false;
      // 
      // labelMarriages
      // 
      resources.ApplyResources(this.labelMarriages, "labelMarriages");
      this.labelMarriages.AutoEllipsis = true;
      this.labelMarriages.Name = "labelMarriages";
      // 
      // valueMarriageCount
      // 
      resources.ApplyResources(this.valueMarriageCount, "valueMarriageCount");
      this.valueMarriageCount.AutoEllipsis = true;
      this.valueMarriageCount.Name = "valueMarriageCount";
      this.valueMarriageCount.UseMnemonic = false;
      // 
      // pictFileSize
      // 
      resources.ApplyResources(this.pictFileSize, "pictFileSize");
      this.pictFileSize.Name = "pictFileSize";
      this.pictFileSize.TabStop = false;
      // 
      // labelFileSize
      // 
      resources.ApplyResources(this.labelFileSize, "labelFileSize");
      this.labelFileSize.AutoEllipsis = true;
      this.labelFileSize.Name = "labelFileSize";
      // 
      // valueFileSize
      // 
      resources.ApplyResources(this.valueFileSize, "valueFileSize");
      this.valueFileSize.AutoEllipsis = true;
      this.valueFileSize.Name = "valueFileSize";
      this.valueFileSize.UseMnemonic = false;
      // 
      // labelCreationDate
      // 
      resources.ApplyResources(this.labelCreationDate, "labelCreationDate");
      this.labelCreationDate.AutoEllipsis = true;
      this.labelCreationDate.Name = "labelCreationDate";
      // 
      // labelLastSaved
      // 
      resources.ApplyResources(this.labelLastSaved, "labelLastSaved");
      this.labelLastSaved.AutoEllipsis = true;
      this.labelLastSaved.Name = "labelLastSaved";
      // 
      // valueLastSaved
      // 
      resources.ApplyResources(this.valueLastSaved, "valueLastSaved");
      this.valueLastSaved.AutoEllipsis = true;
      this.valueLastSaved.Name = "valueLastSaved";
      this.valueLastSaved.UseMnemonic = false;
      // 
      // labelLastBackup
      // 
      resources.ApplyResources(this.labelLastBackup, "labelLastBackup");
      this.labelLastBackup.AutoEllipsis = true;
      this.labelLastBackup.Name = "labelLastBackup";
      // 
      // valueLastBackup
      // 
      resources.ApplyResources(this.valueLastBackup, "valueLastBackup");
      this.valueLastBackup.AutoEllipsis = true;
      this.valueLastBackup.Name = "valueLastBackup";
      this.valueLastBackup.UseMnemonic = false;
      // 
      // valueCreationDate
      // 
      resources.ApplyResources(this.valueCreationDate, "valueCreationDate");
      this.valueCreationDate.AutoEllipsis = true;
      this.valueCreationDate.Name = "valueCreationDate";
      this.valueCreationDate.UseMnemonic = false;
      // 
      // moreStatisticsButton
      // 
      resources.ApplyResources(this.moreStatisticsButton, "moreStatisticsButton");
      this.moreStatisticsButton.FlatAppearance.BorderSize = 0;
      this.moreStatisticsButton.Name = "moreStatisticsButton";
      this.moreStatisticsButton.UseVisualStyleBackColor = true;
      this.moreStatisticsButton.Click += new System.EventHandler(this.moreStatisticsButton_Click);
      // 
      // PlanProjectSummaryPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.panelSummary);
      this.Name = "PlanProjectSummaryPanel";
      this.panelSummary.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictRootPerson)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictCurrentPerson)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictPeople)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictMarriages)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictFileSize)).EndInit();
      this.ResumeLayout(false);
		}
	}
}
