/*
 * Adds two bindable properties, Corners and InnerBackground, to a Xamarin.Forms Frame so styles
 * and bindings can set them. The class only stores the values, and drawing is left to whatever
 * renderer reads them.
 */
using Xamarin.Forms;

namespace LormeTor.Controls
{
    /// <summary>
    /// A frame whose chosen corners are rounded, filled with InnerBackground.
    /// </summary>
    public class AdvancedFrame : Frame
    {
        /// <summary>
        /// The default is RoundedCorners.None, so a frame that never sets Corners has no corner
        /// picked.
        /// </summary>
        public static readonly BindableProperty CornersProperty =
            BindableProperty.Create(nameof(Corners), typeof(RoundedCorners), typeof(AdvancedFrame), RoundedCorners.None);

        public static readonly BindableProperty InnerBackgroundProperty =
            BindableProperty.Create(nameof(InnerBackground), typeof(Color), typeof(AdvancedFrame), Color.Default);

        public RoundedCorners Corners
        {
            get => (RoundedCorners)GetValue(CornersProperty);
            set => SetValue(CornersProperty, value);
        }

        public Color InnerBackground
        {
            get => (Color)GetValue(InnerBackgroundProperty);
            set => SetValue(InnerBackgroundProperty, value);
        }
    }
}
