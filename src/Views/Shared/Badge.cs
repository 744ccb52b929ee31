/*
 * A frame with a 20-unit corner radius, no shadow and no padding, whose background colour follows
 * BadgeBackgroundColor.
 */
using Xamarin.Forms;

namespace VelvoTec.Views.Shared
{
    /// <summary>
    /// A round badge whose colour is BadgeBackgroundColor, as the sign-up page's weekdays.
    /// </summary>
    public class Badge : Frame
    {
        /// <summary>
        /// Each change copies the new colour into BackgroundColor; the callback does not run for
        /// the default white, so the constructor copies it once.
        /// </summary>
        public static readonly BindableProperty BadgeBackgroundColorProperty = BindableProperty.Create(
            nameof(BadgeBackgroundColor), typeof(Color), typeof(Badge), Color.White,
            propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable).BackgroundColor = (Color)newValue);

        public Badge()
        {
            CornerRadius = 20;
            HasShadow = false;
            Padding = 0;
            BackgroundColor = BadgeBackgroundColor;
        }

        public Color BadgeBackgroundColor
        {
            get => (Color)GetValue(BadgeBackgroundColorProperty);
            set => SetValue(BadgeBackgroundColorProperty, value);
        }
    }
}
