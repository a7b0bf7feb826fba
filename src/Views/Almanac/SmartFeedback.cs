using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace BrimerelFisher.Xcalibur.HomePage.Views.Almanac
{
    /// <summary>
    /// The log of the activity window: read-only text, each piece in its own colour, kept scrolled
    /// to the end. It may be written from any thread; the text is added on the UI thread, in order.
    /// </summary>
    internal class SmartFeedback : RichTextBox
    {
        private readonly Paragraph _paragraph = new Paragraph();

        public SmartFeedback()
        {
            IsReadOnly = true;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Document = new FlowDocument(_paragraph);
        }

        /// <summary>
        /// Adds <paramref name="text"/> at the end of the log in <paramref name="color"/>.
        /// </summary>
        public void Text(string text, Color color)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _paragraph.Inlines.Add(new Run(text) { Foreground = new SolidColorBrush(color) });
                ScrollToEnd();
            }));
        }

        /// <summary>
        /// Empties the log.
        /// </summary>
        public void Clear()
        {
            Dispatcher.BeginInvoke(new Action(() => _paragraph.Inlines.Clear()));
        }
    }
}
