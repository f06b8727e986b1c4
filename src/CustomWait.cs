/*
 * Shows a WaitWindow on its own background STA thread with a separate dispatcher loop, so the
 * window stays responsive while the caller's thread is busy. StartWait clears the static
 * IsClosWait flag and starts that thread, and CloseWait only sets the flag back. When the window
 * closes, the object given to StartWait comes back through CloseThreadEvent.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
namespace GarroRa
{
    class CustomWait
    {
        /// <summary>
        /// Static, so every instance shares this one flag.
        /// </summary>
        public static bool IsClosWait = true;
        private Thread waitThread;
        public event CloseThreadHandler CloseThreadEvent;
        public CustomWait()
        {

        }
        public void StartWait(object paramer)
        {
            IsClosWait = false;
            waitThread = new Thread(StartThreadPoint); // 创建一个线程  
            waitThread.Name = "WaitThread"; // 线程名  
            // WPF windows need an STA thread.
            waitThread.SetApartmentState(ApartmentState.STA);
            waitThread.IsBackground = true;
            waitThread.Start(paramer); // 线程开始  
        }

        public void CloseWait()
        {
            IsClosWait = true;
        }
        private void StartThreadPoint(object paramer)
        {
            WaitWindow waitdlg = new WaitWindow();
            waitdlg.ShowInTaskbar = false;
            waitdlg.Closed += (s, e) => waitdlg_Closed(s, new CustomEventArgs(paramer));
            waitdlg.Show();
            // Blocks here, pumping messages for this thread's window.
            Dispatcher.Run();

        }
        void waitdlg_Closed(object sender, EventArgs e)
        {
            CustomEventArgs cstmeventargs = e as CustomEventArgs;
            if (CloseThreadEvent != null)
            {
                // Raised on the wait thread, not the caller's.
                CloseThreadEvent(cstmeventargs.Paramer);
            }

        }
    }
    public class CustomEventArgs : EventArgs
    {
        public CustomEventArgs(object _paramer)
        {
            this.Paramer = _paramer;
        }
        public object Paramer { get; set; }
    }
}
