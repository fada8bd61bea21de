// Stand-in for Xamarin.Forms.Maps: the map as a plain Forms view that keeps its pins (made from
// ItemsSource through ItemTemplate) and its visible region, with the position, distance and span types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        public Distance(double meters) => Meters = meters;

        public double Meters { get; }

        public double Kilometers => Meters / 1000;

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        const double EarthCircumferenceKm = 2 * Math.PI * 6371;

        /// <summary>
        /// The stub keeps the spans exactly as given; Xamarin.Forms.Maps clamps latitude degrees to
        /// at most 90 and longitude degrees to at most 180.
        /// </summary>
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>
        /// The span that reaches radius from center northwards, southwards, eastwards and westwards.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            // A 10 km radius gives 2 × 10 / 40030 × 360 ≈ 0.18 degrees of latitude. At latitude 60
            // the circle is half as long, so longitude gets ≈ 0.36. Near a pole the cosine nears
            // zero and, with no clamping here, the longitude degrees grow without bound.
            var latitudeCircumferenceKm = EarthCircumferenceKm * Math.Cos(center.Latitude * Math.PI / 180);
            return new MapSpan(center,
                2 * radius.Kilometers / EarthCircumferenceKm * 360,
                2 * radius.Kilometers / latitudeCircumferenceKm * 360);
        }
    }

    public class Pin : Element
    {
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), null);

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), null);

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public PinType Type
        {
            get => (PinType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }
    }

    public class Map : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Map), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Map)bindable).CreatePins());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Map), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Map)bindable).CreatePins());

        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        MapSpan _visibleRegion;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        /// <summary>
        /// Null until the map is moved.
        /// </summary>
        public MapSpan VisibleRegion
        {
            get => _visibleRegion;
            private set
            {
                _visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));

        /// <summary>
        /// One pin per item, made by ItemTemplate with the item as its binding context.
        /// </summary>
        void CreatePins()
        {
            // Pins are rebuilt only when ItemsSource or ItemTemplate is replaced, so adding items
            // to or removing them from an observable collection leaves Pins unchanged;
            // Xamarin.Forms.Maps follows those change notifications.
            Pins.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;

            foreach (var item in ItemsSource)
            {
                var pin = (Pin)ItemTemplate.CreateContent();
                pin.BindingContext = item;
                Pins.Add(pin);
            }
        }
    }
}
