using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ApiServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace garbeRex.Patient.Tests
{
    /// <summary>
    /// The program as a test starts it: the clinic's server on a free port of 127.0.0.1, the app
    /// pointed at it, then the phone stand-in launching MainActivity. The test acts as the user does:
    /// through the shown page's elements and bound commands, waiting for the main looper.
    /// Used inside <see cref="Isolation"/>, so every test has its own device dir and server.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public const string User = "ana.popescu";
        public const string Password = "Pacient123";

        readonly Dictionary<ICommand, DateTime> _executed = new Dictionary<ICommand, DateTime>();
        readonly StringWriter _output = new StringWriter();
        readonly TextWriter _console = Console.Out;

        public WebApplication Server { get; }

        public Store Store => Server.Services.GetRequiredService<Store>();

        public AndroidDevice.Device Device { get; } = new AndroidDevice.Device();

        Phone()
        {
            Server = ApiServerHost.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("GARBEREX_API_URL", Server.Urls.First() + "/");
            Console.SetOut(TextWriter.Synchronized(_output));
        }

        /// <summary>Starts the app on the fresh device: the loading page, then the help tour.</summary>
        public static Phone Start()
        {
            var phone = new Phone();
            phone.Device.Start();
            return phone;
        }

        /// <summary>Starts the app and leaves the help tour for home, as a user does on the first start.</summary>
        public static Phone StartAtHome()
        {
            var phone = Start();
            var help = phone.Shown<Views.HelpPage>();
            var next = (ICommand)Get(help.BindingContext, "GoToNextSlideCommand");
            while (!(phone.Device.CurrentPage is Views.MainPage))
                phone.Execute(next);
            phone.Shown<Views.MainPage>();
            return phone;
        }

        /// <summary>Starts at home and logs in with the seeded account through the login page.</summary>
        public static Phone StartLoggedIn()
        {
            var phone = StartAtHome();
            phone.LogIn(User, Password);
            phone.Shown<Views.MainPage>();
            return phone;
        }

        /// <summary>What the program printed (screen, device actions, alerts, analytics).</summary>
        public string Output => _output.ToString();

        public Page Page => Device.CurrentPage;

        /// <summary>Waits until a page of that type is shown and the looper is idle, and returns it.</summary>
        public T Shown<T>(int seconds = 30) where T : Page
        {
            Assert.True(Device.WaitUntil(() => Device.CurrentPage is T, TimeSpan.FromSeconds(seconds)),
                $"{typeof(T).Name} was not shown; the screen is {Device.CurrentPage?.GetType().Name}.\n{Output}");
            Device.WaitIdle();
            return (T)Device.CurrentPage;
        }

        /// <summary>Waits until the condition holds on the main thread.</summary>
        public void Until(Func<bool> condition, string what, int seconds = 30) =>
            Assert.True(Device.WaitUntil(condition, TimeSpan.FromSeconds(seconds)), $"Not seen: {what}.\n{Output}");

        /// <summary>The elements of the shown page (or of the given root) of that type, in tree order, list rows included.</summary>
        public List<T> All<T>(Element root = null) where T : Element => Device.RunOnMain(() => Descendants(root ?? Page).OfType<T>().ToList());

        public T Named<T>(string name) where T : Element => Device.RunOnMain(() => Page.FindByName<T>(name));

        /// <summary>The user taps the view: a button's click, else the first tap gesture in it (event and command).</summary>
        public void Tap(View view)
        {
            var (target, gesture) = Device.RunOnMain(() => Descendants(view).OfType<View>()
                .Select(v => (v, v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault())).FirstOrDefault(t => t.Item2 != null));
            Spaced(gesture?.Command, () =>
            {
                if (view is Button button)
                    ((IButtonController)button).SendClicked();
                else if (view is ImageButton imageButton)
                    ((IButtonController)imageButton).SendClicked();
                else
                    gesture.SendTapped(target);
            });
        }

        /// <summary>Runs a bound command as a tap does, then waits for the looper.</summary>
        public void Execute(ICommand command, object parameter = null) => Spaced(command, () => command.Execute(parameter));

        /// <summary>Runs the user's action on the main thread (actions on one command at least 1 s apart), then waits for the looper.</summary>
        void Spaced(ICommand command, Action action)
        {
            if (command != null && _executed.TryGetValue(command, out var last) && DateTime.UtcNow - last < TimeSpan.FromMilliseconds(1100))
                Thread.Sleep(TimeSpan.FromMilliseconds(1100) - (DateTime.UtcNow - last));
            Device.RunOnMain(action);
            if (command != null)
                _executed[command] = DateTime.UtcNow;
            Device.WaitIdle();
        }

        /// <summary>Runs the command named on the shown page's binding context.</summary>
        public void Execute(string command, object parameter = null) => Execute((ICommand)Get(Device.RunOnMain(() => Page.BindingContext), command), parameter);

        /// <summary>Sets what the user types or picks: a property of the shown page's binding context.</summary>
        public void Set(string property, object value)
        {
            Device.RunOnMain(() =>
            {
                var context = Page.BindingContext;
                context.GetType().GetProperty(property).SetValue(context, value);
            });
            Device.WaitIdle();
        }

        public object Get(string property) => Device.RunOnMain(() => Get(Page.BindingContext, property));

        public static object Get(object source, string property) => source.GetType().GetProperty(property).GetValue(source);

        /// <summary>Home → login page → user name and password → login.</summary>
        public void LogIn(string user, string password)
        {
            Execute("NavigateToLoginPageCommand");
            Shown<Views.LoginPage>();
            Set("Username", user);
            Set("Password", password);
            Execute("LoginCommand");
        }

        /// <summary>The user taps the back button.</summary>
        public void Back()
        {
            Device.AwaitOnMain(() => Page.Navigation.ModalStack.Count > 0 ? Page.Navigation.PopModalAsync() : Page.Navigation.PopAsync());
            Device.WaitIdle();
        }

        static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat((element is ListView list ? ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<Element>() : ((IElementController)element).LogicalChildren)
                .SelectMany(Descendants));

        public void Dispose()
        {
            Device.Stop();
            Console.SetOut(_console);
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
