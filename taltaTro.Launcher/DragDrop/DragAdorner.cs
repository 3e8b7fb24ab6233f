using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace taltaTro.Launcher.DragDrop
{
    /// <summary>
    /// Draws the dragged item's brush over the adorned ListView at the offsets of the mouse.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly Size _size;
        private readonly Brush _brush;
        private double _left;
        private double _top;

        public DragAdorner(UIElement adornedElement, Size size, Brush brush)
            : base(adornedElement)
        {
            _size = size;
            _brush = brush;
            // The adorner must not catch the drop meant for the ListView below it.
            IsHitTestVisible = false;
        }

        public void SetOffsets(double left, double top)
        {
            _left = left;
            _top = top;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(_brush, null, new Rect(new Point(_left, _top), _size));
        }
    }
}
