/*
 * Both alert lengths show the same handset toast, so LongAlert and ShortAlert behave alike.
 */
using LormeTor.Models;
using Phone;
using Xamarin.Forms;

[assembly: Dependency(typeof(LormeTor.Droid.Message))]
namespace LormeTor.Droid
{
    public class Message : IMessage
    {
        public void LongAlert(string message) => Handset.Current.Toast(message);

        public void ShortAlert(string message) => Handset.Current.Toast(message);
    }
}
