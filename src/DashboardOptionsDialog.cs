/*
 * A modal options dialog for the dashboard: it sets which sections appear, which open expanded,
 * how many items the counters allow, and whether and how often auto-update runs. OnLoad copies
 * stored settings into the controls, decoding the DashboardOptionFlags bitmask one bit per
 * checkbox. The Show checkbox handlers keep each section's Expand box and counter enabled only
 * while the section is shown. buttonOk_Click rebuilds the bitmask from the boxes and writes it and
 * the counter values back to Properties.Settings.Default. Cancel has no handler, so closing that
 * way leaves the settings as they were.
 */
using System;
using System.Windows.Forms;

using FTM.Shared;

namespace FTM.UI.PlanModule
{
    /// <summary>
    /// Keeps this form out of the designer toolbox; it is only created in code.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class DashboardOptionsDialog : Form
    {
        /// <summary>
        /// InitializeComponent must run first because it creates every control used below. The
        /// community and connect counters are hidden, but OnLoad and buttonOk_Click still read and
        /// write their values.
        /// </summary>
        public DashboardOptionsDialog()
        {
            InitializeComponent();

            // hide unused counters
            communityCounter.Visible = false;
            connectCounter.Visible = false;
        }

        /// <summary>
        /// Controls are filled before base.OnLoad, so Load subscribers already see stored values.
        /// Setting Checked raises CheckedChanged only when the value differs from the designer
        /// default. When it does, the Show handlers set the matching Expand box and counter state,
        /// which is why the Show boxes are loaded before the Expand boxes.
        /// </summary>
        protected override void OnLoad(EventArgs args)
        {
            // The stored int is reinterpreted as the flag enum. For example, a value holding
            // ShowTrees and ExpandTrees checks both tree boxes and leaves every other box
            // unchecked.
            DashboardOptions options = (DashboardOptions) Properties.Settings.Default.DashboardOptionFlags;

            // wire up the help provider
            helpProvider.HelpNamespace = Shared.Utils.GetHelpFilePath();

            // load values from application preferences
            treesCounter.Value = Properties.Settings.Default.DashboardTreeCount;
            communityCounter.Value = Properties.Settings.Default.DashboardCommunityCount;
            connectCounter.Value = Properties.Settings.Default.DashboardConnectCount;
            feedsCounter.Value = Properties.Settings.Default.DashboardFeedsCount;
            updateCounter.Value = Properties.Settings.Default.DashboardUpdateInterval;

            // load checkbox settings from application preferences
            checkBoxShowSubs.Checked = (options & DashboardOptions.ShowSubs) == DashboardOptions.ShowSubs;
            checkBoxShowTrees.Checked = (options & DashboardOptions.ShowTrees) == DashboardOptions.ShowTrees;
            checkBoxShowCommunity.Checked = (options & DashboardOptions.ShowCommunity) == DashboardOptions.ShowCommunity;
            checkBoxShowConnect.Checked = (options & DashboardOptions.ShowConnect) == DashboardOptions.ShowConnect;
            checkBoxShowFeeds.Checked = (options & DashboardOptions.ShowFeeds) == DashboardOptions.ShowFeeds;
            checkBoxShowLinks.Checked = (options & DashboardOptions.ShowLinks) == DashboardOptions.ShowLinks;

            checkBoxExpandSubs.Checked = (options & DashboardOptions.ExpandSubs) == DashboardOptions.ExpandSubs;
            checkBoxExpandTrees.Checked = (options & DashboardOptions.ExpandTrees) == DashboardOptions.ExpandTrees;
            checkBoxExpandCommunity.Checked = (options & DashboardOptions.ExpandCommunity) == DashboardOptions.ExpandCommunity;
            checkBoxExpandConnect.Checked = (options & DashboardOptions.ExpandConnect) == DashboardOptions.ExpandConnect;
            checkBoxExpandFeeds.Checked = (options & DashboardOptions.ExpandFeeds) == DashboardOptions.ExpandFeeds;
            checkBoxExpandLinks.Checked = (options & DashboardOptions.ExpandLinks) == DashboardOptions.ExpandLinks;

            // Auto-update is kept as its own bool setting, outside the bitmask.
            checkBoxAutoUpdate.Checked = Properties.Settings.Default.DashboardEnableUpdate;

            base.OnLoad(args);
        }

        /// <summary>
        /// Runs before the focused control sees the key. Only plain F1 matches, so Shift+F1 falls
        /// through to base. Returning true marks the key as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message message, Keys keys)
        {
            // handle the help keyboard shortcut
            if (keys == Keys.F1)
            {
                // map it to clicking the help button
                this.buttonHelp_Click(this, EventArgs.Empty);
                // Returning true stops further processing, so F1 opens help once.
                return true;
            }

            return base.ProcessCmdKey(ref message, keys);
        }

        /// <summary>
        /// This Show/Expand handler pattern repeats for each section: hiding a section disables its
        /// Expand box and clears it, so its Expand bit is not saved. Re-checking Show re-enables
        /// the box but does not restore the old tick.
        /// </summary>
        private void checkBoxShowSubs_CheckedChanged(object sender, EventArgs args)
        {
            // if main selection unchecked, clear any suboptions
            checkBoxExpandSubs.Enabled = checkBoxShowSubs.Checked;
            if (!checkBoxExpandSubs.Enabled)
                checkBoxExpandSubs.Checked = false;
        }

        private void checkBoxShowTrees_CheckedChanged(object sender, EventArgs args)
        {
            // if main selection unchecked, clear any suboptions
            checkBoxExpandTrees.Enabled = checkBoxShowTrees.Checked;
            if (!checkBoxExpandTrees.Enabled)
                checkBoxExpandTrees.Checked = false;

            // The tree count only matters while trees are shown, so the counter follows the Show
            // box.
            treesCounter.Enabled = checkBoxShowTrees.Checked;
        }

        private void checkBoxShowCommunity_CheckedChanged(object sender, EventArgs args)
        {
            // if main selection unchecked, clear any suboptions
            checkBoxExpandCommunity.Enabled = checkBoxShowCommunity.Checked;
            if (!checkBoxExpandCommunity.Enabled)
                checkBoxExpandCommunity.Checked = false;

            // The counter is hidden from the constructor, but its Enabled state is still kept in
            // step.
            communityCounter.Enabled = checkBoxShowCommunity.Checked;
        }

        private void checkBoxShowConnect_CheckedChanged(object sender, EventArgs args)
        {
            // if main selection unchecked, clear any suboptions
            checkBoxExpandConnect.Enabled = checkBoxShowConnect.Checked;
            if (!checkBoxExpandConnect.Enabled)
                checkBoxExpandConnect.Checked = false;

            connectCounter.Enabled = checkBoxShowConnect.Checked;
        }

        private void checkBoxShowFeeds_CheckedChanged(object sender, EventArgs args)
        {
            // if main selection unchecked, clear any suboptions
            checkBoxExpandFeeds.Enabled = checkBoxShowFeeds.Checked;
            if (!checkBoxExpandFeeds.Enabled)
                checkBoxExpandFeeds.Checked = false;

            feedsCounter.Enabled = checkBoxShowFeeds.Checked;
        }

        /// <summary>
        /// Links has no counter, so only the Expand box follows this checkbox.
        /// </summary>
        private void checkBoxShowLinks_CheckedChanged(object sender, EventArgs args)
        {
            // if main selection unchecked, clear any suboptions
            checkBoxExpandLinks.Enabled = checkBoxShowLinks.Checked;
            if (!checkBoxExpandLinks.Enabled)
                checkBoxExpandLinks.Checked = false;
        }

        private void checkBoxAutoUpdate_CheckedChanged(object sender, EventArgs args)
        {
            // The interval is editable only while auto-update is on.
            updateCounter.Enabled = checkBoxAutoUpdate.Checked;
        }

        /// <summary>
        /// buttonOk carries DialogResult.OK from the designer, so the form closes after this
        /// handler returns. A count is written only when its section is shown; an unchecked section
        /// keeps its previously stored count.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs args)
        {
            // Starts from None and ORs in one bit per checked box. For example, Show Trees plus
            // Expand Trees yields ShowTrees|ExpandTrees.
            DashboardOptions options = DashboardOptions.None;

            // baseline options determine if sections appear
            if (checkBoxShowSubs.Checked)
                options |= DashboardOptions.ShowSubs;
            // The cast truncates the decimal counter value to int. Counter values are whole
            // numbers within their range.
            if (checkBoxShowTrees.Checked)
            {
                options |= DashboardOptions.ShowTrees;
                Properties.Settings.Default.DashboardTreeCount = (int) treesCounter.Value;
            }
            if (checkBoxShowCommunity.Checked)
            {
                options |= DashboardOptions.ShowCommunity;
                Properties.Settings.Default.DashboardCommunityCount = (int) communityCounter.Value;
            }
            if (checkBoxShowConnect.Checked)
            {
                options |= DashboardOptions.ShowConnect;
                Properties.Settings.Default.DashboardConnectCount = (int) connectCounter.Value;
            }
            if (checkBoxShowFeeds.Checked)
            {
                options |= DashboardOptions.ShowFeeds;
                Properties.Settings.Default.DashboardFeedsCount = (int) feedsCounter.Value;
            }
            if (checkBoxShowLinks.Checked)
                options |= DashboardOptions.ShowLinks;

            // expanded options determine whether the sections default to being open
            if (checkBoxExpandSubs.Checked)
                options |= DashboardOptions.ExpandSubs;
            // Expand bits are set independently of the Show bits. The checkbox handlers are what
            // clear an Expand box when its section is hidden.
            if (checkBoxExpandTrees.Checked)
                options |= DashboardOptions.ExpandTrees;
            if (checkBoxExpandCommunity.Checked)
                options |= DashboardOptions.ExpandCommunity;
            if (checkBoxExpandConnect.Checked)
                options |= DashboardOptions.ExpandConnect;
            if (checkBoxExpandFeeds.Checked)
                options |= DashboardOptions.ExpandFeeds;
            if (checkBoxExpandLinks.Checked)
                options |= DashboardOptions.ExpandLinks;

            // save options
            Properties.Settings.Default.DashboardOptionFlags = (int) options;

            // auto update
            if (checkBoxAutoUpdate.Checked)
                Properties.Settings.Default.DashboardUpdateInterval = (int) updateCounter.Value;
            // The enable flag is always saved. With auto-update off, the stored interval is left
            // at its previous value.
            Properties.Settings.Default.DashboardEnableUpdate = checkBoxAutoUpdate.Checked;            

            Properties.Settings.Default.DashboardOptionFlags = (int) options;
        }

        /// <summary>
        /// Shared by the Help button and F1. It looks up the keyword and navigator registered for
        /// the form itself rather than for the button, so both routes open the same topic.
        /// </summary>
        void buttonHelp_Click(object sender, System.EventArgs args)
        {
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), (object) helpProvider.GetHelpKeyword(this));
        }
        
        #region Windows Forms Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only when called from Dispose rather than
            // from the finalizer.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
     
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DashboardOptionsDialog));
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.groupBoxItems = new System.Windows.Forms.GroupBox();
            this.checkBoxExpandLinks = new System.Windows.Forms.CheckBox();
            this.checkBoxShowLinks = new System.Windows.Forms.CheckBox();
            this.labelLinks = new System.Windows.Forms.Label();
            this.feedsCounter = new FTM.UI.PlanModule.DashboardOptionsCounter();
            this.checkBoxExpandFeeds = new System.Windows.Forms.CheckBox();
            this.checkBoxShowFeeds = new System.Windows.Forms.CheckBox();
            this.labelFeeds = new System.Windows.Forms.Label();
            this.connectCounter = new FTM.UI.PlanModule.DashboardOptionsCounter();
            this.checkBoxExpandConnect = new System.Windows.Forms.CheckBox();
            this.checkBoxShowConnect = new System.Windows.Forms.CheckBox();
            this.labelConnect = new System.Windows.Forms.Label();
            this.communityCounter = new FTM.UI.PlanModule.DashboardOptionsCounter();
            this.checkBoxExpandCommunity = new System.Windows.Forms.CheckBox();
            this.checkBoxShowCommunity = new System.Windows.Forms.CheckBox();
            this.labelCommunity = new System.Windows.Forms.Label();
            this.treesCounter = new FTM.UI.PlanModule.DashboardOptionsCounter();
            this.checkBoxExpandTrees = new System.Windows.Forms.CheckBox();
            this.checkBoxShowTrees = new System.Windows.Forms.CheckBox();
            this.labelTrees = new System.Windows.Forms.Label();
            this.checkBoxExpandSubs = new System.Windows.Forms.CheckBox();
            this.checkBoxShowSubs = new System.Windows.Forms.CheckBox();
            this.labelSubscriptions = new System.Windows.Forms.Label();
            this.labelCount = new System.Windows.Forms.Label();
            this.labelExpand = new System.Windows.Forms.Label();
            this.labelShow = new System.Windows.Forms.Label();
            this.checkBoxAutoUpdate = new System.Windows.Forms.CheckBox();
            this.labelMinutes = new System.Windows.Forms.Label();
            this.updateCounter = new FTM.UI.PlanModule.DashboardOptionsCounter();
            this.groupBoxItems.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.feedsCounter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.connectCounter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.communityCounter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treesCounter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.updateCounter)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.helpProvider.SetHelpKeyword(this.buttonOk, resources.GetString("buttonOk.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.buttonOk, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonOk.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.buttonOk, resources.GetString("buttonOk.HelpString"));
            this.buttonOk.Name = "buttonOk";
            this.helpProvider.SetShowHelp(this.buttonOk, ((bool)(resources.GetObject("buttonOk.ShowHelp"))));
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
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
            // helpProvider
            // 
            resources.ApplyResources(this.helpProvider, "helpProvider");
            // 
            // groupBoxItems
            // 
            resources.ApplyResources(this.groupBoxItems, "groupBoxItems");
            this.groupBoxItems.Controls.Add(this.checkBoxExpandLinks);
            this.groupBoxItems.Controls.Add(this.checkBoxShowLinks);
            this.groupBoxItems.Controls.Add(this.labelLinks);
            this.groupBoxItems.Controls.Add(this.feedsCounter);
            this.groupBoxItems.Controls.Add(this.checkBoxExpandFeeds);
            this.groupBoxItems.Controls.Add(this.checkBoxShowFeeds);
            this.groupBoxItems.Controls.Add(this.labelFeeds);
            this.groupBoxItems.Controls.Add(this.connectCounter);
            this.groupBoxItems.Controls.Add(this.checkBoxExpandConnect);
            this.groupBoxItems.Controls.Add(this.checkBoxShowConnect);
            this.groupBoxItems.Controls.Add(this.labelConnect);
            this.groupBoxItems.Controls.Add(this.communityCounter);
            this.groupBoxItems.Controls.Add(this.checkBoxExpandCommunity);
            this.groupBoxItems.Controls.Add(this.checkBoxShowCommunity);
            this.groupBoxItems.Controls.Add(this.labelCommunity);
            this.groupBoxItems.Controls.Add(this.treesCounter);
            this.groupBoxItems.Controls.Add(this.checkBoxExpandTrees);
            this.groupBoxItems.Controls.Add(this.checkBoxShowTrees);
            this.groupBoxItems.Controls.Add(this.labelTrees);
            this.groupBoxItems.Controls.Add(this.checkBoxExpandSubs);
            this.groupBoxItems.Controls.Add(this.checkBoxShowSubs);
            this.groupBoxItems.Controls.Add(this.labelSubscriptions);
            this.groupBoxItems.Controls.Add(this.labelCount);
            this.groupBoxItems.Controls.Add(this.labelExpand);
            this.groupBoxItems.Controls.Add(this.labelShow);
            this.helpProvider.SetHelpKeyword(this.groupBoxItems, resources.GetString("groupBoxItems.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.groupBoxItems, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("groupBoxItems.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.groupBoxItems, resources.GetString("groupBoxItems.HelpString"));
            this.groupBoxItems.Name = "groupBoxItems";
            this.helpProvider.SetShowHelp(this.groupBoxItems, ((bool)(resources.GetObject("groupBoxItems.ShowHelp"))));
            this.groupBoxItems.TabStop = false;
            // 
            // checkBoxExpandLinks
            // 
            resources.ApplyResources(this.checkBoxExpandLinks, "checkBoxExpandLinks");
            this.helpProvider.SetHelpKeyword(this.checkBoxExpandLinks, resources.GetString("checkBoxExpandLinks.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxExpandLinks, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxExpandLinks.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxExpandLinks, resources.GetString("checkBoxExpandLinks.HelpString"));
            this.checkBoxExpandLinks.Name = "checkBoxExpandLinks";
            this.helpProvider.SetShowHelp(this.checkBoxExpandLinks, ((bool)(resources.GetObject("checkBoxExpandLinks.ShowHelp"))));
            this.checkBoxExpandLinks.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowLinks
            // 
            resources.ApplyResources(this.checkBoxShowLinks, "checkBoxShowLinks");
            this.helpProvider.SetHelpKeyword(this.checkBoxShowLinks, resources.GetString("checkBoxShowLinks.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxShowLinks, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxShowLinks.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxShowLinks, resources.GetString("checkBoxShowLinks.HelpString"));
            this.checkBoxShowLinks.Name = "checkBoxShowLinks";
            this.helpProvider.SetShowHelp(this.checkBoxShowLinks, ((bool)(resources.GetObject("checkBoxShowLinks.ShowHelp"))));
            this.checkBoxShowLinks.UseVisualStyleBackColor = true;
            this.checkBoxShowLinks.CheckedChanged += new System.EventHandler(this.checkBoxShowLinks_CheckedChanged);
            // 
            // labelLinks
            // 
            resources.ApplyResources(this.labelLinks, "labelLinks");
            this.helpProvider.SetHelpKeyword(this.labelLinks, resources.GetString("labelLinks.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelLinks, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelLinks.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelLinks, resources.GetString("labelLinks.HelpString"));
            this.labelLinks.Name = "labelLinks";
            this.helpProvider.SetShowHelp(this.labelLinks, ((bool)(resources.GetObject("labelLinks.ShowHelp"))));
            // 
            // feedsCounter
            // 
            resources.ApplyResources(this.feedsCounter, "feedsCounter");
            this.feedsCounter.DefaultValue = 5;
            this.helpProvider.SetHelpKeyword(this.feedsCounter, resources.GetString("feedsCounter.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.feedsCounter, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("feedsCounter.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.feedsCounter, resources.GetString("feedsCounter.HelpString"));
            this.feedsCounter.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.feedsCounter.MaximumValue = 10;
            this.feedsCounter.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.feedsCounter.MinimumValue = 1;
            this.feedsCounter.Name = "feedsCounter";
            this.helpProvider.SetShowHelp(this.feedsCounter, ((bool)(resources.GetObject("feedsCounter.ShowHelp"))));
            this.feedsCounter.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // checkBoxExpandFeeds
            // 
            resources.ApplyResources(this.checkBoxExpandFeeds, "checkBoxExpandFeeds");
            this.helpProvider.SetHelpKeyword(this.checkBoxExpandFeeds, resources.GetString("checkBoxExpandFeeds.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxExpandFeeds, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxExpandFeeds.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxExpandFeeds, resources.GetString("checkBoxExpandFeeds.HelpString"));
            this.checkBoxExpandFeeds.Name = "checkBoxExpandFeeds";
            this.helpProvider.SetShowHelp(this.checkBoxExpandFeeds, ((bool)(resources.GetObject("checkBoxExpandFeeds.ShowHelp"))));
            this.checkBoxExpandFeeds.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowFeeds
            // 
            resources.ApplyResources(this.checkBoxShowFeeds, "checkBoxShowFeeds");
            this.helpProvider.SetHelpKeyword(this.checkBoxShowFeeds, resources.GetString("checkBoxShowFeeds.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxShowFeeds, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxShowFeeds.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxShowFeeds, resources.GetString("checkBoxShowFeeds.HelpString"));
            this.checkBoxShowFeeds.Name = "checkBoxShowFeeds";
            this.helpProvider.SetShowHelp(this.checkBoxShowFeeds, ((bool)(resources.GetObject("checkBoxShowFeeds.ShowHelp"))));
            this.checkBoxShowFeeds.UseVisualStyleBackColor = true;
            this.checkBoxShowFeeds.CheckedChanged += new System.EventHandler(this.checkBoxShowFeeds_CheckedChanged);
            // 
            // labelFeeds
            // 
            resources.ApplyResources(this.labelFeeds, "labelFeeds");
            this.helpProvider.SetHelpKeyword(this.labelFeeds, resources.GetString("labelFeeds.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelFeeds, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelFeeds.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelFeeds, resources.GetString("labelFeeds.HelpString"));
            this.labelFeeds.Name = "labelFeeds";
            this.helpProvider.SetShowHelp(this.labelFeeds, ((bool)(resources.GetObject("labelFeeds.ShowHelp"))));
            // 
            // connectCounter
            // 
            resources.ApplyResources(this.connectCounter, "connectCounter");
            this.connectCounter.DefaultValue = 2;
            this.helpProvider.SetHelpKeyword(this.connectCounter, resources.GetString("connectCounter.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.connectCounter, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("connectCounter.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.connectCounter, resources.GetString("connectCounter.HelpString"));
            this.connectCounter.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.connectCounter.MaximumValue = 10;
            this.connectCounter.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.connectCounter.MinimumValue = 1;
            this.connectCounter.Name = "connectCounter";
            this.helpProvider.SetShowHelp(this.connectCounter, ((bool)(resources.GetObject("connectCounter.ShowHelp"))));
            this.connectCounter.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // checkBoxExpandConnect
            // 
            resources.ApplyResources(this.checkBoxExpandConnect, "checkBoxExpandConnect");
            this.helpProvider.SetHelpKeyword(this.checkBoxExpandConnect, resources.GetString("checkBoxExpandConnect.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxExpandConnect, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxExpandConnect.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxExpandConnect, resources.GetString("checkBoxExpandConnect.HelpString"));
            this.checkBoxExpandConnect.Name = "checkBoxExpandConnect";
            this.helpProvider.SetShowHelp(this.checkBoxExpandConnect, ((bool)(resources.GetObject("checkBoxExpandConnect.ShowHelp"))));
            this.checkBoxExpandConnect.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowConnect
            // 
            resources.ApplyResources(this.checkBoxShowConnect, "checkBoxShowConnect");
            this.helpProvider.SetHelpKeyword(this.checkBoxShowConnect, resources.GetString("checkBoxShowConnect.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxShowConnect, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxShowConnect.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxShowConnect, resources.GetString("checkBoxShowConnect.HelpString"));
            this.checkBoxShowConnect.Name = "checkBoxShowConnect";
            this.helpProvider.SetShowHelp(this.checkBoxShowConnect, ((bool)(resources.GetObject("checkBoxShowConnect.ShowHelp"))));
            this.checkBoxShowConnect.UseVisualStyleBackColor = true;
            this.checkBoxShowConnect.CheckedChanged += new System.EventHandler(this.checkBoxShowConnect_CheckedChanged);
            // 
            // labelConnect
            // 
            resources.ApplyResources(this.labelConnect, "labelConnect");
            this.helpProvider.SetHelpKeyword(this.labelConnect, resources.GetString("labelConnect.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelConnect, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelConnect.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelConnect, resources.GetString("labelConnect.HelpString"));
            this.labelConnect.Name = "labelConnect";
            this.helpProvider.SetShowHelp(this.labelConnect, ((bool)(resources.GetObject("labelConnect.ShowHelp"))));
            // 
            // communityCounter
            // 
            resources.ApplyResources(this.communityCounter, "communityCounter");
            this.communityCounter.DefaultValue = 3;
            this.helpProvider.SetHelpKeyword(this.communityCounter, resources.GetString("communityCounter.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.communityCounter, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("communityCounter.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.communityCounter, resources.GetString("communityCounter.HelpString"));
            this.communityCounter.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.communityCounter.MaximumValue = 10;
            this.communityCounter.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.communityCounter.MinimumValue = 1;
            this.communityCounter.Name = "communityCounter";
            this.helpProvider.SetShowHelp(this.communityCounter, ((bool)(resources.GetObject("communityCounter.ShowHelp"))));
            this.communityCounter.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // checkBoxExpandCommunity
            // 
            resources.ApplyResources(this.checkBoxExpandCommunity, "checkBoxExpandCommunity");
            this.helpProvider.SetHelpKeyword(this.checkBoxExpandCommunity, resources.GetString("checkBoxExpandCommunity.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxExpandCommunity, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxExpandCommunity.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxExpandCommunity, resources.GetString("checkBoxExpandCommunity.HelpString"));
            this.checkBoxExpandCommunity.Name = "checkBoxExpandCommunity";
            this.helpProvider.SetShowHelp(this.checkBoxExpandCommunity, ((bool)(resources.GetObject("checkBoxExpandCommunity.ShowHelp"))));
            this.checkBoxExpandCommunity.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowCommunity
            // 
            resources.ApplyResources(this.checkBoxShowCommunity, "checkBoxShowCommunity");
            this.helpProvider.SetHelpKeyword(this.checkBoxShowCommunity, resources.GetString("checkBoxShowCommunity.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxShowCommunity, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxShowCommunity.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxShowCommunity, resources.GetString("checkBoxShowCommunity.HelpString"));
            this.checkBoxShowCommunity.Name = "checkBoxShowCommunity";
            this.helpProvider.SetShowHelp(this.checkBoxShowCommunity, ((bool)(resources.GetObject("checkBoxShowCommunity.ShowHelp"))));
            this.checkBoxShowCommunity.UseVisualStyleBackColor = true;
            this.checkBoxShowCommunity.CheckedChanged += new System.EventHandler(this.checkBoxShowCommunity_CheckedChanged);
            // 
            // labelCommunity
            // 
            resources.ApplyResources(this.labelCommunity, "labelCommunity");
            this.helpProvider.SetHelpKeyword(this.labelCommunity, resources.GetString("labelCommunity.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelCommunity, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelCommunity.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelCommunity, resources.GetString("labelCommunity.HelpString"));
            this.labelCommunity.Name = "labelCommunity";
            this.helpProvider.SetShowHelp(this.labelCommunity, ((bool)(resources.GetObject("labelCommunity.ShowHelp"))));
            // 
            // treesCounter
            // 
            resources.ApplyResources(this.treesCounter, "treesCounter");
            this.treesCounter.DefaultValue = 3;
            this.helpProvider.SetHelpKeyword(this.treesCounter, resources.GetString("treesCounter.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.treesCounter, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("treesCounter.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.treesCounter, resources.GetString("treesCounter.HelpString"));
            this.treesCounter.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.treesCounter.MaximumValue = 10;
            this.treesCounter.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.treesCounter.MinimumValue = 1;
            this.treesCounter.Name = "treesCounter";
            this.helpProvider.SetShowHelp(this.treesCounter, ((bool)(resources.GetObject("treesCounter.ShowHelp"))));
            this.treesCounter.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // checkBoxExpandTrees
            // 
            resources.ApplyResources(this.checkBoxExpandTrees, "checkBoxExpandTrees");
            this.helpProvider.SetHelpKeyword(this.checkBoxExpandTrees, resources.GetString("checkBoxExpandTrees.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxExpandTrees, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxExpandTrees.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxExpandTrees, resources.GetString("checkBoxExpandTrees.HelpString"));
            this.checkBoxExpandTrees.Name = "checkBoxExpandTrees";
            this.helpProvider.SetShowHelp(this.checkBoxExpandTrees, ((bool)(resources.GetObject("checkBoxExpandTrees.ShowHelp"))));
            this.checkBoxExpandTrees.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowTrees
            // 
            resources.ApplyResources(this.checkBoxShowTrees, "checkBoxShowTrees");
            this.helpProvider.SetHelpKeyword(this.checkBoxShowTrees, resources.GetString("checkBoxShowTrees.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxShowTrees, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxShowTrees.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxShowTrees, resources.GetString("checkBoxShowTrees.HelpString"));
            this.checkBoxShowTrees.Name = "checkBoxShowTrees";
            this.helpProvider.SetShowHelp(this.checkBoxShowTrees, ((bool)(resources.GetObject("checkBoxShowTrees.ShowHelp"))));
            this.checkBoxShowTrees.UseVisualStyleBackColor = true;
            this.checkBoxShowTrees.CheckedChanged += new System.EventHandler(this.checkBoxShowTrees_CheckedChanged);
            // 
            // labelTrees
            // 
            resources.ApplyResources(this.labelTrees, "labelTrees");
            this.helpProvider.SetHelpKeyword(this.labelTrees, resources.GetString("labelTrees.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelTrees, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelTrees.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelTrees, resources.GetString("labelTrees.HelpString"));
            this.labelTrees.Name = "labelTrees";
            this.helpProvider.SetShowHelp(this.labelTrees, ((bool)(resources.GetObject("labelTrees.ShowHelp"))));
            // 
            // checkBoxExpandSubs
            // 
            resources.ApplyResources(this.checkBoxExpandSubs, "checkBoxExpandSubs");
            this.helpProvider.SetHelpKeyword(this.checkBoxExpandSubs, resources.GetString("checkBoxExpandSubs.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxExpandSubs, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxExpandSubs.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxExpandSubs, resources.GetString("checkBoxExpandSubs.HelpString"));
            this.checkBoxExpandSubs.Name = "checkBoxExpandSubs";
            this.helpProvider.SetShowHelp(this.checkBoxExpandSubs, ((bool)(resources.GetObject("checkBoxExpandSubs.ShowHelp"))));
            this.checkBoxExpandSubs.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowSubs
            // 
            resources.ApplyResources(this.checkBoxShowSubs, "checkBoxShowSubs");
            this.helpProvider.SetHelpKeyword(this.checkBoxShowSubs, resources.GetString("checkBoxShowSubs.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxShowSubs, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxShowSubs.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxShowSubs, resources.GetString("checkBoxShowSubs.HelpString"));
            this.checkBoxShowSubs.Name = "checkBoxShowSubs";
            this.helpProvider.SetShowHelp(this.checkBoxShowSubs, ((bool)(resources.GetObject("checkBoxShowSubs.ShowHelp"))));
            this.checkBoxShowSubs.UseVisualStyleBackColor = true;
            this.checkBoxShowSubs.CheckedChanged += new System.EventHandler(this.checkBoxShowSubs_CheckedChanged);
            // 
            // labelSubscriptions
            // 
            resources.ApplyResources(this.labelSubscriptions, "labelSubscriptions");
            this.helpProvider.SetHelpKeyword(this.labelSubscriptions, resources.GetString("labelSubscriptions.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelSubscriptions, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelSubscriptions.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelSubscriptions, resources.GetString("labelSubscriptions.HelpString"));
            this.labelSubscriptions.Name = "labelSubscriptions";
            this.helpProvider.SetShowHelp(this.labelSubscriptions, ((bool)(resources.GetObject("labelSubscriptions.ShowHelp"))));
            // 
            // labelCount
            // 
            resources.ApplyResources(this.labelCount, "labelCount");
            this.helpProvider.SetHelpKeyword(this.labelCount, resources.GetString("labelCount.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelCount, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelCount.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelCount, resources.GetString("labelCount.HelpString"));
            this.labelCount.Name = "labelCount";
            this.helpProvider.SetShowHelp(this.labelCount, ((bool)(resources.GetObject("labelCount.ShowHelp"))));
            // 
            // labelExpand
            // 
            resources.ApplyResources(this.labelExpand, "labelExpand");
            this.helpProvider.SetHelpKeyword(this.labelExpand, resources.GetString("labelExpand.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelExpand, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelExpand.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelExpand, resources.GetString("labelExpand.HelpString"));
            this.labelExpand.Name = "labelExpand";
            this.helpProvider.SetShowHelp(this.labelExpand, ((bool)(resources.GetObject("labelExpand.ShowHelp"))));
            // 
            // labelShow
            // 
            resources.ApplyResources(this.labelShow, "labelShow");
            this.helpProvider.SetHelpKeyword(this.labelShow, resources.GetString("labelShow.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelShow, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelShow.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelShow, resources.GetString("labelShow.HelpString"));
            this.labelShow.Name = "labelShow";
            this.helpProvider.SetShowHelp(this.labelShow, ((bool)(resources.GetObject("labelShow.ShowHelp"))));
            // 
            // checkBoxAutoUpdate
            // 
            resources.ApplyResources(this.checkBoxAutoUpdate, "checkBoxAutoUpdate");
            this.helpProvider.SetHelpKeyword(this.checkBoxAutoUpdate, resources.GetString("checkBoxAutoUpdate.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.checkBoxAutoUpdate, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("checkBoxAutoUpdate.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.checkBoxAutoUpdate, resources.GetString("checkBoxAutoUpdate.HelpString"));
            this.checkBoxAutoUpdate.Name = "checkBoxAutoUpdate";
            this.helpProvider.SetShowHelp(this.checkBoxAutoUpdate, ((bool)(resources.GetObject("checkBoxAutoUpdate.ShowHelp"))));
            this.checkBoxAutoUpdate.UseVisualStyleBackColor = true;
            this.checkBoxAutoUpdate.CheckedChanged += new System.EventHandler(this.checkBoxAutoUpdate_CheckedChanged);
            // 
            // labelMinutes
            // 
            resources.ApplyResources(this.labelMinutes, "labelMinutes");
            this.helpProvider.SetHelpKeyword(this.labelMinutes, resources.GetString("labelMinutes.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.labelMinutes, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelMinutes.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.labelMinutes, resources.GetString("labelMinutes.HelpString"));
            this.labelMinutes.Name = "labelMinutes";
            this.helpProvider.SetShowHelp(this.labelMinutes, ((bool)(resources.GetObject("labelMinutes.ShowHelp"))));
            // 
            // updateCounter
            // 
            resources.ApplyResources(this.updateCounter, "updateCounter");
            this.updateCounter.DefaultValue = 120;
            this.helpProvider.SetHelpKeyword(this.updateCounter, resources.GetString("updateCounter.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.updateCounter, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("updateCounter.HelpNavigator"))));
            this.helpProvider.SetHelpString(this.updateCounter, resources.GetString("updateCounter.HelpString"));
            this.updateCounter.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.updateCounter.MaximumValue = 360;
            this.updateCounter.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.updateCounter.MinimumValue = 1;
            this.updateCounter.Name = "updateCounter";
            this.helpProvider.SetShowHelp(this.updateCounter, ((bool)(resources.GetObject("updateCounter.ShowHelp"))));
            this.updateCounter.Value = new decimal(new int[] {
            120,
            0,
            0,
            0});
            // 
            // DashboardOptionsDialog
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelMinutes);
            this.Controls.Add(this.updateCounter);
            this.Controls.Add(this.checkBoxAutoUpdate);
            this.Controls.Add(this.groupBoxItems);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DashboardOptionsDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBoxItems.ResumeLayout(false);
            this.groupBoxItems.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.feedsCounter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.connectCounter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.communityCounter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treesCounter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.updateCounter)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Data Members
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.GroupBox groupBoxItems;
        private System.Windows.Forms.Label labelCount;
        private System.Windows.Forms.Label labelExpand;
        private System.Windows.Forms.Label labelShow;
        private System.Windows.Forms.Label labelTrees;
        private System.Windows.Forms.CheckBox checkBoxExpandSubs;
        private System.Windows.Forms.Label labelSubscriptions;
        private System.Windows.Forms.CheckBox checkBoxExpandTrees;
        private System.Windows.Forms.CheckBox checkBoxShowTrees;
        /// <summary>
        /// The DashboardOptionsCounter fields are set in InitializeComponent: the item counters
        /// range from 1 to 10 and updateCounter from 1 to 360, each with its designer default.
        /// </summary>
        private DashboardOptionsCounter treesCounter;
        private DashboardOptionsCounter communityCounter;
        private System.Windows.Forms.CheckBox checkBoxExpandCommunity;
        private System.Windows.Forms.CheckBox checkBoxShowCommunity;
        private System.Windows.Forms.Label labelCommunity;
        private DashboardOptionsCounter connectCounter;
        private System.Windows.Forms.CheckBox checkBoxExpandConnect;
        private System.Windows.Forms.CheckBox checkBoxShowConnect;
        private System.Windows.Forms.Label labelConnect;
        private System.Windows.Forms.Label labelLinks;
        private DashboardOptionsCounter feedsCounter;
        private System.Windows.Forms.CheckBox checkBoxExpandFeeds;
        private System.Windows.Forms.CheckBox checkBoxShowFeeds;
        private System.Windows.Forms.Label labelFeeds;
        private System.Windows.Forms.CheckBox checkBoxExpandLinks;
        private System.Windows.Forms.CheckBox checkBoxShowLinks;
        private System.Windows.Forms.CheckBox checkBoxAutoUpdate;
        private DashboardOptionsCounter updateCounter;
        private System.Windows.Forms.Label labelMinutes;
        private System.Windows.Forms.CheckBox checkBoxShowSubs;
        #endregion
    }
}
