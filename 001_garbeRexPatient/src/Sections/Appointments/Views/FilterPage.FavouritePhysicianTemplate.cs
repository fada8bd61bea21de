/*
 * Builds the list-item template for favourite physicians on the filter page: each item is a purple
 * gradient frame holding a three-line label of name, speciality and address. Tapping the frame
 * passes the item itself to the selection command of the page's view model. A helper looks up
 * styling resources on the page first, then on the application.
 */
using System;
using garbeRex.Patient.Controls;
using garbeRex.Patient.Sections.Appointments.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Sections.Appointments.Views
{
	public partial class FilterPage : ContentPage
	{
		#region favourite physician template
		private DataTemplate CreateFavouritePhysicianTemplate()
		{
			// The factory runs for each created cell, so every cell gets its own frame, gesture
			// and spans.
			return new DataTemplate(() =>
			{
				var frame = new ExtendedFrame
				{
					Margin = new Thickness(0, 0, 0, 16),
					Padding = new Thickness(0),
					BackgroundColor = GetResource<Color>("PurpleColorLight"),
					CornerRadius = 10f,
					HasShadow = false
				};
				frame.SetValue(ExtendedFrame.GradientDirectionProperty, GradientDirection.LeftToRightDiagonal);
				frame.SecondaryColor = GetResource<Color>("PurpleColorDark");

				var tapGesture = new TapGestureRecognizer();
				// The cell's binding context is the physician item, so the command is found by
				// climbing to the nearest ancestor whose context is a FilterPageViewModel.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("SelectFavouritePhysicianCommand",
						source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FilterPageViewModel))));
				// Binding "." sends the whole bound item as the command parameter.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				frame.GestureRecognizers.Add(tapGesture);

				var nameSpan = new Span
				{
					FontFamily = GetResource<OnPlatform<string>>("DefaultFont"),
					FontSize = 12
				};
				nameSpan.SetBinding(Span.TextProperty, new Binding("FullName"));

				var specialitySpan = new Span
				{
					FontFamily = GetResource<OnPlatform<string>>("LightFont"),
					FontSize = 10,
					LineHeight = 1.2
				};
				specialitySpan.SetBinding(Span.TextProperty, new Binding("Speciality"));

				var addressSpan = new Span
				{
					FontFamily = GetResource<OnPlatform<string>>("LightFont"),
					FontSize = 10,
					LineHeight = 1.2
				};
				addressSpan.SetBinding(Span.TextProperty, new Binding("Address"));

				var formattedText = new FormattedString();
				formattedText.Spans.Add(nameSpan);
				// These unbound newline spans split the text into name, speciality and address
				// lines.
				formattedText.Spans.Add(new Span { Text = "\n" });
				formattedText.Spans.Add(specialitySpan);
				formattedText.Spans.Add(new Span { Text = "\n" });
				formattedText.Spans.Add(addressSpan);

				var label = new Label
				{
					Margin = new Thickness(16, 10),
					VerticalTextAlignment = TextAlignment.Center,
					InputTransparent = true,
					TextColor = Color.White,
					FormattedText = formattedText
				};

				frame.Content = label;

				return new ViewCell { View = frame };
			});
		}

		private T GetResource<T>(string key)
		{
			// A page-level entry takes precedence over an application entry with the same key; the
			// cast throws if the stored value is not a T.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}
		#endregion
	}
}
