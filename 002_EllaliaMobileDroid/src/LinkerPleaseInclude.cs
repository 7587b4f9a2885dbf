/*
 * Subscribes to events and reads and writes properties on Android widgets, Activity and binding
 * interfaces. This gives those members direct references in code, so a linker that strips
 * unreferenced members keeps them for reflection-based data binding. Only the members each body
 * names matter here.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using Android.Webkit;
using Android.Widget;
using MvvmCross.IoC;

namespace Ellalia.Mobile.Droid
{
    public class LinkerPleaseInclude
    {
        public void Include(Button button)
        {
            // Interpolating a property into itself reads it and then writes it, which references
            // both its getter and its setter.
            button.Click += delegate { button.Text = $"{button.Text}"; };
        }

        public void Include(EditText editText)
        {
            editText.EditorAction += delegate { editText.ContentDescription = $"{editText.ContentDescription}"; };
            // Hint is referenced outside the handlers, so its getter and setter are kept as well.
            editText.Hint = $"{editText.Hint}";
            editText.FocusChange += (sender, e) => { editText.ContentDescription = $"{editText.ContentDescription}"; };
        }

        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (sender, args) => { checkBox.Checked = !checkBox.Checked; };
        }

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += (sender, args) => { @switch.Checked = !@switch.Checked; };
        }

        public void Include(ToggleButton toggle)
        {
            toggle.CheckedChange += (sender, args) => { toggle.Checked = !toggle.Checked; };
        }

        public void Include(Android.Views.View view)
        {
            view.Click += delegate { view.ContentDescription = $"{view.ContentDescription}"; };
            // Adding zero references both accessors of Alpha while leaving its value the same.
            view.Alpha = view.Alpha + 0f;
        }

        public void Include(TextView text)
        {
            text.TextChanged += (sender, args) => { text.Text = $"{text.Text}"; };
            text.Hint = $"{text.Hint}";
        }

        public void Include(CheckedTextView text)
        {
            text.TextChanged += (sender, args) => { text.Text = $"{text.Text}"; };
            text.Hint = $"{text.Hint}";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) => { cb.Checked = !cb.Checked; };
        }

        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) => { sb.Progress = sb.Progress + 1; };
        }

        public void Include(Activity act)
        {
            act.Title = $"{act.Title}";
        }

        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) =>
            {
                // Reading each property of the event arguments keeps those getters too.
                var test = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
            };
        }


        public void Include(ICommand command)
        {
            // This references CanExecuteChanged, CanExecute and Execute in one place.
            command.CanExecuteChanged += (s, e) =>
            {
                if (command.CanExecute(null))
                    command.Execute(null);
            };
        }

        public void Include(MvxPropertyInjector injector)
        {
            // This is a direct call to the parameterless constructor, so it stays available.
            injector = new MvxPropertyInjector();
        }

        public void Include(INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) =>
            {
                var test = e.PropertyName;
            };
        }
    }
}
