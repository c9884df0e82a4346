/*
 * Picks one of two data templates for a bound item, and uses TrueTemplate only when the item is a
 * boxed bool that is true.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.Helpers
{
    public class BooleanTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TrueTemplate { get; set; }
        public DataTemplate FalseTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
	        // Null items, items that are not bool, and false all fall through to FalseTemplate.
	        if (item is bool flag && flag)
            {
                return TrueTemplate;
            }

            return FalseTemplate;
        }
    }
}
