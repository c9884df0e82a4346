/*
 * Adds a lazy search of a WPF element's visual tree for descendants of a given type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    public static class VisualTreeExtensions
    {
        /// <summary>The element's descendants of type T in the visual tree, depth first.</summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }

                // Each child is yielded before its own descendants, so the order is depth first.
                // The search also goes on into children that matched.
                foreach (var descendant in FindVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
