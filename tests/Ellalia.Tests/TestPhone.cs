using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using AndroidHost;
using Ellalia.Mobile.AppXF.ViewModels;
using Ellalia.Mobile.Droid.Activities;
using EllaliaApi;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Ellalia.Tests
{
    /// <summary>
    /// The phone the tests use: the backend stand-in on free loopback ports, and the app started
    /// the way stubs/AndroidHost starts it.
    /// </summary>
    internal static class TestPhone
    {
        internal static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private static RunningServer _server;

        internal static RunningServer Server => _server ??= EllaliaApi.Server.Start("http://127.0.0.1:0", "https://localhost:0");

        // A seeded member, as the server holds it.
        internal static Member Member(string username) => Server.State.Seed.Members.First(m => m.Username == username);

        internal static Activity Start()
        {
            // The previous test's app shares this process: let the work it left pending (a search
            // half a second after typing) end, as it would with its own process.
            BackOut();
            Thread.Sleep(1000);
            AppStartTests.UseDataFolder();
            Environment.SetEnvironmentVariable("ELLALIA_SERVER", Server.HttpUrl);
            Environment.SetEnvironmentVariable("ELLALIA_SIGNIN", new Uri(Server.HttpsUrl).Authority);
            return Phone.Start(Timeout);
        }

        /// <summary>
        /// The member leaves the open screens with their back buttons, whose view models stop the
        /// clocks they run; the screens left open would otherwise tick on into the next start.
        /// </summary>
        internal static void BackOut()
        {
            while (Android.App.Application.TopActivity is Activity top && PageOf(top) is Page page
                && OnMain(() => Find<Button>(page, b => b.CommandParameter as string == "back")) != null)
            {
                Tap(page, "back");
                try { Phone.WaitForTop(a => a != top, TimeSpan.FromSeconds(5)); }
                catch (TimeoutException) { return; }
            }
        }

        /// <summary>
        /// Starts the app and signs in on its login screen as the member would, up to the dashboard.
        /// </summary>
        internal static Activity SignIn(string username = "nz@ellalia.test", string password = "Kiwi123!")
        {
            var login = PageOf(Start());
            var viewModel = (LoginViewModel)login.BindingContext;
            WaitFor(() => viewModel.IsLoginButtonEnabled);
            OnMain(() => viewModel.Username = username);
            OnMain(() => viewModel.Password = password);
            Tap(login, "login");
            try
            {
                return WaitForTop<DashboardActivity>();
            }
            catch (TimeoutException e)
            {
                throw new TimeoutException($"{e.Message}; login shows '{viewModel.MessageLine1}' '{viewModel.ErrorMessageLine1}' '{viewModel.ErrorMessageLine2}'", e);
            }
        }

        internal static Page PageOf(Activity activity) => Phone.PageOf(activity);

        internal static T ViewModelOf<T>(Activity activity) => (T)PageOf(activity).BindingContext;

        internal static Activity WaitForTop<TActivity>() => Phone.WaitForTop(a => a is TActivity, Timeout);

        internal static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + Timeout;
            while (!condition() && DateTime.UtcNow < deadline) Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// Runs on the app's main thread, as the phone's user input does.
        /// </summary>
        internal static T OnMain<T>(Func<T> action)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try { result.SetResult(action()); }
                catch (Exception e) { result.SetException(e); }
            });
            return result.Task.WaitAsync(Timeout).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Taps the first button of the page whose command parameter is the given code; a disabled
        /// button does nothing, as on the phone.
        /// </summary>
        internal static void Tap(Element root, string code) => OnMain(() =>
        {
            ((IButtonController)ButtonOf(root, code)).SendClicked();
            return true;
        });

        /// <summary>
        /// Whether the user can tap that button: it is enabled and shown, with all that holds it.
        /// </summary>
        internal static bool CanTap(Element root, string code) => OnMain(() =>
        {
            var button = ButtonOf(root, code);
            Element shown = button;
            while (shown is VisualElement { IsVisible: true }) shown = shown.Parent;
            return shown is not VisualElement && button.IsEnabled;
        });

        internal static Button ButtonOf(Element root, string code)
        {
            var button = Find<Button>(root, b => b.CommandParameter as string == code);
            Assert.True(button != null, $"no button for '{code}'");
            return button;
        }

        internal static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            if (root is T t && match(t)) return t;
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                var found = Find(child, match);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Picks the dashboard's side-menu entry the match finds, as the user's tap on its row does.
        /// </summary>
        internal static void PickSideMenu(Activity dashboard, Func<Ellalia.Mobile.AppXF.Models.SideMenuModel, bool> match)
        {
            var page = (SlideOverKit.MenuContainerPage)PageOf(dashboard);
            var viewModel = (DashboardViewModel)page.BindingContext;
            WaitFor(() => viewModel.SideMenuList?.Exists(m => match(m)) == true);
            OnMain(() => Find<ListView>(page.SlideMenu, _ => true).SelectedItem = viewModel.SideMenuList.Find(m => match(m)));
        }

        /// <summary>
        /// The user leaves the entry field with that tag: it gains and then loses focus.
        /// </summary>
        internal static void Leave(Element root, string tag) => OnMain(() =>
        {
            var entry = Find<Ellalia.Mobile.AppXF.Controls.FloatingEntryLabel>(root, e => e.Tag == tag);
            entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            return entry;
        });
    }
}
