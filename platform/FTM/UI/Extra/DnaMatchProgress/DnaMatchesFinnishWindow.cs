using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Extra.DnaMatchProgress
{
    /// <summary>Tells the user where DNA matching has got to.</summary>
    public class DnaMatchesFinnishWindow : Window
    {
        public DnaMatchesFinnishWindow()
        {
            Title = "DNA Matches";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, Width = 80, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = "DNA matching has finished.", MaxWidth = 360, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
