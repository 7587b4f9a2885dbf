// Stand-in for Stormlion.PhotoBrowser (not served here): the full-screen photo viewer; each Show records the photos the user sees.
using System;
using System.Collections.Generic;

namespace Stormlion.PhotoBrowser
{
    public class Photo
    {
        public string URL { get; set; }
        public string Title { get; set; }
    }

    public class PhotoBrowser
    {
        // The photos of every Show, in order, as they were when shown.
        public static List<List<Photo>> Shown { get; } = new List<List<Photo>>();

        public List<Photo> Photos { get; set; }
        public Action<int> ActionButtonPressed { get; set; }
        public bool EnableGrid { get; set; }

        public void Show()
        {
            lock (Shown)
                Shown.Add(new List<Photo>(Photos ?? new List<Photo>()));
        }
    }
}
