/*
 * This is the Android implementation of IAppControl, registered with DependencyService for shared
 * code. Quitting goes to the Forms application and sharing goes to the handset. Each gethandler
 * call returns a new default HttpClientHandler.
 */
using System.Net.Http;
using LormeTor.Models;
using Phone;
using Xamarin.Forms;

[assembly: Dependency(typeof(LormeTor.Droid.AppControl))]
namespace LormeTor.Droid
{
    public class AppControl : IAppControl
    {
        public void CloseApplication() => Application.Current.Quit();

        public void Share(byte[] image) => Handset.Current.Share(image);

        // The stand-in phone has no fingerprint reader and grants every permission.
        public void finger()
        {
        }

        public void RequestCameraPermission()
        {
        }

        public void RequestSMSPermission()
        {
        }

        public HttpClientHandler gethandler() => new HttpClientHandler();
    }
}
