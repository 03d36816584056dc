// STAND-IN: the chart control (Syncfusion.SfChart.XForms) and its licensing are not served here.
// This assembly holds only the types and members that App_Graphs and App use. Nothing is drawn:
// the chart keeps its series (ItemsSource, Color, IsVisible, binding paths) so that the phone host
// stand-in can show what the chart would draw. RegisterLicense validates no key.
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        // No key is checked or accepted by this stand-in.
        public static void RegisterLicense(string licenseKey)
        {
            System.Diagnostics.Debug.WriteLine("SyncfusionLicenseProvider (stand-in): licence not validated");
        }
    }
}

namespace Syncfusion.SfChart.XForms
{
    public enum LegendPlacement { Top, Bottom, Left, Right, Floating }
    public enum ChartOrientation { Horizontal, Vertical }
    public enum ChartAxisLabelAlignment { Start, Center, End }
    public enum EdgeLabelsDrawingMode { Center, Shift, Hide, Fit }

    public class SfChart : View
    {
        ChartAxis primaryAxis, secondaryAxis;

        public SfChart()
        {
            Series = new ObservableCollection<ChartSeries>();
            ChartBehaviors = new ObservableCollection<ChartBehavior>();
            Series.CollectionChanged += (s, e) => { foreach (ChartSeries item in Series) Inherit(item); };
        }

        public ChartLegend Legend { get; set; }
        public ChartAxis PrimaryAxis { get => primaryAxis; set { primaryAxis = value; Inherit(value); } }
        public ChartAxis SecondaryAxis { get => secondaryAxis; set { secondaryAxis = value; Inherit(value); } }
        public ObservableCollection<ChartSeries> Series { get; set; }
        public ObservableCollection<ChartBehavior> ChartBehaviors { get; set; }

        // The parts are not in the element tree, so the chart hands its binding context on. The
        // legend gets none: nothing is drawn, and its offset is read from Xamarin.Essentials'
        // DeviceDisplay, which has no implementation off a phone.
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Inherit(primaryAxis);
            Inherit(secondaryAxis);
            foreach (ChartSeries item in Series) Inherit(item);
        }

        void Inherit(BindableObject part)
        {
            if (part != null) SetInheritedBindingContext(part, BindingContext);
        }
    }

    public class ChartLegend : BindableObject
    {
        public static readonly BindableProperty OffsetXProperty = BindableProperty.Create(nameof(OffsetX), typeof(double), typeof(ChartLegend), 0d);
        public double OffsetX { get => (double)GetValue(OffsetXProperty); set => SetValue(OffsetXProperty, value); }
        /// <summary>
        /// Only OffsetX is a bindable property on this legend; the other settings are plain
        /// properties that take no binding, unlike the Syncfusion legend, where they are bindable.
        /// </summary>
        public double OffsetY { get; set; }
        public Color StrokeColor { get; set; }
        public double CornerRadius { get; set; }
        public double StrokeWidth { get; set; }
        public Color BackgroundColor { get; set; }
        public Thickness Margin { get; set; }
        public bool ToggleSeriesVisibility { get; set; }
        public LegendPlacement DockPosition { get; set; }
        public ChartOrientation Orientation { get; set; }
        public double[] StrokeDashArray { get; set; }
    }

    public class ChartAxisTitle : BindableObject
    {
        public string Text { get; set; }
    }

    public class ChartLineStyle : BindableObject
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(ChartLineStyle), Color.Default);
        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public double StrokeWidth { get; set; }
    }

    public class ChartAxisLabelStyle : BindableObject
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ChartAxisLabelStyle), Color.Default);
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Thickness Margin { get; set; }
        public double FontSize { get; set; }
        public ChartAxisLabelAlignment LabelAlignment { get; set; }
        public string LabelFormat { get; set; }
    }

    public class ChartTrackballAxisLabelStyle : ChartAxisLabelStyle
    {
    }

    public abstract class ChartAxis : BindableObject
    {
        public ChartAxisTitle Title { get; set; }
        public ChartAxisLabelStyle LabelStyle { get; set; }
        public ChartLineStyle AxisLineStyle { get; set; }
        public ChartLineStyle MajorGridLineStyle { get; set; }
        public bool OpposedPosition { get; set; }
        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode { get; set; }
    }

    public class DateTimeAxis : ChartAxis
    {
        public bool ShowTrackballInfo { get; set; }
        public double LabelRotationAngle { get; set; }
        public ChartTrackballAxisLabelStyle TrackballLabelStyle { get; set; }
    }

    public class NumericalAxis : ChartAxis
    {
    }

    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), null);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ChartSeries), true);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        /// <summary>
        /// Label and the binding paths are plain properties here, where Syncfusion's series makes
        /// them bindable.
        /// </summary>
        public string Label { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
    }

    public class FastLineSeries : ChartSeries
    {
    }

    public abstract class ChartBehavior : BindableObject
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool EnableSelectionZooming { get; set; }
        public bool EnableDirectionalZooming { get; set; }
    }

    public class ChartTrackballBehavior : ChartBehavior
    {
        public bool ShowLabel { get; set; }
        public bool ShowLine { get; set; }
    }
}
