/*
 * Turns the whole virtual screen into a drawing board. The public Refresh methods store colour,
 * size and tool, and each then calls ApplyMode, which sets the InkCanvas editing mode and stroke
 * attributes. Freehand ink and stroke erasing are left to the InkCanvas itself. Shapes and text
 * boxes are added as canvas children by the preview mouse handlers: a press creates the shape and
 * captures the mouse, moves reshape it from the fixed start point, and the release finishes it.
 * Clear empties both the ink strokes and the child elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using tordeno.Model;

namespace tordeno.View
{
    /// <summary>
    /// 画板：铺满屏幕的透明窗体，工具由 FloatRectWindow 选择
    /// </summary>
    public partial class DrawWindow : Window
    {
        /// <summary>
        /// Together with isHighlighter, this decides the InkCanvas editing mode in ApplyMode and
        /// which branch the mouse-down handler takes.
        /// </summary>
        private EditingMode currentMode = EditingMode.ink;
        private bool isHighlighter = false;
        private Color currentColor = Colors.Red;
        /// <summary>
        /// Besides the stroke width, this sets the text font size and the arrowhead length: size 4
        /// gives a 20-point font and an 18-unit head.
        /// </summary>
        private int currentSize = 2;

        /// <summary>
        /// 正在拖动绘制的图形及其起点
        /// </summary>
        private Shape drawingShape;
        /// <summary>
        /// Stays fixed for the whole drag, so every move rebuilds the shape from the same anchor.
        /// </summary>
        private Point startPoint;

        public DrawWindow()
        {
            // Must run before ApplyMode, because ApplyMode uses inkCanvas, which is created from
            // the XAML here.
            InitializeComponent();
            // The board covers every screen. Its background is almost, but not fully, transparent,
            // so it still takes the mouse while the desktop shows through.
            this.Left = SystemParameters.VirtualScreenLeft;
            this.Top = SystemParameters.VirtualScreenTop;
            this.Width = SystemParameters.VirtualScreenWidth;
            this.Height = SystemParameters.VirtualScreenHeight;
            // Applies the field defaults (red pen, size 2), so the canvas draws correctly before
            // any Refresh call.
            ApplyMode();
        }

        /// <summary>
        /// 画笔颜色
        /// </summary>
        public void RefreshColor(Color color)
        {
            currentColor = color;
            ApplyMode();
        }

        /// <summary>
        /// 画笔大小（2 细，4 中，8 粗）
        /// </summary>
        public void RefreshSize(int size)
        {
            currentSize = size;
            ApplyMode();
        }

        /// <summary>
        /// 画笔模式：0 画笔，1 荧光笔，2 直线，3 箭头，4 矩形，5 椭圆，6 文字，7 橡皮擦
        /// </summary>
        public void RefreshMode(int mode)
        {
            // Cleared first so that only mode 1 leaves the highlighter on; picking any other tool
            // after the highlighter turns it off.
            isHighlighter = false;
            // A value outside 0–7 matches no case, so currentMode is unchanged, but the
            // highlighter flag is already cleared, so a highlighter becomes a plain pen.
            switch (mode)
            {
                case 0:
                    currentMode = EditingMode.ink;
                    break;
                case 1:
                    currentMode = EditingMode.ink;
                    isHighlighter = true;
                    break;
                case 2:
                    currentMode = EditingMode.line;
                    break;
                case 3:
                    currentMode = EditingMode.arrow;
                    break;
                case 4:
                    currentMode = EditingMode.square;
                    break;
                case 5:
                    currentMode = EditingMode.ellipse;
                    break;
                case 6:
                    currentMode = EditingMode.text;
                    break;
                case 7:
                    currentMode = EditingMode.erase;
                    break;
            }
            ApplyMode();
        }

        /// <summary>
        /// 清空画板
        /// </summary>
        public void Clear()
        {
            // Ink lives in Strokes while shapes and text boxes live in Children, so both
            // collections must be emptied.
            inkCanvas.Strokes.Clear();
            inkCanvas.Children.Clear();
        }

        private void ApplyMode()
        {
            // Freehand pen and highlighter are ink strokes, the eraser removes whole strokes, and
            // the shapes and text are drawn by the mouse handlers below.
            if (currentMode == EditingMode.ink)
            {
                inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            }
            else if (currentMode == EditingMode.erase)
            {
                inkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
            }
            else
            {
                // None stops the canvas from collecting strokes, so the mouse handlers alone
                // handle shapes and text.
                inkCanvas.EditingMode = InkCanvasEditingMode.None;
            }

            // A highlighter stroke is four times as wide as the pen of the same size.
            double width = isHighlighter ? currentSize * 4 : currentSize;
            // Rebuilt for every mode but only used by new ink strokes; for example, size 8 with
            // the highlighter gives a width of 32.
            inkCanvas.DefaultDrawingAttributes = new DrawingAttributes()
            {
                Color = currentColor,
                Width = width,
                Height = width,
                IsHighlighter = isHighlighter,
                FitToCurve = true
            };
        }

        private void inkCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Canvas-relative, which is the same coordinate space InkCanvas.SetLeft and SetTop use
            // below.
            Point point = e.GetPosition(inkCanvas);
            switch (currentMode)
            {
                case EditingMode.erase:
                    // Ink strokes are erased by the canvas itself; a click on a shape or a text box
                    // removes that element.
                    UIElement element = GetCanvasChild(e.OriginalSource as DependencyObject);
                    // When no child element was hit, the event stays unhandled, so the canvas's
                    // own EraseByStroke can remove ink under the pointer.
                    if (element != null)
                    {
                        inkCanvas.Children.Remove(element);
                        // Marking the preview event handled also marks the bubbling press, so the
                        // canvas does no stroke erasing on this click.
                        e.Handled = true;
                    }
                    break;
                case EditingMode.text:
                    // A click inside an existing text box edits it instead of adding another one.
                    if (GetCanvasChild(e.OriginalSource as DependencyObject) is TextBox)
                        return;
                    // The font grows with the pen size: 12 + 2×2 = 16 for size 2, and 28 for size
                    // 8.
                    TextBox textBox = new TextBox()
                    {
                        Foreground = new SolidColorBrush(currentColor),
                        Background = Brushes.Transparent,
                        BorderBrush = new SolidColorBrush(currentColor),
                        FontSize = 12 + currentSize * 2,
                        MinWidth = 60,
                        AcceptsReturn = true
                    };
                    InkCanvas.SetLeft(textBox, point.X);
                    InkCanvas.SetTop(textBox, point.Y);
                    inkCanvas.Children.Add(textBox);
                    // Focus is requested once the new box has loaded, so typing goes straight into
                    // it.
                    textBox.Loaded += (s, a) => textBox.Focus();
                    e.Handled = true;
                    break;
                case EditingMode.line:
                case EditingMode.arrow:
                case EditingMode.square:
                case EditingMode.ellipse:
                    startPoint = point;
                    if (currentMode == EditingMode.square)
                        drawingShape = new Rectangle();
                    else if (currentMode == EditingMode.ellipse)
                        drawingShape = new Ellipse();
                    else
                        drawingShape = new Polyline();
                    drawingShape.Stroke = new SolidColorBrush(currentColor);
                    drawingShape.StrokeThickness = currentSize;
                    // Sized and placed before it is added, so the shape appears at the click point
                    // rather than at the canvas origin.
                    UpdateShape(point);
                    inkCanvas.Children.Add(drawingShape);
                    // With the mouse captured, move and release events keep coming even off the
                    // canvas, so the drag is always finished and drawingShape reset.
                    inkCanvas.CaptureMouse();
                    e.Handled = true;
                    break;
            }
        }

        private void inkCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // drawingShape is non-null only between the press and release of a shape drag; other
            // modes fall through.
            if (drawingShape != null)
            {
                UpdateShape(e.GetPosition(inkCanvas));
            }
        }

        private void inkCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (drawingShape != null)
            {
                UpdateShape(e.GetPosition(inkCanvas));
                // Clearing it ends the drag; the finished shape stays in Children, where the
                // eraser can later remove it.
                drawingShape = null;
                inkCanvas.ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 按起点和当前点更新正在绘制的图形
        /// </summary>
        private void UpdateShape(Point endPoint)
        {
            if (drawingShape is Polyline polyline)
            {
                // A new collection is built on each call, replacing the whole point list instead
                // of appending to it.
                PointCollection points = new PointCollection() { startPoint, endPoint };
                if (currentMode == EditingMode.arrow)
                {
                    // The head is two strokes back from the tip at 30 degrees either side of the
                    // line, longer for a thicker pen.
                    double angle = Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X);
                    double length = 10 + currentSize * 2;
                    points.Add(new Point(endPoint.X - length * Math.Cos(angle - Math.PI / 6), endPoint.Y - length * Math.Sin(angle - Math.PI / 6)));
                    // The tip is repeated so one path runs start, tip, first barb, tip, second
                    // barb.
                    points.Add(endPoint);
                    points.Add(new Point(endPoint.X - length * Math.Cos(angle + Math.PI / 6), endPoint.Y - length * Math.Sin(angle + Math.PI / 6)));
                }
                polyline.Points = points;
            }
            else
            {
                // Width and height cannot be negative, so the box starts at the smaller corner:
                // dragging from (100,100) to (40,70) gives left 40, top 70, width 60, height 30.
                InkCanvas.SetLeft(drawingShape, Math.Min(startPoint.X, endPoint.X));
                InkCanvas.SetTop(drawingShape, Math.Min(startPoint.Y, endPoint.Y));
                drawingShape.Width = Math.Abs(endPoint.X - startPoint.X);
                drawingShape.Height = Math.Abs(endPoint.Y - startPoint.Y);
            }
        }

        /// <summary>
        /// 找到被点击元素所在的画板子元素（图形或文本框）
        /// </summary>
        private UIElement GetCanvasChild(DependencyObject source)
        {
            // The walk stops at the canvas itself or at the tree root, and returns null when no
            // direct child of the canvas lies on the path.
            while (source != null && source != inkCanvas)
            {
                UIElement element = source as UIElement;
                if (element != null && inkCanvas.Children.Contains(element))
                    return element;
                // Nodes that are not Visual have no visual parent, so the walk uses their logical
                // parent to keep climbing.
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            return null;
        }
    }
}
