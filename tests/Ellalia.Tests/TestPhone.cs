using System;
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

        internal static Activity Start()
        {
            AppStartTests.UseDataFolder();
            Environment.SetEnvironmentVariable("ELLALIA_SERVER", Server.HttpUrl);
            Environment.SetEnvironmentVariable("ELLALIA_SIGNIN", new Uri(Server.HttpsUrl).Authority);
            return Phone.Start(Timeout);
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
            return WaitForTop<DashboardActivity>();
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
        /// Taps the first button of the page whose command parameter is the given code.
        /// </summary>
        internal static void Tap(Element root, string code)
        {
            OnMain(() =>
            {
                var button = Find<Button>(root, b => b.CommandParameter as string == code);
                Assert.True(button != null, $"no button for '{code}'");
                button.Command.Execute(button.CommandParameter);
                return true;
            });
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
    }
}
