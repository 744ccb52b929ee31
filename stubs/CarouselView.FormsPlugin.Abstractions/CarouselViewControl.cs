// Stand-in for the CarouselView.FormsPlugin package: only the members this app calls.
// It is a Xamarin.Forms CarouselView (ItemsSource/ItemTemplate inherited). Orientation and
// InterPageSpacing drive its ItemsLayout; the indicator and arrow settings are kept but not drawn.
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum IndicatorsShape { Circle, Square }

    public enum CarouselViewOrientation { Horizontal, Vertical }

    /// <summary>
    /// The plugin's own control derives from View and draws its pages through its own renderers;
    /// this one inherits from the Xamarin.Forms CarouselView, so members such as Position and
    /// CurrentItem are that class's.
    /// </summary>
    public class CarouselViewControl : Xamarin.Forms.CarouselView
    {
        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty =
            BindableProperty.Create(nameof(CurrentPageIndicatorTintColor), typeof(Color), typeof(CarouselViewControl), Color.Gray);

        public static readonly BindableProperty IndicatorsShapeProperty =
            BindableProperty.Create(nameof(IndicatorsShape), typeof(IndicatorsShape), typeof(CarouselViewControl), IndicatorsShape.Circle);

        public static readonly BindableProperty IndicatorsTintColorProperty =
            BindableProperty.Create(nameof(IndicatorsTintColor), typeof(Color), typeof(CarouselViewControl), Color.Silver);

        public static readonly BindableProperty InterPageSpacingProperty =
            BindableProperty.Create(nameof(InterPageSpacing), typeof(int), typeof(CarouselViewControl), 0,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).UpdateItemsLayout());

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(CarouselViewOrientation), typeof(CarouselViewControl), CarouselViewOrientation.Horizontal,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).UpdateItemsLayout());

        public static readonly BindableProperty ShowArrowsProperty =
            BindableProperty.Create(nameof(ShowArrows), typeof(bool), typeof(CarouselViewControl), false);

        public static readonly BindableProperty ShowIndicatorsProperty =
            BindableProperty.Create(nameof(ShowIndicators), typeof(bool), typeof(CarouselViewControl), false);

        public Color CurrentPageIndicatorTintColor
        {
            get => (Color)GetValue(CurrentPageIndicatorTintColorProperty);
            set => SetValue(CurrentPageIndicatorTintColorProperty, value);
        }

        public IndicatorsShape IndicatorsShape
        {
            get => (IndicatorsShape)GetValue(IndicatorsShapeProperty);
            set => SetValue(IndicatorsShapeProperty, value);
        }

        public Color IndicatorsTintColor
        {
            get => (Color)GetValue(IndicatorsTintColorProperty);
            set => SetValue(IndicatorsTintColorProperty, value);
        }

        public int InterPageSpacing
        {
            get => (int)GetValue(InterPageSpacingProperty);
            set => SetValue(InterPageSpacingProperty, value);
        }

        public CarouselViewOrientation Orientation
        {
            get => (CarouselViewOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public bool ShowArrows
        {
            get => (bool)GetValue(ShowArrowsProperty);
            set => SetValue(ShowArrowsProperty, value);
        }

        public bool ShowIndicators
        {
            get => (bool)GetValue(ShowIndicatorsProperty);
            set => SetValue(ShowIndicatorsProperty, value);
        }

        // One page at a time, snapped to the centre, in the chosen direction with the chosen gap.
        void UpdateItemsLayout()
        {
            var direction = Orientation == CarouselViewOrientation.Vertical
                ? ItemsLayoutOrientation.Vertical
                : ItemsLayoutOrientation.Horizontal;
            // Each change of Orientation or InterPageSpacing replaces ItemsLayout, so an
            // ItemsLayout set directly is overwritten the next time either property changes.
            ItemsLayout = new LinearItemsLayout(direction)
            {
                SnapPointsType = SnapPointsType.MandatorySingle,
                SnapPointsAlignment = SnapPointsAlignment.Center,
                ItemSpacing = InterPageSpacing
            };
        }
    }
}
