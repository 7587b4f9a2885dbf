// Stand-in for the Android support libraries (not served here): support activities and fragments.
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        // Called as the hosting activity resumes or pauses while the fragment is shown.
        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Dictionary<int, Fragment> _byContainer = new Dictionary<int, Fragment>();

        internal bool Resumed;

        internal FragmentManager()
        {
        }

        // The fragments shown, one per container.
        public IList<Fragment> Fragments
        {
            get
            {
                lock (_byContainer)
                    return _byContainer.Values.ToList();
            }
        }

        public Fragment FindFragmentById(int id)
        {
            lock (_byContainer)
                return _byContainer.TryGetValue(id, out var fragment) ? fragment : null;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void Put(int containerViewId, Fragment fragment)
        {
            Fragment old;
            lock (_byContainer)
            {
                _byContainer.TryGetValue(containerViewId, out old);
                _byContainer[containerViewId] = fragment;
            }
            if (Resumed && old != fragment)
            {
                old?.OnPause();
                fragment.OnResume();
            }
        }

        internal void SetResumed(bool resumed)
        {
            Resumed = resumed;
            foreach (var fragment in Fragments)
            {
                if (resumed)
                    fragment.OnResume();
                else
                    fragment.OnPause();
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<KeyValuePair<int, Fragment>> _replacements = new List<KeyValuePair<int, Fragment>>();

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _replacements.Add(new KeyValuePair<int, Fragment>(containerViewId, fragment));
            return this;
        }

        /// <summary>
        /// Replacements take effect at once, and the result is always 0. In the support library,
        /// Commit schedules the transaction to run later on the main thread, and it returns a
        /// negative number unless the transaction was added to the back stack.
        /// </summary>
        public int Commit()
        {
            foreach (var replacement in _replacements)
                _manager.Put(replacement.Key, replacement.Value);
            return 0;
        }
    }

    public class FragmentActivity : Activity
    {
        public FragmentManager SupportFragmentManager { get; } = new FragmentManager();

        protected override void OnResume()
        {
            base.OnResume();
            SupportFragmentManager.SetResumed(true);
        }

        protected override void OnPause()
        {
            SupportFragmentManager.SetResumed(false);
            base.OnPause();
        }
    }

    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);

        // The phone explains a permission again once the user has denied it.
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => Host.IsDenied(permission);
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Android.Content.Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
    }
}

namespace Android.Support.Design.Widget
{
    // Imported by the app without a member used: one type so the import resolves.
    public class Snackbar : Java.Lang.Object
    {
    }
}
