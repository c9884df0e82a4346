/*
 * Shows a web page in a fixed modal dialog whose form background matches the page.
 */
using System;
using System.Windows.Forms;

namespace FTM.UI.PlanModule.Views
{
    public partial class ModalBrowserDialog : Form
    {
        public ModalBrowserDialog()
        {
            InitializeComponent();
        }

        public string Location
        {
            // Navigation starts as soon as the property is set.
            set { webBrowser1.Navigate(value); }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The color can only be copied once a document exists.
            if (webBrowser1.Document == null)
            {
                return;
            }

            System.Drawing.Color bkgrndColor = webBrowser1.Document.BackColor;
            BackColor = bkgrndColor;
        }
    }
}
