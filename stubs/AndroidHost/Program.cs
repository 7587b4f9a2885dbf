// Stand-in for the Android phone (not served here): starts the app and prints the first screen.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main()
        {
            try
            {
                var activity = Phone.Start(TimeSpan.FromSeconds(60));
                var page = Phone.PageOf(activity);
                Console.WriteLine($"Activity:  {activity.GetType().FullName}");
                Console.WriteLine($"Page:      {page?.GetType().FullName}");
                Console.WriteLine($"ViewModel: {page?.BindingContext?.GetType().FullName}");
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"The app did not start: {e.GetBaseException()}");
                return 1;
            }
        }
    }
}
