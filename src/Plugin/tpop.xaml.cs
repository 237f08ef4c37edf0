/*
 * Shows a small toast window in the bottom-right corner of the desktop work area and closes it on
 * its own. The constructor defers positioning until the window has been laid out, and sets up a
 * 4-second timer that starts only when Show is called. The toast also closes when its image is
 * clicked, or when an animation completes while the pointer is not over it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace Plugin {

    public partial class tpop : Window {
        DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// The parameterless constructor loads the XAML and schedules positioning; every other
        /// constructor chains to it.
        /// </summary>
        public tpop() {
            InitializeComponent();

            // Runs at ApplicationIdle so that ActualWidth and ActualHeight hold measured sizes and
            // the window has a PresentationSource.
            Dispatcher.BeginInvoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() => {
                    Rect desktopWorkingArea = SystemParameters.WorkArea;
                    // The window's device-to-DIP matrix, used to express the work-area corner in
                    // the units that Left and Top expect.
                    Matrix dpifactor = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                    Point corner = dpifactor.Transform(new Point(desktopWorkingArea.Right, desktopWorkingArea.Bottom));
                    this.Left = corner.X - this.ActualWidth;
                    this.Top = corner.Y - this.ActualHeight;
                }));

            timer.Interval = TimeSpan.FromSeconds(4);
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the named text elements exist
        /// before they are assigned.
        /// </summary>
        public tpop(string baslikmetni, string icerikmetni) : this() {
            baslik.Text = baslikmetni;
            icerik.Text = icerikmetni;
        }

        /// <summary>
        /// Background and BorderBrush paint the toast's box; the window around it stays
        /// transparent.
        /// </summary>
        public new Brush Background {
            get { return kutu.Background; }
            set { kutu.Background = value; }
        }

        public new Brush BorderBrush {
            get { return kutu.BorderBrush; }
            set { kutu.BorderBrush = value; }
        }

        /// <summary>
        /// The brush of the title and the text, inherited from the window's Foreground.
        /// </summary>
        public Brush FontColor {
            get { return Foreground; }
            set { Foreground = value; }
        }

        /// <summary>
        /// Hides Window.Show rather than overriding it, so a call made through a Window-typed
        /// reference does not start the close timer.
        /// </summary>
        public new void Show() {
            base.Show();

            timer.Start();
        }

        /// <summary>
        /// Stopping the timer first keeps it from ticking again.
        /// </summary>
        void timer_Tick(object sender, EventArgs e) {
            timer.Stop();
            this.Close();
        }

        private void ImageMouseUp(object sender, MouseButtonEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Hovering over the toast keeps it open when the animation finishes, but the timer can
        /// still close it.
        /// </summary>
        private void DoubleAnimationCompleted(object sender, EventArgs e) {

            if (this.IsMouseOver == false)
                this.Close();
        }
    }
}
