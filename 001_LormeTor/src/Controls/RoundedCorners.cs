/*
 * Lists which corners of a control are rounded: none, left, right or all.
 */
namespace LormeTor.Controls
{
    public enum RoundedCorners
    {
        None,
        Left,
        Right,
        All
    };
}
