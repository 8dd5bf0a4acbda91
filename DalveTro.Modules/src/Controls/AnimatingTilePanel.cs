using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DalveTro.Modules.Controls
{
    /// <summary>
    /// Lays tiles out left to right in rows, and slides a tile to its new place when the tiles before it change.
    /// </summary>
    public class AnimatingTilePanel : Panel
    {
        /// <summary>
        /// How long a moved tile takes to reach its new place.
        /// </summary>
        private static readonly Duration SlideDuration = new Duration(TimeSpan.FromMilliseconds(250));
        /// <summary>
        /// Each child's last arranged position, used to detect moves; children no longer present
        /// are pruned after every arrange.
        /// </summary>
        private readonly Dictionary<UIElement, Point> _positions = new Dictionary<UIElement, Point>();

        protected override Size MeasureOverride(Size availableSize)
        {
            var rowWidth = 0.0;
            var rowHeight = 0.0;
            var width = 0.0;
            var height = 0.0;
            foreach (UIElement child in InternalChildren)
            {
                // The height is unbounded so each tile reports its natural height.
                child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
                var size = child.DesiredSize;
                // The rowWidth > 0 guard places a tile wider than the panel alone on its own row
                // instead of leaving an empty row. With a width of 300 and tiles 120 wide, the
                // rows hold 240 and 120.
                if (rowWidth > 0 && rowWidth + size.Width > availableSize.Width)
                {
                    height += rowHeight;
                    rowWidth = rowHeight = 0;
                }
                rowWidth += size.Width;
                rowHeight = Math.Max(rowHeight, size.Height);
                width = Math.Max(width, rowWidth);
            }
            // The last row is never added inside the loop. With no children the size is 0 x 0.
            return new Size(width, height + rowHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var x = 0.0;
            var y = 0.0;
            var rowHeight = 0.0;
            var placed = new HashSet<UIElement>();
            foreach (UIElement child in InternalChildren)
            {
                var size = child.DesiredSize;
                // This must use the same wrap rule as MeasureOverride, or the arranged height
                // differs from the measured one.
                if (x > 0 && x + size.Width > finalSize.Width)
                {
                    y += rowHeight;
                    x = rowHeight = 0;
                }
                var position = new Point(x, y);
                child.Arrange(new Rect(position, size));
                Slide(child, position);
                placed.Add(child);
                x += size.Width;
                rowHeight = Math.Max(rowHeight, size.Height);
            }
            // The keys are copied first because removing from a Dictionary while enumerating it
            // throws.
            foreach (var gone in new List<UIElement>(_positions.Keys))
                if (!placed.Contains(gone))
                    _positions.Remove(gone);
            return finalSize;
        }

        /// <summary>
        /// A tile that moved starts where it was and slides to its new place; a new tile just appears.
        /// </summary>
        private void Slide(UIElement child, Point position)
        {
            Point previous;
            // An unchanged position gives no animation, and a tile with no entry yet is new.
            var moved = _positions.TryGetValue(child, out previous) && previous != position;
            _positions[child] = position;
            if (!moved)
                return;
            // The tile is first drawn at its old spot. For example, previous (100, 0) and new (0,
            // 50) start the offset at (100, -50).
            var transform = new TranslateTransform(previous.X - position.X, previous.Y - position.Y);
            // This replaces any running transform, so a tile caught mid-slide restarts from its
            // previous arranged slot, not from where it is drawn.
            child.RenderTransform = transform;
            // Only the target is given, so each animation starts from the current offset.
            transform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(0, SlideDuration));
            transform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(0, SlideDuration));
        }
    }
}
