/*
 * Shows a generated WPF window modally on its own STA thread, on the primary screen or on a
 * non-primary one. The calling thread blocks until the window closes.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using Awesome.Iiko.ViewSession.Helpers;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// Показ окон плагина поверх iikoFront
    /// </summary>
    public interface IViewSession
    {
        /// <summary>
        /// Показать окно генератора модально в своём STA-потоке; возвращается после закрытия окна
        /// </summary>
        void ShowView(Func<object> generator);
    }

    public class ViewSession : IViewSession
    {
        private readonly bool _primary;

        /// <param name="primary">Основной экран, иначе второй</param>
        public ViewSession(bool primary)
        {
            _primary = primary;
        }

        public void ShowView(Func<object> generator)
        {
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    Show(generator);
                }
                catch (Exception e)
                {
                    // The exception is captured here so it can be rethrown on the caller's thread
                    // with its original stack trace.
                    error = ExceptionDispatchInfo.Capture(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            error?.Throw();
        }

        private void Show(Func<object> generator)
        {
            var window = (Window)generator();
            // With primary false and only one monitor, no screen matches and the window keeps its
            // own startup location.
            var screen = ScreenHelper.GetScreen(item => item.Primary == _primary);
            if (screen != null)
            {
                // Only the top-left corner moves to the screen's working area; a window that
                // maximizes itself, such as the guest popup, then fills that screen.
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = screen.WorkingArea.Left;
                window.Top = screen.WorkingArea.Top;
            }
            window.ShowDialog();
        }
    }
}
