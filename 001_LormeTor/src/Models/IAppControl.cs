/*
 * Declares platform services; gethandler supplies the HttpClientHandler that every WSHandler
 * request is built on.
 */
using System.Net.Http;

namespace LormeTor.Models
{
    public interface IAppControl
    {
        void CloseApplication();
        void Share(byte[] image);
        void finger();
        void RequestCameraPermission();
        void RequestSMSPermission();
        HttpClientHandler gethandler();
    }
}
