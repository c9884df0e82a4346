/*
 * Defines only a Text dependency property, so everything it shows comes from the template applied
 * to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
    public class TextBlockCountControl : Control
    {
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
                "Text", typeof(string), typeof(TextBlockCountControl));
    }
}
