/*
 * Centered white title whose text and visibility are bound to this view's own LabelText and
 * IsVisibleText properties.
 */
using Xamarin.Forms;

namespace VelvoTec.Views.Common
{
    /// <summary>
    /// The header of the start pages; its text shows only while IsVisibleText is set.
    /// </summary>
    public class HomeLabelNavigation : ContentView
    {
        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
            nameof(LabelText), typeof(string), typeof(HomeLabelNavigation), "");

        public static readonly BindableProperty IsVisibleTextProperty = BindableProperty.Create(
            nameof(IsVisibleText), typeof(bool), typeof(HomeLabelNavigation), true);

        public HomeLabelNavigation()
        {
            var title = new Label { FontSize = 17, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, HeightRequest = 44 };
            // The binding source is this view, not the BindingContext, so pages set the header
            // through its properties while their own view model stays the context.
            title.SetBinding(Label.TextProperty, new Binding(nameof(LabelText), source: this));
            // IsVisibleText drives only the label's visibility; its default of true shows the
            // title.
            title.SetBinding(IsVisibleProperty, new Binding(nameof(IsVisibleText), source: this));
            Content = title;
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public bool IsVisibleText
        {
            get => (bool)GetValue(IsVisibleTextProperty);
            set => SetValue(IsVisibleTextProperty, value);
        }
    }
}
