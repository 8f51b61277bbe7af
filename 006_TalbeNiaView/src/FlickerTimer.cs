/*
 * Drives a shared blink state: a Windows Forms timer flips a flag every 700 ms and raises
 * FlickerToggled with the new value, so subscribers alternate between highlighted and normal.
 */
using System;
using System.Windows.Forms;
using TalbeNia.Shared;


namespace TalbeNia.View
{
    public static class FlickerTimer
    {
        private static Timer _timer = new Timer();
        private static bool _isHightLight = false;

        public static event EventHandler<BoolEventArgs> FlickerToggled;

        public static void Start()
        {
            _timer.Interval = 700;
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();
        }

        public static void Stop()
        {
            _timer.Stop();
            _timer.Tick -= new EventHandler(_timer_Tick);
            // Resets without raising the event, so the first tick after the next Start reports
            // true.
            _isHightLight = false;
        }

        private static void _timer_Tick(object sender, EventArgs e)
        {
            _isHightLight = !_isHightLight;
            if (FlickerToggled != null)
            {
                FlickerToggled.Invoke(null, new BoolEventArgs(_isHightLight));
            }
        }
    }
}
