/*
 * Picks the data template for a background-image item from its runtime type, returning one of six
 * template properties assigned from outside, usually in markup.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using VoipLiteApp.ViewModels;

namespace VoipLiteApp.Views.Main
{
    public class TypeSelector : DataTemplateSelector
    {
        public DataTemplate DefaultImageType { get; set; }
        public DataTemplate DefaultImageType2 { get; set; }
        public DataTemplate BlurImageType { get; set; }
        public DataTemplate SystemImageType { get; set; }
        public DataTemplate UserImageType { get; set; }
        public DataTemplate PlusImageType { get; set; }

        /// <summary>
        /// The type tests run in order and the first match wins. An item that matches none of them,
        /// including null, falls back to `DefaultImageType`.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item)
        {
            if (item is DefaultBackgroundImage)
            {
                return DefaultImageType;
            }
            else if (item is DefaultBackgroundImage2)
            {
                return DefaultImageType2;
            }
            else if (item is BlurBackgroundImage)
            {
                return BlurImageType;
            }
            else if (item is SystemBackgroundImage)
            {
                return SystemImageType;
            }
            else if (item is UserBackgroundImage)
            {
                return UserImageType;
            }
            else if (item is PlusBackgroundImage)
            {
                return PlusImageType;
            }
            else
            {
                // Shares the template used for `DefaultBackgroundImage`, so unknown items look
                // like default ones rather than failing to render.
                return DefaultImageType;
            }
        }
    }
}
