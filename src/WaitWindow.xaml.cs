/*
 * Plays a show animation on load, then polls CustomWait.IsClosWait once a second on thread-pool
 * threads. When the flag is true, it goes back to the UI thread to swap to the hide animation and
 * set tbPrompt. Both storyboards must exist in Resources under the keys used in Window_Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GarroRa
{
    public partial class WaitWindow : Window
    {
        private Storyboard showClockFaceStoryboard;
        private Storyboard hideClockFaceStoryboard;

        public WaitWindow()
        {
            InitializeComponent();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            showClockFaceStoryboard = (Storyboard)Resources["ShowClockFaceStoryboard"];
            hideClockFaceStoryboard = (Storyboard)Resources["HideClockFaceStoryboard"];
            showClockFaceStoryboard.Begin(this);
            StartClock();
        }

        private delegate void NoArgDelegate();

        private void StartClock()
        {
            NoArgDelegate fetcher = new NoArgDelegate(ContinueFetch);
            // Each round runs on a pool thread, so the one-second sleeps never block the UI.
            fetcher.BeginInvoke(null, null);
        }

        private void ContinueFetch()
        {
            System.Threading.Thread.Sleep(1000);
            if (!CustomWait.IsClosWait)
            {
                // start another round
                NoArgDelegate fetcher = new NoArgDelegate(ContinueFetch);
                fetcher.BeginInvoke(null, null);
            }
            else
            {
                // UI elements may only be touched on their own thread, so StopFetch is queued on
                // the dispatcher.
                grid1.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal
                    , new OneArgDelegate(StopFetch)
                    , "任务完成");
            }
        }

        private delegate void OneArgDelegate(string arg);

        private void StopFetch(string paramer)
        {
            showClockFaceStoryboard.Stop(this);
            hideClockFaceStoryboard.Begin(this);

            tbPrompt.Text = paramer;    //更改说明
        }

        private void HideClockFaceStoryboard_Completed(object sender, EventArgs e)
        {
            // This is the only Close call here, so the window stays open until this handler runs.
            Close();
        }
    }
}
