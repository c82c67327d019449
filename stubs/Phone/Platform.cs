// Stand-in for Xamarin.Forms' Android platform: the platform services that Forms asks the
// device for (main thread, timers, sizes, opening an address, quitting), the screen's size and
// the system resources.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// Answers Xamarin.Forms with fixed values where the Android platform asks the device: the
    /// light theme, a table of font sizes, the default color for every name, a 100 by 20 native
    /// size for every view, a 1080 by 1920 screen at scale 3, and app storage that throws.
    /// </summary>
    class PlatformServices : IPlatformServices
    {
        readonly Handset phone;

        public PlatformServices(Handset phone) => this.phone = phone;

        public bool IsInvokeRequired => !phone.OnUiThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public void BeginInvokeOnMainThread(Action action) => phone.Post(action);

        public Ticker CreateTicker() => new PhoneTicker(phone);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: case NamedSize.Header: return 20;
                case NamedSize.Title: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("the stand-in phone keeps no app storage");

        public void OpenUriAction(Uri uri) => phone.OpenUri(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => phone.StartTimer(interval, callback);

        public void QuitApplication() => phone.Close();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    class PhoneTicker : Ticker
    {
        readonly Handset phone;
        Timer timer;

        public PhoneTicker(Handset phone) => this.phone = phone;

        protected override void EnableTimer() => timer = new Timer(_ => phone.Post(() => SendSignals()), null, 0, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    class ScreenInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
