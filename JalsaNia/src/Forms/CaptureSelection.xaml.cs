/*
 * Lets the user move and resize a rectangle on a canvas with the mouse, and reports its position
 * and size to listeners. Mouse down uses SetHitType to find which part of RecodBorderSizeObject is
 * under the pointer, picks a cursor and starts a drag. Mouse move applies the pointer's offset to
 * the edges chosen by that hit type, keeps the rectangle on the primary screen and above 250 in
 * each dimension, and raises the static XYPosition and HWPosition events. Mouse up ends the drag.
 * _mouseHitType, _lastPoint and _dragInProgress carry the drag state between these handlers, and
 * Loaded reports the starting position and size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalsaNia.Forms
{
    using System.ComponentModel;
    using System.Windows.Input;

    public partial class CaptureSelection : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for RectPoint; it is written through the property so that PropertyChanged
        /// fires.
        /// </summary>
        private Point _point;
        /// <summary>
        /// True from a mouse down that hit the rectangle until the next mouse up; while false,
        /// mouse moves only update the cursor.
        /// </summary>
        private bool _dragInProgress;
        /// <summary>
        /// Canvas position of the pointer at the last accepted drag step; each move measures its
        /// offset from here.
        /// </summary>
        private Point _lastPoint;
        
        /// <summary>
        /// Part of the rectangle under the pointer, set on mouse down and on moves without a drag;
        /// mouse move uses it to choose which edges change.
        /// </summary>
        private HitType _mouseHitType = HitType.None;

        public CaptureSelection()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Top-left corner after the last accepted drag step; setting it raises PropertyChanged,
        /// while AreaWidth and AreaHeight do not.
        /// </summary>
        public Point RectPoint
        {
            get { return this._point; }
            private set
            {
                this._point = value;
                this.OnPropertyChanged("RectPoint");
            }
        }

        public double AreaWidth { get; private set; }

        public double AreaHeight { get; private set; }

        /// <summary>
        /// Primary screen size, read once when the window is created; mouse move keeps the
        /// rectangle within these bounds.
        /// </summary>
        private readonly double _screenWidth = SystemParameters.PrimaryScreenWidth;
        private readonly double _screenHeight = SystemParameters.PrimaryScreenHeight;

        /// <summary>
        /// Reports the starting place as the rectangle's offset from CanvasMain's origin, less
        /// _lastPoint, which is assigned only in canvas1_MouseDown. Height is passed first and
        /// width second, the same order mouse move uses for HWPositionEvent.
        /// </summary>
        private void mainw_Loaded(object sender, RoutedEventArgs e)
        {
            Point relativeLocation = this.RecodBorderSizeObject.TransformToAncestor(this.CanvasMain)
                .Transform(new Point(0, 0));

            var x = (relativeLocation.X - this._lastPoint.X);
            var y = (relativeLocation.Y - this._lastPoint.Y);

            XYPositionEvent(x, y);
            HWPositionEvent(this.RecodBorderSizeObject.ActualHeight, this.RecodBorderSizeObject.ActualWidth);
        }

        // Return a HitType value to indicate what is at the point.
        private HitType SetHitType(Point point)
        {
            // Example: left 100, top 50 and size 300 give right 400 and bottom 350. Then (105, 55)
            // is within 10 of both left and top, giving UL; (250, 345) is 5 from the bottom,
            // giving B; (250, 200) gives Body. Points exactly on the border count as inside
            // because the tests are strict.
            double left = Canvas.GetLeft(this.RecodBorderSizeObject);
            double top = Canvas.GetTop(this.RecodBorderSizeObject);
            double right = left + this.RecodBorderSizeObject.Width;
            double bottom = top + this.RecodBorderSizeObject.Height;
            if (point.X < left) return HitType.None;
            if (point.X > right) return HitType.None;
            if (point.Y < top) return HitType.None;
            if (point.Y > bottom) return HitType.None;

            // Width of the edge band. Corners take priority over plain sides because the left and
            // right branches test top and bottom first.
            const double Boundary = 10;
            if (point.X - left < Boundary)
            {
                // Left edge.
                if (point.Y - top < Boundary) return HitType.UL;
                if (bottom - point.Y < Boundary) return HitType.LL;
                return HitType.L;
            }
            if (right - point.X < Boundary)
            {
                // Right edge.
                if (point.Y - top < Boundary) return HitType.UR;
                if (bottom - point.Y < Boundary) return HitType.LR;
                return HitType.R;
            }
            if (point.Y - top < Boundary) return HitType.T;
            if (bottom - point.Y < Boundary) return HitType.B;
            return HitType.Body;
        }

        /// <summary>
        /// Set a mouse cursor appropriate for the current hit type.
        /// </summary>
        private void SetMouseCursor()
        {
            // See what cursor we should display.
            Cursor desired_cursor = Cursors.Arrow;
            // Opposite corners share a diagonal resize cursor, and opposite sides share a straight
            // one.
            switch (this._mouseHitType)
            {
                case HitType.None:
                    desired_cursor = Cursors.Arrow;
                    break;
                case HitType.Body:
                    desired_cursor = Cursors.ScrollAll;
                    break;
                case HitType.UL:
                case HitType.LR:
                    desired_cursor = Cursors.SizeNWSE;
                    break;
                case HitType.LL:
                case HitType.UR:
                    desired_cursor = Cursors.SizeNESW;
                    break;
                case HitType.T:
                case HitType.B:
                    desired_cursor = Cursors.SizeNS;
                    break;
                case HitType.L:
                case HitType.R:
                    desired_cursor = Cursors.SizeWE;
                    break;
            }

            // Display the desired cursor.
            if (this.Cursor != desired_cursor) this.Cursor = desired_cursor;
        }

        private void canvas1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps moves and the release coming to the canvas even when the pointer
            // leaves it. A Transparent brush, unlike a null background, makes the empty canvas
            // area hit-testable.
            if (Mouse.Capture(this.CanvasMain))
            {
                this.CanvasMain.Background = Brushes.Transparent;
            }

            // When the point misses the rectangle, the handler returns without starting a drag,
            // but the capture taken above stays until mouse up.
            this._mouseHitType = this.SetHitType(Mouse.GetPosition(this.CanvasMain));
            this.SetMouseCursor();

            // See what we're dragging.
            if (this._mouseHitType == HitType.None) return;

            // Start the drag.
            this._lastPoint = Mouse.GetPosition(this.CanvasMain);
            this._dragInProgress = true;
        }
        /// <summary>
        /// Handler shape shared by both static events; HWPosition passes height in the first
        /// parameter and width in the second.
        /// </summary>
        public delegate void IntAvailableEventHandler(double X, double Y);
        /// <summary>
        /// Delegate fields behind the events. Because they are static, they are shared by every
        /// CaptureSelection instance, and handlers stay attached until they are removed.
        /// </summary>
        static IntAvailableEventHandler XYPositionEvent;
        static IntAvailableEventHandler HWPositionEvent;
        public static event IntAvailableEventHandler XYPosition
        {
            add
            {
                // Lock-free add: combine with a snapshot, then CompareExchange the result in. If
                // another thread changed the field meanwhile, the returned value differs from the
                // snapshot and the loop retries with the newer list.
                IntAvailableEventHandler handler = XYPositionEvent;
                IntAvailableEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    IntAvailableEventHandler newhandler = (IntAvailableEventHandler)System.Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref XYPositionEvent, newhandler, newHandler);
                }
                while (handler != newHandler);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that is not in
                // the list leaves the list unchanged.
                IntAvailableEventHandler handler = XYPositionEvent;
                IntAvailableEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    IntAvailableEventHandler newhandler = (IntAvailableEventHandler)System.Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref XYPositionEvent, newhandler, newHandler);
                }
                while (handler != newHandler);
            }
        }
        public static event IntAvailableEventHandler HWPosition
        {
            add
            {
                // Same compare-exchange loop as XYPosition, applied to HWPositionEvent.
                IntAvailableEventHandler handler = HWPositionEvent;
                IntAvailableEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    IntAvailableEventHandler newhandler = (IntAvailableEventHandler)System.Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref HWPositionEvent, newhandler, newHandler);
                }
                while (handler != newHandler);
            }
            remove
            {
                IntAvailableEventHandler handler = HWPositionEvent;
                IntAvailableEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    IntAvailableEventHandler newhandler = (IntAvailableEventHandler)System.Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref HWPositionEvent, newhandler, newHandler);
                }
                while (handler != newHandler);
            }
        }
        private void canvas1_MouseMove(object sender, MouseEventArgs e)
        {
            // If we're not dragging, just display the correct cursor.
            if (!this._dragInProgress)
            {
                this._mouseHitType = this.SetHitType(Mouse.GetPosition(this.CanvasMain));
                this.SetMouseCursor();
                return;
            }
            // See how much the mouse has moved.
            Point point = Mouse.GetPosition(this.CanvasMain);
            // The offset is measured from the last accepted point, not from the previous event. A
            // rejected step leaves _lastPoint unchanged, so its movement carries into the next
            // event.
            double offsetX = point.X - this._lastPoint.X;
            double offsetY = point.Y - this._lastPoint.Y;

            // Get the rectangle's current position.
            double x = Canvas.GetLeft(this.RecodBorderSizeObject);
            double y = Canvas.GetTop(this.RecodBorderSizeObject);
            double width = this.RecodBorderSizeObject.Width;
            double height = this.RecodBorderSizeObject.Height;
            // Clamping works on the position before this move's offset. For example, with a screen
            // width of 1920, x of 1800 and width of 300, the sum 2100 is at least 1920, so x
            // becomes 1620. A step that pushes past an edge is pulled back on the following move.
            if (x <= 0)
            {
                x = 0;
            }
            if (y <= 0)
            {
                y = 0;
            }
            if (width > _screenWidth)
            {
                width = _screenWidth;
                
            }
            if (height > _screenHeight)
            {
                height = _screenHeight;
            }
            if (x + width >= _screenWidth)
            {
                x -= (x + width) - _screenWidth;
            }
            if (y + height >= _screenHeight)
            {
                y -= (y + height) - _screenHeight;
            }

            // Update the rectangle.
            switch (this._mouseHitType)
            {
                case HitType.Body:
                    x += offsetX;
                    y += offsetY;
                    break;
                case HitType.UL:
                    x += offsetX;
                    y += offsetY;
                    width -= offsetX;
                    height -= offsetY;
                    break;
                case HitType.UR:
                    y += offsetY;
                    width += offsetX;
                    height -= offsetY;
                    break;
                case HitType.LR:
                    width += offsetX;
                    height += offsetY;
                    break;
                case HitType.LL:
                    x += offsetX;
                    width -= offsetX;
                    height += offsetY;
                    break;
                case HitType.L:
                    x += offsetX;
                    width -= offsetX;
                    break;
                case HitType.R:
                    width += offsetX;
                    break;
                case HitType.B:
                    height += offsetY;
                    break;
                case HitType.T:
                    y += offsetY;
                    height -= offsetY;
                    break;
            }

            // A step that leaves either dimension at 250 or less is dropped entirely, so the
            // rectangle never shrinks that far, and neither its position, the properties nor the
            // events change.
            if (width > 250 && height > 250)
            {
                // Don't use negative width or height.
                Canvas.SetLeft(this.RecodBorderSizeObject, x);
                Canvas.SetTop(this.RecodBorderSizeObject, y);
                this.RecodBorderSizeObject.Width = width;
                this.RecodBorderSizeObject.Height = height;

                // RectPoint notifies bindings; AreaWidth and AreaHeight are only readable
                // afterwards.
                this.RectPoint = new Point(x, y);
                this.AreaWidth = width;
                this.AreaHeight = height;
                // Start a new drag from this point.
                this._lastPoint = point;
                // Listeners get the area as it is shown, so a rejected step tells them nothing.
                XYPositionEvent(x, y);
                HWPositionEvent(height, width);
            }
        }

        private void canvas1_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only ends the drag; the hit type stays until the next move or mouse down recomputes
            // it.
            this._dragInProgress = false;
            // The capture taken at mouse down ends with the drag.
            Mouse.Capture(null);
        }
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not just this window.
            Application.Current.Shutdown();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local first means an unsubscribe between the null check and the call
            // cannot leave a null handler to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Regions SetHitType can report: None outside the rectangle, Body for its interior, and
        /// the others for corners and sides within 10 units of the border.
        /// </summary>
        private enum HitType
        {
            None,
            Body,
            UL,
            UR,
            LR,
            LL,
            L,
            R,
            T,
            B,
        };
    }
}
