using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel.View
{
    /// <summary>
    /// Tells a view model whether a text box holds a number of generations it can download (a whole number
    /// from 0 to MaxGenerations): bind IsValid to the view model's flag.
    /// </summary>
    public static class GenerationsInput
    {
        public const int MaxGenerations = 10;

        public static readonly DependencyProperty IsValidProperty = DependencyProperty.RegisterAttached("IsValid", typeof(bool?), typeof(GenerationsInput),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsValidChanged));

        public static bool? GetIsValid(DependencyObject element) => (bool?)element.GetValue(IsValidProperty);

        public static void SetIsValid(DependencyObject element, bool? value) => element.SetValue(IsValidProperty, value);

        // The first value (from the binding) starts the watch of the text.
        private static void OnIsValidChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is TextBox box && e.OldValue == null)
            {
                box.TextChanged += (sender, args) => Check(box);
                Check(box);
            }
        }

        private static void Check(TextBox box)
        {
            box.SetCurrentValue(IsValidProperty, int.TryParse(box.Text, out int n) && n >= 0 && n <= MaxGenerations);
        }
    }
}
