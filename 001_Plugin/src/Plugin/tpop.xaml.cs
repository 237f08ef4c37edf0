namespace Plugin
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    public partial class tpop : Window
    {
        DispatcherTimer timer = new DispatcherTimer();

        public tpop ()
        {
            // Positioning is deferred to ApplicationIdle because ActualWidth, ActualHeight and the
            // PresentationSource are only available after the window has been shown and laid out.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
              {
                  var workingArea    = SystemParameters.WorkArea;
                  // The work-area corner is converted from device pixels to DIPs so Left and Top
                  // line up with the corner under display scaling.
                  var transformToDIP = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                  var corner = transformToDIP.Transform(new Point(workingArea.Right, workingArea.Bottom));

                  this.Left = corner.X - this.ActualWidth;
                  this.Top  = corner.Y - this.ActualHeight;
              }));

            // Four seconds matches the end of the load fade, which starts after 3 s and lasts 1 s.
            timer.Interval = TimeSpan.FromSeconds(4);
            timer.Tick += timer_Tick;
        }

        /// <summary>
        /// This hides Window.Show rather than overriding it, so the timer starts only when Show is
        /// called through a tpop reference.
        /// </summary>
        public new void Show ()
        {
            base.Show();
            timer.Start();
        }

        private void timer_Tick (object sender, EventArgs e)
        {
            timer.Stop();
            this.Close();
        }

        private void ImageMouseUp (object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }

        private void DoubleAnimationCompleted (object sender, EventArgs e)
        {
            if (!IsMouseOver)
            {
                Close();
            }
        }
    }
}
