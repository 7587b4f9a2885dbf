using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.Controls
{
    /// <summary>
    /// An Entry with a label (Title, shown as its placeholder) and a Tag the views read in their
    /// Unfocused handler to know which field to validate.
    /// </summary>
    public class FloatingEntryLabel : Entry
    {
        public static readonly BindableProperty TagProperty =
            BindableProperty.Create(nameof(Tag), typeof(string), typeof(FloatingEntryLabel));

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(FloatingEntryLabel),
                propertyChanged: (b, o, n) => ((FloatingEntryLabel)b).Placeholder = (string)n);

        public string Tag
        {
            get => (string)GetValue(TagProperty);
            set => SetValue(TagProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}
