using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace FTM.UI.Extra.BulkDownloadProgressDialog.Tabs
{
    /// <summary>The progress of a download: the online tree and the new file, the overall bar, the current step's text and bar, Cancel.</summary>
    public class ProgressTab : StackPanel
    {
        public ProgressTab()
        {
            Margin = new Thickness(12);
            Children.Add(Text("TopText", FontWeights.Bold));
            Children.Add(Text("AncestryMemberTree", FontWeights.Normal));
            Children.Add(Text("FamilyTreeMaker", FontWeights.Normal));
            Children.Add(Bar("CurrentTotalStep", "TotalStepCount", null));
            Children.Add(Text("StepDescription", FontWeights.Normal));
            Children.Add(Bar("CurrentStep", "StepCount", "IsStepCountUnknow"));
            var cancel = new Button { Content = "Cancel", Width = 88, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            cancel.SetBinding(ButtonBase.CommandProperty, "CancelCommand");
            cancel.SetBinding(IsEnabledProperty, "IsCancelEnabled");
            Children.Add(cancel);
        }

        private static TextBlock Text(string path, FontWeight weight)
        {
            var text = new TextBlock { FontWeight = weight, TextTrimming = TextTrimming.CharacterEllipsis, Margin = new Thickness(0, 2, 0, 2) };
            text.SetBinding(TextBlock.TextProperty, path);
            return text;
        }

        private static ProgressBar Bar(string value, string maximum, string indeterminate)
        {
            var bar = new ProgressBar { Height = 16, Margin = new Thickness(0, 4, 0, 4) };
            bar.SetBinding(RangeBase.ValueProperty, new Binding(value) { Mode = BindingMode.OneWay });
            bar.SetBinding(RangeBase.MaximumProperty, new Binding(maximum) { Mode = BindingMode.OneWay });
            if (indeterminate != null)
            {
                bar.SetBinding(ProgressBar.IsIndeterminateProperty, new Binding(indeterminate) { Mode = BindingMode.OneWay });
            }

            return bar;
        }
    }
}
