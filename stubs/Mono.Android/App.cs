// Stand-in for Mono.Android (not served here): Application, Activity and AlertDialog.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    public class Application : Context
    {
        private static Application _current;

        public Application()
        {
            _current = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer)
            : this()
        {
        }

        public static Context Context => _current;

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        // What the phone shows and what its user and settings answer; read and set by the host
        // and tests.

        // The app's activities, bottom first (a copy).
        public static IReadOnlyList<Activity> ActivityStack => Host.Stack;

        public static Activity TopActivity => Host.Top;

        // Permissions the user denies; every other permission is granted.
        public static ISet<string> DeniedPermissions { get; } = new HashSet<string>();

        // Intents that no activity of the app takes (browser, settings screen, e-mail), in order.
        public static List<Intent> ExternalIntents { get; } = new List<Intent>();

        // Web addresses opened in the browser or a Custom Tab, in order.
        public static List<string> BrowserUrls { get; } = new List<string>();

        // When true the user closes the browser on the sign-in page instead of signing in.
        public static bool BrowserCancels { get; set; }
    }

    public class Activity : Context
    {
        internal enum Stage
        {
            None,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed
        }

        internal Stage State;

        public override Context ApplicationContext => Application.Context;
        public virtual Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public string Title { get; set; }
        public Window Window { get; } = new Window();

        // The layout given to SetContentView (0 until then).
        public int ContentLayoutId { get; private set; }

        // Not kept once another activity starts on top of it.
        internal bool NoHistory;

        public virtual void SetContentView(int layoutResID)
        {
            ContentLayoutId = layoutResID;
        }

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Host.Post(() => Host.Finish(this));
        }

        // The system permission dialog: the activity pauses, the user answers, it resumes.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Host.Post(() =>
            {
                if (State == Stage.Destroyed)
                    return;
                var results = Array.ConvertAll(permissions, p => CheckSelfPermission(p));
                Covered(() => OnRequestPermissionsResult(requestCode, permissions, results));
            });
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed() => Finish();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        // Lifecycle steps the host drives, each run only from the state it follows.
        internal void DoCreate()
        {
            OnCreate(null);
            if (IsFinishing)
                return;
            OnStart();
            State = Stage.Started;
        }

        internal void DoResume()
        {
            if (State == Stage.Stopped)
            {
                OnRestart();
                OnStart();
                State = Stage.Started;
            }
            if (State == Stage.Started || State == Stage.Paused)
            {
                OnResume();
                State = Stage.Resumed;
            }
        }

        internal void DoPause()
        {
            if (State == Stage.Resumed)
            {
                OnPause();
                State = Stage.Paused;
            }
        }

        internal void DoStop()
        {
            DoPause();
            if (State == Stage.Started || State == Stage.Paused)
            {
                OnStop();
                State = Stage.Stopped;
            }
        }

        internal void DoDestroy()
        {
            DoStop();
            if (State != Stage.Destroyed)
            {
                OnDestroy();
                State = Stage.Destroyed;
            }
        }

        internal void DoNewIntent(Intent intent) => OnNewIntent(intent);

        // A result from a system screen shown over this activity (e.g. the turn-on-location prompt).
        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => Covered(() => OnActivityResult(requestCode, resultCode, data));

        // Runs what a system dialog over the activity does: paused before, resumed after if on top.
        private void Covered(Action answer)
        {
            var onTop = this == Host.Top;
            if (onTop)
                DoPause();
            answer();
            if (onTop && this == Host.Top)
                DoResume();
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public virtual void Show()
        {
        }
    }

    public class AlertDialog : Dialog
    {
        private EventHandler<DialogClickEventArgs> _positive;
        private EventHandler<DialogClickEventArgs> _negative;

        // Dialogs shown, in order.
        public static List<AlertDialog> Shown { get; } = new List<AlertDialog>();

        // The button the user presses on each dialog.
        public static DialogButtonType Answer { get; set; } = DialogButtonType.Positive;

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string PositiveButton { get; private set; }
        public string NegativeButton { get; private set; }

        public override void Show()
        {
            lock (Shown)
                Shown.Add(this);
            var answer = Answer;
            Host.Post(() =>
            {
                var handler = answer == DialogButtonType.Positive ? _positive : answer == DialogButtonType.Negative ? _negative : null;
                handler?.Invoke(this, new DialogClickEventArgs((int)answer));
            });
        }

        public class Builder
        {
            private readonly AlertDialog _dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.PositiveButton = text;
                _dialog._positive = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.NegativeButton = text;
                _dialog._negative = handler;
                return this;
            }

            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }
}
