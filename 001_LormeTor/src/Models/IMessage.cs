/*
 * Declares two alert methods, a long one and a short one, for showing a message.
 */
namespace LormeTor.Models
{
    public interface IMessage
    {
        void LongAlert(string message);

        void ShortAlert(string message);

    }
}
