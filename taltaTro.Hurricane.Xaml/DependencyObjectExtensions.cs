namespace taltaTro.Hurricane.Xaml
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using taltaTro.Hurricane.InterOp.Devices.Mouse;

    /// <summary>
    /// Visual tree helpers for drag and drop.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Gets the topmost element of the visual under the mouse cursor, or null.
        /// </summary>
        public static DependencyObject GetHittingDependencyObject(this Visual visual)
        {
            HitTestResult result = VisualTreeHelper.HitTest(visual, MouseInputs.GetMousePosition(visual));
            return result == null ? null : result.VisualHit;
        }

        /// <summary>
        /// Gets the object itself or its nearest ancestor of type T, or null.
        /// </summary>
        public static T TryFindTheControl<T>(this DependencyObject dependencyObject) where T : DependencyObject
        {
            DependencyObject current = dependencyObject;
            while (current != null && !(current is T))
            {
                current = current.GetParent();
            }
            return current as T;
        }

        /// <summary>
        /// Gets the visual parent, or the logical one of an object outside the visual tree; null at
        /// the root.
        /// </summary>
        public static DependencyObject GetParent(this DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                return null;
            }
            if (dependencyObject is Visual || dependencyObject is Visual3D)
            {
                return VisualTreeHelper.GetParent(dependencyObject);
            }
            return LogicalTreeHelper.GetParent(dependencyObject);
        }
    }
}
