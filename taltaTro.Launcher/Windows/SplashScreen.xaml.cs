/*
 * Starts the splash window fully transparent and, once it has loaded, fades it in with a Windows
 * Forms timer that raises opacity by 0.05 every 20 ms.
 */
using System.Windows;
using System.Windows.Forms;

namespace taltaTro.Launcher.Windows
{
    public partial class SplashScreen
    {
        /// <summary>
        /// Next opacity value to apply, advanced by each tick.
        /// </summary>
        double _opacity;

        public SplashScreen()
        {
            Opacity = 0;

            InitializeComponent();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            FadeIn();
        }

        private void FadeIn()
        {         
            var faderTimer = new Timer {Enabled = true, Interval = 20};

            faderTimer.Tick += (_, __) =>
            {
                // Checked before applying, so the tick that reaches 1 still sets the final value
                // and then stops the timer, after roughly 20 ticks or about 0.4 s.
                if (_opacity >= 1)
                    faderTimer.Enabled = false;

                Opacity = _opacity;
                _opacity += 0.05;
            };
        }
    }
}
