/*
 * Chooses a DataTemplate for an item by looking it up in a list of Template entries attached to
 * the item's container. The first entry whose Value equals the item under object.Equals wins.
 * Because the attached property inherits, a list set once on an ancestor reaches every container
 * below it. When the container is not a UIElement, the item is null or no entry matches, the base
 * selector decides. Template derives from DependencyObject so its Value and DataTemplate can be
 * set or bound in XAML. TemplateCollection gives XAML a concrete list type to fill.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.Helpers
{
    public class DynamicTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Inherits lets Templates be set once on an ancestor and still reach every item container
        /// below it. An element with no value of its own is given its own TemplateCollection
        /// when the list is first read through GetTemplates.
        /// </summary>
        public static readonly DependencyProperty TemplatesProperty = DependencyProperty.RegisterAttached(
                                                                                                           "Templates",
                                                                                                           typeof(TemplateCollection),
                                                                                                           typeof(DynamicTemplateSelector),
                                                                                                           new FrameworkPropertyMetadata(
                                                                                                                                         null,
                                                                                                                                         FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// An inherited list is returned as is. Only when none is in scope is a new empty list
        /// stored as the element's local value, which its descendants then inherit.
        /// </summary>
        public static TemplateCollection GetTemplates(UIElement element)
        {
            var collection = (TemplateCollection)element.GetValue(TemplatesProperty);
            if (collection == null)
            {
                collection = new TemplateCollection();
                element.SetValue(TemplatesProperty,
                                 collection);
            }

            return collection;
        }

        public static void SetTemplates(UIElement element, TemplateCollection collection)
        {
            element.SetValue(TemplatesProperty,
                             collection);
        }

        public override DataTemplate SelectTemplate(object item,
                                                    DependencyObject container)
        {
            // The attached list is read only from UIElement containers.
            if (container is not UIElement relativeElement)
            {
                return base.SelectTemplate(item,
                                           container);
            }

            if (item != null)
            {
                // Unlike GetTemplates, selection uses a throwaway empty list when none is found,
                // so it never stores a value on the container. Matching is exact: an entry whose
                // Value is the string "Name" does not match the enum value SortByOptions.Name,
                // because Equals compares the types too.
                var template = ((TemplateCollection)relativeElement.GetValue(TemplatesProperty) ?? new TemplateCollection()).FirstOrDefault(template => object.Equals(template.Value,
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
    /// One lookup entry, pairing a key value with the template used for items equal to it.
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

    /// <summary>
    /// An empty subclass, so the list has a named, non-generic type for the attached property and
    /// for XAML.
    /// </summary>
    public class TemplateCollection : List<Template>
    {
    }
}
