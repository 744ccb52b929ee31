/*
 * Button whose colours follow ButtonType: ApplyType styles it in the constructor and again on
 * every change of the bindable property.
 */
using Xamarin.Forms;

namespace VelvoTec.Views.Common
{
    public enum GradientButtonType
    {
        Accent,
        Gray,
        Light
    }

    /// <summary>
    /// The app's button, coloured by its ButtonType.
    /// </summary>
    public class GradientButton : Button
    {
        public static readonly BindableProperty ButtonTypeProperty = BindableProperty.Create(
            nameof(ButtonType), typeof(GradientButtonType), typeof(GradientButton), GradientButtonType.Accent,
            propertyChanged: (bindable, oldValue, newValue) => ((GradientButton)bindable).ApplyType());

        public GradientButton()
        {
            CornerRadius = 20;
            // The property's change callback does not run for its default value, so the Accent
            // colours are applied here.
            ApplyType();
        }

        public GradientButtonType ButtonType
        {
            get => (GradientButtonType)GetValue(ButtonTypeProperty);
            set => SetValue(ButtonTypeProperty, value);
        }

        private void ApplyType()
        {
            switch (ButtonType)
            {
                case GradientButtonType.Accent:
                    // A dynamic resource, so the accent colour follows later changes to the
                    // "OrangeTextColor" resource.
                    SetDynamicResource(BackgroundColorProperty, "OrangeTextColor");
                    TextColor = Color.White;
                    break;
                case GradientButtonType.Gray:
                    BackgroundColor = Color.Gray;
                    TextColor = Color.White;
                    break;
                // Light and any other value end here: a white background with the themed text
                // colour.
                default:
                    BackgroundColor = Color.White;
                    SetDynamicResource(TextColorProperty, "BorderTextColor");
                    break;
            }
        }
    }
}
