namespace taltaTro.Hurricane.Xaml
{
    using System.Windows;
    using taltaTro.Hurricane.InterOp.Devices.Mouse;

    public static class UiHelper
    {
        /// <summary>
        /// Tells from the system's cursor position, which stays right during a drag operation,
        /// whether the mouse is over the element's bounds.
        /// </summary>
        public static bool IsMouseOver(FrameworkElement element)
        {
            Point position = MouseInputs.GetMousePosition(element);
            return position.X >= 0 && position.Y >= 0 && position.X < element.ActualWidth && position.Y < element.ActualHeight;
        }
    }
}
