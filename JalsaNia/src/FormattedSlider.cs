using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JalsaNia
{
    /// <summary>
    /// A Slider whose automatic tool tip shows AutoToolTipFormat (a composite format of the
    /// value, or a ready text such as the playing position) instead of the bare number.
    /// </summary>
    public class FormattedSlider : Slider
    {
        private ToolTip autoToolTip;

        public string AutoToolTipFormat { get; set; }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            FormatAutoToolTipContent();
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            FormatAutoToolTipContent();
        }

        private void FormatAutoToolTipContent()
        {
            if (autoToolTip == null)
            {
                // Slider keeps the tool tip it shows while dragging in a private field.
                autoToolTip = typeof(Slider).GetField("_autoToolTip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this) as ToolTip;
            }
            if (autoToolTip != null && !string.IsNullOrEmpty(AutoToolTipFormat))
            {
                autoToolTip.Content = string.Format(AutoToolTipFormat, autoToolTip.Content);
            }
        }
    }
}
