/*
 * Names the stages of a touch: pressed, moved, released or cancelled.
 */
namespace OblaDor.Maui.Views;

public enum TouchActionType
{
    Pressed,
    Moved,
    Released,
    Cancelled
}
