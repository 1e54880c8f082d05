/*
 * Picks the data template for a list item: document properties whose type is "pdf" in any letter
 * case get the document template, other document properties the hyperlink template, and every
 * other item the property template.
 */
#region UsingDirectives
using System.Windows;
using System.Windows.Controls;
using BelviLix.Plugins.Models.AHU;

#endregion

namespace BelviLix.Plugins.Application
{
    public class TypeSelector : DataTemplateSelector
    {
        public DataTemplate DocumentTemplate { get; set; }
        public DataTemplate HyperlinkTemplate { get; set; }
        public DataTemplate PropertyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is DocumentProperty)
            {
                if ((item as DocumentProperty).Type.ToLower() == "pdf")
                    return DocumentTemplate;

                return HyperlinkTemplate;
            }

            return PropertyTemplate;
        }
    }
}
