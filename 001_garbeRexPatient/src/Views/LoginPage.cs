/*
 * Builds the patient login screen entirely in code, without XAML. The constructor first calls
 * InitializeComponent, which creates the whole control tree, and then sets a LoginPageViewModel as
 * the binding context. The path-based bindings (Username, Password, SecurityCode, IsBusy and the
 * two commands) resolve against that view model once it is set. Colours, fonts and styles come
 * from GetStaticResource, which checks the page's own dictionary before the application's. Each
 * time the page appears, OnAppearing tells the view model through OnNavigatedTo.
 */
#nullable enable

using garbeRex.Patient.Behaviors;
using garbeRex.Patient.Business.Translations;
using garbeRex.Patient.Controls;
using garbeRex.Patient.Converters;
using garbeRex.Patient.Effects;
using garbeRex.Patient.Services;
using garbeRex.Patient.ViewModels;
using garbeRex.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace garbeRex.Patient.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
		/// <summary>
		/// Assigned only inside InitializeComponent, which the constructor runs first. The
		/// null-forgiving initialisers satisfy the nullable context until then.
		/// </summary>
		Grid wrapperGrid = null!;
		ExtendedFrame loginFrame = null!;
		Entry UsernameEntry = null!;
		ExtendedFrame passwordFrame = null!;
		Entry PasswordEntry = null!;
		Switch showPasswordSwitch = null!;

		public LoginPage ()
		{
			InitializeComponent ();
			// Set after the tree exists, so every binding created by path in InitializeComponent
			// picks up this view model at once. The password switch binding has an explicit source
			// and does not depend on it.
			BindingContext = new LoginPageViewModel();
		}

		public string RedirectUrl { get; set; } = null!;
		public string RetryUrl { get; set; } = null!;

		/// <summary>
		/// Runs on every appearance, not only the first. The cast throws InvalidCastException if
		/// BindingContext has been replaced by another type.
		/// </summary>
		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			((LoginPageViewModel)BindingContext).OnNavigatedTo();
		}

		/// <summary>
		/// Looks in the page's Resources first and then in Application.Current.Resources. A key
		/// missing from both makes the application dictionary's indexer throw. A value of a
		/// different type makes the cast throw.
		/// </summary>
		T GetStaticResource<T> (string key)
		{
			if (Resources.TryGetValue(key, out object value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}

		void InitializeComponent ()
		{
			// Must be assigned before any GetStaticResource call, because the password entry's
			// converter lookup below relies on finding "inverseBool" here rather than in the
			// application resources.
			Resources = new ResourceDictionary
			{
				{ "inverseBool", new InverseBoolConverter() }
			};
			// AutomationId values here and on the entries, switch and login button let UI tests
			// locate these elements.
			AutomationId = "LoginPageAutomationId";

			var pageGrid = new Grid { RowSpacing = 0 };
			// A dynamic resource, unlike the static lookups, so the padding follows later changes
			// to the "SafeAreaInsets" value.
			pageGrid.SetDynamicResource(Xamarin.Forms.Layout.PaddingProperty, "SafeAreaInsets");
			pageGrid.Effects.Add(new GradientEffect
			{
				GradientColors = GetStaticResource<Color[]>("BackgroundGradientColors"),
				Opacity = 0.2f
			});
			// Row 0, fixed at 50, holds the back button, which lands there because it gets no row.
			// The star row takes all remaining height for the scrolling content.
			pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
			pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var backButton = new Button { Style = GetStaticResource<Style>("NavigateBackButtonStyle") };
			pageGrid.Children.Add(backButton);

			// The negative margins let the scroll area reach 20 past the page grid on each side
			// and 10 above and below. The wrapper grid's padding of 20,10,20,20 then moves the
			// content back in.
			var scrollContainer = new ScrollViewContainer
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(-20, -10, -20, -10)
			};
			Grid.SetRow(scrollContainer, 1);

			var scrollView = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand };

			wrapperGrid = new Grid { Padding = new Thickness(20, 10, 20, 20) };
			// Rows are the 40-high title, the login card sized to its content, and 72 for the
			// login button: its 56 height plus its 16 top margin.
			wrapperGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
			wrapperGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			wrapperGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(72) });

			var titleLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = GetStaticResource<OnPlatform<string>>("TitleFont"),
				FontSize = 20,
				Text = TextResource.Authentication,
				TextColor = GetStaticResource<Color>("TextColor")
			};
			wrapperGrid.Children.Add(titleLabel);

			loginFrame = new ExtendedFrame
			{
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.White,
				CornerRadius = 18,
				HasShadow = true,
				ShadowColor = GetStaticResource<Color>("TurquoiseColorDark")
			};
			Grid.SetRow(loginFrame, 1);
			// These shadow settings go through SetValue on ExtendedFrame's bindable properties,
			// not through initialiser properties.
			loginFrame.SetValue(ExtendedFrame.OffsetYProperty, 8);
			loginFrame.SetValue(ExtendedFrame.ShadowOpacityProperty, 0.5);
			loginFrame.SetValue(ExtendedFrame.ShadowRadiusProperty, 15);

			var loginGrid = new Grid { RowSpacing = 0 };
			// Username row is 56. The password row is 72, leaving 16 for the password frame's top
			// margin. The switch row and the security section are sized by content.
			loginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56) });
			loginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(72) });
			loginGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			loginGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var usernameFrame = new ExtendedFrame
			{
				Margin = new Thickness(0),
				Padding = new Thickness(16, 0),
				BackgroundColor = Color.Transparent,
				CornerRadius = 18,
				HasShadow = false,
				OutlineColor = GetStaticResource<Color>("TurquoiseColorFade")
			};
			Grid.SetRow(usernameFrame, 0);
			usernameFrame.SetValue(ExtendedFrame.BorderThicknessProperty, 2);

			UsernameEntry = new Entry
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				AutomationId = "LoginPageUsernameEntryAutomationId",
				FontFamily = GetStaticResource<OnPlatform<string>>("LightFont"),
				FontSize = 14,
				Placeholder = TextResource.Username,
				PlaceholderColor = GetStaticResource<Color>("TurquoiseColorFade"),
				TextColor = GetStaticResource<Color>("TextColor")
			};
			// Entry.Text binds two-way by default, so typing writes straight into the view model's
			// Username.
			UsernameEntry.SetBinding(Entry.TextProperty, "Username");
			UsernameEntry.Effects.Add(new BorderlessEntryEffect());
			usernameFrame.Content = UsernameEntry;
			loginGrid.Children.Add(usernameFrame);

			// Created ahead of the password entry because that entry's IsPassword binding uses
			// this switch as its source. The switch is only added to the layout further down.
			showPasswordSwitch = new Switch
			{
				AutomationId = "LoginPagePasswordSwitchAutomationId",
				IsToggled = false,
				ThumbColor = GetStaticResource<Color>("TurquoiseColor")
			};

			passwordFrame = new ExtendedFrame
			{
				Margin = new Thickness(0, 16, 0, 0),
				Padding = new Thickness(16, 0),
				BackgroundColor = Color.Transparent,
				CornerRadius = 18,
				HasShadow = false,
				OutlineColor = GetStaticResource<Color>("TurquoiseColorFade")
			};
			Grid.SetRow(passwordFrame, 1);
			passwordFrame.SetValue(ExtendedFrame.BorderThicknessProperty, 2);

			PasswordEntry = new Entry
			{
				VerticalOptions = LayoutOptions.Center,
				AutomationId = "LoginPagePasswordEntryAutomationId",
				FontFamily = GetStaticResource<OnPlatform<string>>("LightFont"),
				FontSize = 14,
				Placeholder = TextResource.Password,
				PlaceholderColor = GetStaticResource<Color>("TurquoiseColorFade"),
				TextColor = GetStaticResource<Color>("TextColor")
			};
			// IsPassword is the inverse of the switch. With the switch off, as at start,
			// IsPassword is true and the text is masked. Turning it on sets IsPassword to false
			// and shows the text.
			PasswordEntry.SetBinding(Entry.IsPasswordProperty, new Binding("IsToggled",
				converter: GetStaticResource<IValueConverter>("inverseBool"),
				source: showPasswordSwitch));
			PasswordEntry.SetBinding(Entry.TextProperty, "Password");
			PasswordEntry.Effects.Add(new BorderlessEntryEffect());
			PasswordEntry.Effects.Add(new PasswordEntryEffect());
			passwordFrame.Content = PasswordEntry;
			loginGrid.Children.Add(passwordFrame);

			var showPasswordLayout = new StackLayout
			{
				Margin = new Thickness(0, 16, 0, 0),
				Orientation = StackOrientation.Horizontal
			};
			Grid.SetRow(showPasswordLayout, 2);
			showPasswordLayout.Children.Add(showPasswordSwitch);
			showPasswordLayout.Children.Add(new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = GetStaticResource<OnPlatform<string>>("LightFont"),
				Text = TextResource.ShowPassword
			});
			loginGrid.Children.Add(showPasswordLayout);

			var securityGrid = new Grid { Margin = new Thickness(0, 16, 0, 0) };
			Grid.SetRow(securityGrid, 3);
			// The whole security section, with its message, support call button and code entry, is
			// shown or hidden by the view model's SecurityGridVisible.
			securityGrid.SetBinding(VisualElement.IsVisibleProperty, "SecurityGridVisible");
			securityGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			securityGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56) });
			securityGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var securityMessageLabel = new Label
			{
				FontFamily = GetStaticResource<OnPlatform<string>>("LightFont"),
				FontSize = GetStaticResource<double>("HeaderFontSize"),
				TextColor = GetStaticResource<Color>("GrayColor")
			};
			securityMessageLabel.SetBinding(Label.TextProperty, "SecurityMessage");
			securityGrid.Children.Add(securityMessageLabel);

			var callFrame = new ExtendedFrame
			{
				HeightRequest = 56,
				Padding = new Thickness(0),
				BackgroundColor = GetStaticResource<Color>("TurquoiseColorLight"),
				CornerRadius = 18,
				HasShadow = false,
				SecondaryColor = GetStaticResource<Color>("TurquoiseColor")
			};
			Grid.SetRow(callFrame, 1);

			var callButton = new Button
			{
				BackgroundColor = Color.Transparent,
				CornerRadius = 18,
				FontSize = 14,
				Text = TextResource.CallSupport,
				TextColor = Color.White
			};
			// The support button only forwards taps to the view model's CallCommand. Its look
			// comes from the surrounding frame, since its own background is transparent.
			callButton.SetBinding(Button.CommandProperty, "CallCommand");
			callFrame.Content = callButton;
			securityGrid.Children.Add(callFrame);

			var securityCodeFrame = new ExtendedFrame
			{
				HeightRequest = 56,
				Padding = new Thickness(16, 0),
				BackgroundColor = Color.Transparent,
				CornerRadius = 18,
				HasShadow = false,
				OutlineColor = GetStaticResource<Color>("TurquoiseColorFade")
			};
			Grid.SetRow(securityCodeFrame, 2);
			securityCodeFrame.SetValue(ExtendedFrame.BorderThicknessProperty, 2);
			// The code entry has its own visibility flag, so the message and call button can
			// appear while the code field stays hidden.
			securityCodeFrame.SetBinding(VisualElement.IsVisibleProperty, "SecurityCodeVisible");

			var securityCodeEntry = new Entry
			{
				VerticalOptions = LayoutOptions.Center,
				FontFamily = GetStaticResource<OnPlatform<string>>("LightFont"),
				FontSize = 14,
				Placeholder = TextResource.Code,
				PlaceholderColor = GetStaticResource<Color>("TextColor"),
				TextColor = GetStaticResource<Color>("BlueColor")
			};
			securityCodeEntry.SetBinding(Entry.TextProperty, "SecurityCode");
			securityCodeEntry.Effects.Add(new BorderlessEntryEffect());
			securityCodeFrame.Content = securityCodeEntry;
			securityGrid.Children.Add(securityCodeFrame);

			loginGrid.Children.Add(securityGrid);
			loginFrame.Content = loginGrid;
			wrapperGrid.Children.Add(loginFrame);

			// The outer frame draws the shadow. The inner plain Frame at 302 rounds the button
			// with the same corner radius of 18.
			var loginButtonShadowFrame = new ExtendedFrame
			{
				HeightRequest = 56,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 16, 0, 0),
				Padding = new Thickness(0),
				BackgroundColor = Color.White,
				CornerRadius = 18,
				HasShadow = true,
				ShadowColor = GetStaticResource<Color>("TurquoiseColor")
			};
			Grid.SetRow(loginButtonShadowFrame, 2);
			loginButtonShadowFrame.SetValue(ExtendedFrame.BorderThicknessProperty, 0);
			loginButtonShadowFrame.SetValue(ExtendedFrame.ShadowOpacityProperty, 0.5);
			loginButtonShadowFrame.SetValue(ExtendedFrame.ShadowRadiusProperty, 15);

			var loginButton = new Button
			{
				HeightRequest = 56,
				AutomationId = "LoginPageLoginButtonAutomationId",
				Background = GetStaticResource<Brush>("TurquoiseGradient"),
				FontFamily = GetStaticResource<OnPlatform<string>>("MediumFont"),
				FontSize = 14,
				Text = TextResource.Login
			};
			// A bound command's CanExecute drives the button's IsEnabled. The behaviour below is
			// given the disabled text colour, and White is passed as its normal text colour.
			loginButton.SetBinding(Button.CommandProperty, "LoginCommand");

			var disabledButtonBehavior = new DisabledButtonBehavior
			{
				DisabledTextColor = GetStaticResource<Color>("TurquoiseColorButtonDisabled")
			};
			disabledButtonBehavior.SetValue(DisabledButtonBehavior.NormalTextColorProperty, Color.White);
			loginButton.Behaviors.Add(disabledButtonBehavior);

			var loginButtonFrame = new Frame
			{
				HeightRequest = 56,
				CornerRadius = 18,
				Content = loginButton
			};
			loginButtonShadowFrame.Content = loginButtonFrame;
			wrapperGrid.Children.Add(loginButtonShadowFrame);

			scrollView.Content = wrapperGrid;
			scrollContainer.Children.Add(scrollView);
			pageGrid.Children.Add(scrollContainer);

			// Added after the scroll container in the same row, so it is drawn above the form.
			// IsRunning and IsVisible are both bound to IsBusy, so it shows only while the view
			// model is busy.
			var busyIndicator = new ActivityIndicator
			{
				HeightRequest = 64,
				WidthRequest = 64,
				VerticalOptions = LayoutOptions.Center,
				IsEnabled = true,
				Color = GetStaticResource<Color>("PurpleColor")
			};
			Grid.SetRow(busyIndicator, 1);
			busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
			busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
			pageGrid.Children.Add(busyIndicator);

			// Content is assigned last, once the full tree is built.
			Content = pageGrid;
		}
	}
}
