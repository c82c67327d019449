// Stand-in for the Xam.Plugins.Clipboard package (not served here): the phone's clipboard,
// handing the text on to the served TextCopy package (xsel on an X display).
namespace Plugin.Clipboard
{
    public class Clipboard
    {
        public void SetText(string text) => TextCopy.ClipboardService.SetText(text);
    }

    public static class CrossClipboard
    {
        public static Clipboard Current { get; } = new Clipboard();
    }
}
