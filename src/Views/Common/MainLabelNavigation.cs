/*
 * Header row with a back arrow and a title, both bound to this view's own properties. Tapping the
 * arrow finds the page that contains the view and pops it, from the modal stack or the navigation
 * stack as IsModal says.
 */
using Xamarin.Forms;

namespace VelvoTec.Views.Common
{
    /// <summary>
    /// A page's header: its title and an arrow that goes back, closing the page when it was
    /// shown as a modal.
    /// </summary>
    public class MainLabelNavigation : ContentView
    {
        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
            nameof(LabelText), typeof(string), typeof(MainLabelNavigation), "");

        public static readonly BindableProperty IsVisibleArrowProperty = BindableProperty.Create(
            nameof(IsVisibleArrow), typeof(bool), typeof(MainLabelNavigation), true);

        public static readonly BindableProperty IsModalProperty = BindableProperty.Create(
            nameof(IsModal), typeof(bool), typeof(MainLabelNavigation), false);

        public static readonly BindableProperty IsVisibleMenuProperty = BindableProperty.Create(
            nameof(IsVisibleMenu), typeof(bool), typeof(MainLabelNavigation), true);

        public MainLabelNavigation()
        {
            var arrow = new Label { Text = "<", FontSize = 22, TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(10, 0) };
            // Bound with this view as source, so setting IsVisibleArrow to false hides the arrow
            // and leaves the title in place.
            arrow.SetBinding(IsVisibleProperty, new Binding(nameof(IsVisibleArrow), source: this));
            arrow.GestureRecognizers.Add(new TapGestureRecognizer(async view =>
            {
                // A view not yet placed in a page has no Page ancestor, so the tap then does
                // nothing.
                var navigation = FindPage()?.Navigation;
                if (navigation == null)
                    return;
                // IsModal, false by default, picks PopModalAsync for a page shown modally and
                // PopAsync for a page on the navigation stack.
                if (IsModal)
                    await navigation.PopModalAsync();
                else
                    await navigation.PopAsync();
            }));

            // CenterAndExpand centers the title in the width left beside the arrow.
            var title = new Label { FontSize = 17, TextColor = Color.White, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalTextAlignment = TextAlignment.Center };
            title.SetBinding(Label.TextProperty, new Binding(nameof(LabelText), source: this));

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 44,
                Children = { arrow, title }
            };
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public bool IsVisibleArrow
        {
            get => (bool)GetValue(IsVisibleArrowProperty);
            set => SetValue(IsVisibleArrowProperty, value);
        }

        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        public bool IsVisibleMenu
        {
            get => (bool)GetValue(IsVisibleMenuProperty);
            set => SetValue(IsVisibleMenuProperty, value);
        }

        /// <summary>
        /// Walks up the Parent chain from this view until it reaches a Page, and returns null when
        /// the chain ends first, as for a detached view.
        /// </summary>
        private Page FindPage()
        {
            Element element = this;
            while (element != null && !(element is Page))
                element = element.Parent;
            return (Page)element;
        }
    }
}
