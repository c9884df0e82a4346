using System.Windows.Forms;

namespace FTM.Shared
{
    /// <summary>Opens the program's help file at the topic of a control or of an explicit keyword.</summary>
    public static class HelpUtility
    {
        private static readonly HelpProvider Keywords = new HelpProvider();

        /// <summary>The help topic of the control and of what it holds, opened on F1.</summary>
        public static void SetHelpKeyword(Control control, string keyword)
        {
            Keywords.SetHelpKeyword(control, keyword);
            Keywords.SetHelpNavigator(control, HelpNavigator.Topic);
        }

        /// <summary>A HelpRequested handler: opens the topic of the nearest control that has one.</summary>
        public static void HandleHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            for (Control control = sender as Control; control != null; control = control.Parent)
            {
                string keyword = Keywords.GetHelpKeyword(control);
                if (!string.IsNullOrEmpty(keyword))
                {
                    ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, keyword);
                    hlpevent.Handled = true;
                    return;
                }
            }
        }

        public static void ShowHelp(string helpNamespace, HelpNavigator navigator, object parameter)
        {
            Help.ShowHelp(Form.ActiveForm, helpNamespace, navigator, parameter);
        }
    }
}
