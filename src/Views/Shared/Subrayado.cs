/*
 * A label whose text underline is switched on and off through a bindable boolean.
 */
using Xamarin.Forms;

namespace VelvoTec.Views.Shared
{
    /// <summary>
    /// A label that is underlined while IsUnderlined is set, for links.
    /// </summary>
    public class Subrayado : Label
    {
        /// <summary>
        /// True sets Underline and false sets None; the callback runs only when the value changes,
        /// so the default false leaves TextDecorations as it was.
        /// </summary>
        public static readonly BindableProperty IsUnderlinedProperty = BindableProperty.Create(
            nameof(IsUnderlined), typeof(bool), typeof(Subrayado), false,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((Subrayado)bindable).TextDecorations = (bool)newValue ? TextDecorations.Underline : TextDecorations.None);

        public bool IsUnderlined
        {
            get => (bool)GetValue(IsUnderlinedProperty);
            set => SetValue(IsUnderlinedProperty, value);
        }
    }
}
