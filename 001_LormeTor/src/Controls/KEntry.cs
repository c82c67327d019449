using Xamarin.Forms;

namespace LormeTor.Controls
{
    /// <summary>
    /// The app's text entry; the platform draws it without its own underline.
    /// </summary>
    public class KEntry : Entry
    {
    }
}
