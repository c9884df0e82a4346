using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.Helpers
{
    /// <summary>
    /// Picks an item's DataTemplate by matching the item against the Templates list reachable from
    /// its container. It falls back to the base selector when nothing matches.
    /// </summary>
    public class DynamicTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Inherits lets Templates be set once on an ancestor and still reach every item container
        /// below it. Elements with no value of their own all share one default TemplateCollection
        /// instance.
        /// </summary>
        public static readonly DependencyProperty TemplatesProperty = DependencyProperty.RegisterAttached(
                                                                                                           "Templates",
                                                                                                           typeof(TemplateCollection),
                                                                                                           typeof(DynamicTemplateSelector),
                                                                                                           new FrameworkPropertyMetadata(
                                                                                                                                         new TemplateCollection(),
                                                                                                                                         FrameworkPropertyMetadataOptions.Inherits));

        public static TemplateCollection GetTemplates(UIElement element)
        {
            return (TemplateCollection)element.GetValue(TemplatesProperty);
        }

        public static void SetTemplates(UIElement element, TemplateCollection collection)
        {
            element.SetValue(TemplatesProperty,
                             collection);
        }

        public override DataTemplate SelectTemplate(object item,
                                                    DependencyObject container)
        {
            // Only a UIElement can carry the attached list, so any other container gets the base
            // result.
            if (container is not UIElement relativeElement)
            {
                return base.SelectTemplate(item,
                                           container);
            }

            if (item != null)
            {
                // The first Template whose Value equals the item wins, so list order decides
                // between duplicates. Equals is exact: a Value written as a string in XAML does
                // not match an enum item. The ?? also covers Templates explicitly set to null.
                var template = (GetTemplates(relativeElement) ?? new TemplateCollection()).FirstOrDefault(template => object.Equals(template.Value,
                                                                                                                                     item));
                if (template != null)
                {
                    return template.DataTemplate;
                }
            }

            return base.SelectTemplate(item,
                                       container);
        }
    }

    /// <summary>
    /// Maps one item value to the DataTemplate shown for it.
    /// </summary>
    public class Template : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
                                                                                              typeof(object),
                                                                                              typeof(Template));

        public static readonly DependencyProperty DataTemplateProperty = DependencyProperty.Register("DataTemplate",
                                                                                                     typeof(DataTemplate),
                                                                                                     typeof(Template));

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty,
                            value);
        }

        public DataTemplate DataTemplate
        {
            get => (DataTemplate)GetValue(DataTemplateProperty);
            set => SetValue(DataTemplateProperty,
                            value);
        }
    }

    public class TemplateCollection : List<Template>
    {
    }
}
