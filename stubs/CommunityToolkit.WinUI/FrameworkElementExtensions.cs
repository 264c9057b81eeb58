// Replacement for the Windows Community Toolkit 7 visual-tree helpers (CommunityToolkit.WinUI.UI):
// finding elements by name or type below an element. Only the members the program uses.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace CommunityToolkit.WinUI.UI
{
    public static class FrameworkElementExtensions
    {
        private static IEnumerable<FrameworkElement> Descendants(DependencyObject element)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is FrameworkElement frameworkElement)
                    yield return frameworkElement;
                foreach (FrameworkElement descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>The first element below this one (depth first) with the given name.</summary>
        public static FrameworkElement FindChild(this FrameworkElement element, string name, StringComparison comparisonType = StringComparison.Ordinal)
        {
            return Descendants(element).FirstOrDefault(e => string.Equals(e.Name, name, comparisonType));
        }

        /// <summary>The first element below this one (depth first) of type T.</summary>
        public static T FindChild<T>(this FrameworkElement element) where T : FrameworkElement
        {
            return Descendants(element).OfType<T>().FirstOrDefault();
        }

        public static FrameworkElement FindDescendant(this DependencyObject element, string name, StringComparison comparisonType = StringComparison.Ordinal)
        {
            return Descendants(element).FirstOrDefault(e => string.Equals(e.Name, name, comparisonType));
        }
    }
}
