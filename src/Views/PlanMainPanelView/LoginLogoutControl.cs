/*
 * Shows a user name beside a link whose text and click meaning follow that name. An empty or null
 * name shows the log-in text, and any other name shows the log-out text. A click raises Login or
 * Logout based on the state last set through Username. The control never changes that state
 * itself, so the host must set Username after handling either event for the link to switch.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.PlanModule.Views.PlanMainPanelView
{
    public class LoginLogoutControl : UserControl
    {
        /// <summary>
        /// Set only by the Username setter; true exactly when the last assigned name was non-empty.
        /// </summary>
        private bool _loggedIn;

        public LoginLogoutControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the controls it recolors are created there.
            SetDisplayColors();
        }

        private void SetDisplayColors()
        {
            labelUsername.ForeColor = Settings.Default.ControlTextSoft;
            buttonLoginLogout.LinkColor = Settings.Default.ControlTextSoft;
        }

        public event EventHandler Login;
        public event EventHandler Logout;

        public string Username
        {
            get => labelUsername.Text;
            set
            {
                // Null is shown as empty text.
                labelUsername.Text = value ?? string.Empty;
                if (string.IsNullOrEmpty(value))
                {
                    buttonLoginLogout.Text = GlobalStrings.LogIn;
                    _loggedIn = false;
                }
                else
                {
                    buttonLoginLogout.Text = GlobalStrings.LogOut;
                    _loggedIn = true;
                }
            }
        }

        private void buttonLoginLogout_Click(object sender, EventArgs e)
        {
            if (_loggedIn)
                OnLogout();
            else
                OnLogin();
        }

        private void OnLogin()
        {
            // With no handler attached, the click does nothing.
            Login?.Invoke(this, new EventArgs());
        }

        private void OnLogout()
        {
            Logout?.Invoke(this, new EventArgs());
        }

        #region Ignore

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(LoginLogoutControl));
            this.labelUsername = new System.Windows.Forms.Label();
            this.buttonLoginLogout = new System.Windows.Forms.LinkLabel();
            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.layoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelUsername
            // 
            this.labelUsername.AutoEllipsis = true;
            resources.ApplyResources(this.labelUsername, "labelUsername");
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.UseMnemonic = false;
            // 
            // buttonLoginLogout
            // 
            this.buttonLoginLogout.ActiveLinkColor = System.Drawing.Color.Black;
            this.buttonLoginLogout.LinkColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.buttonLoginLogout, "buttonLoginLogout");
            this.buttonLoginLogout.Name = "buttonLoginLogout";
            this.buttonLoginLogout.TabStop = true;
            this.buttonLoginLogout.Click += new System.EventHandler(this.buttonLoginLogout_Click);
            // 
            // layoutPanel
            // 
            resources.ApplyResources(this.layoutPanel, "layoutPanel");
            this.layoutPanel.Controls.Add(this.labelUsername, 0, 0);
            this.layoutPanel.Controls.Add(this.buttonLoginLogout, 1, 0);
            this.layoutPanel.Name = "layoutPanel";
            // 
            // LoginLogoutControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutPanel);
            this.Name = "LoginLogoutControl";
            this.layoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label labelUsername;
        private System.Windows.Forms.LinkLabel buttonLoginLogout;
        private System.Windows.Forms.TableLayoutPanel layoutPanel;
        #endregion
    }
}
