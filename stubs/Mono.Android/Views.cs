// Stand-in for Mono.Android (not served here): the window and the widget members the app names (LinkerPleaseInclude); nothing is drawn.
using System;
using Android.Graphics.Drawables;

#pragma warning disable 67 // widget events: no user taps a native widget here

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View();
    }

    public class View : Java.Lang.Object
    {
        public event EventHandler Click;
        public event EventHandler FocusChange;

        public Drawable Background { get; set; }
        public string ContentDescription { get; set; }
        public float Alpha { get; set; } = 1f;
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public event EventHandler TextChanged;
        public event EventHandler EditorAction;

        /// <summary>
        /// Setting Text raises no TextChanged in this stub, unlike Android, where any change of the
        /// text, even one made in code, raises it.
        /// </summary>
        public string Text { get; set; }
        public string Hint { get; set; }
    }

    public class EditText : TextView
    {
    }

    public class CheckedTextView : TextView
    {
    }

    public class Button : TextView
    {
    }

    public class CompoundButton : Button
    {
        public event EventHandler CheckedChange;

        public bool Checked { get; set; }
    }

    public class CheckBox : CompoundButton
    {
    }

    public class Switch : CompoundButton
    {
    }

    public class ToggleButton : CompoundButton
    {
    }

    public class SeekBar : Android.Views.View
    {
        public event EventHandler ProgressChanged;

        public int Progress { get; set; }
    }
}
