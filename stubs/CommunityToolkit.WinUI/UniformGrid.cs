// Replacement for the Windows Community Toolkit 7 UniformGrid (CommunityToolkit.WinUI.UI.Controls):
// a panel that lays its visible children out in equal cells. Only the members the program uses.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;

namespace CommunityToolkit.WinUI.UI.Controls
{
    public class UniformGrid : Panel
    {
        public static readonly DependencyProperty RowsProperty = Register(nameof(Rows), typeof(int), 0);
        public static readonly DependencyProperty ColumnsProperty = Register(nameof(Columns), typeof(int), 0);
        public static readonly DependencyProperty ColumnSpacingProperty = Register(nameof(ColumnSpacing), typeof(double), 0.0);
        public static readonly DependencyProperty RowSpacingProperty = Register(nameof(RowSpacing), typeof(double), 0.0);

        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(UniformGrid),
                new PropertyMetadata(defaultValue, (d, e) => ((UniformGrid)d).InvalidateMeasure()));
        }

        public int Rows { get => (int)GetValue(RowsProperty); set => SetValue(RowsProperty, value); }
        public int Columns { get => (int)GetValue(ColumnsProperty); set => SetValue(ColumnsProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }

        /// <summary>
        /// Rows and columns as set, or else the smallest square-ish grid that holds the visible
        /// children.
        /// </summary>
        private (int rows, int columns) Dimensions(int count)
        {
            // With neither Rows nor Columns set, 5 children give 3 columns by 2 rows here, where
            // the toolkit lays out a square of ceil(sqrt(5)) = 3 by 3.
            int columns = Columns > 0 ? Columns : Rows > 0 ? (int)Math.Ceiling(count / (double)Rows) : (int)Math.Ceiling(Math.Sqrt(count));
            columns = Math.Max(1, columns);
            int rows = Rows > 0 ? Rows : Math.Max(1, (int)Math.Ceiling(count / (double)columns));
            return (rows, columns);
        }

        private List<UIElement> Visible() => Children.Where(c => c.Visibility == Visibility.Visible).ToList();

        private Size Cell(Size available, int rows, int columns)
        {
            double width = (available.Width - ColumnSpacing * (columns - 1)) / columns;
            double height = (available.Height - RowSpacing * (rows - 1)) / rows;
            return new Size(Math.Max(0, width), Math.Max(0, height));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            List<UIElement> children = Visible();
            var (rows, columns) = Dimensions(children.Count);
            Size cell = Cell(availableSize, rows, columns);
            double maxWidth = 0, maxHeight = 0;
            foreach (UIElement child in children)
            {
                child.Measure(cell);
                maxWidth = Math.Max(maxWidth, child.DesiredSize.Width);
                maxHeight = Math.Max(maxHeight, child.DesiredSize.Height);
            }
            return new Size(maxWidth * columns + ColumnSpacing * (columns - 1), maxHeight * rows + RowSpacing * (rows - 1));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            List<UIElement> children = Visible();
            var (rows, columns) = Dimensions(children.Count);
            Size cell = Cell(finalSize, rows, columns);
            int position = 0;
            // Children fill the cells in order; Grid.Row, Grid.Column and their spans, which the
            // toolkit honours as fixed cells, are ignored here.
            foreach (UIElement child in children)
            {
                int row = position / columns;
                int column = position % columns;
                child.Arrange(new Rect(column * (cell.Width + ColumnSpacing), row * (cell.Height + RowSpacing), cell.Width, cell.Height));
                position++;
            }
            return finalSize;
        }
    }
}
