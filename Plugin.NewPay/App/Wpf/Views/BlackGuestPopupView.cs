/*
 * Borderless, maximized black window for the guest screen. It mirrors the current NewPay sale as a
 * QR code and closes itself when RxWindowStatus yields false.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Plugin.NewPay.App.Helpers;
using Plugin.NewPay.App.Processors.State;

namespace Plugin.NewPay.App.Wpf.Views
{
    /// <summary>
    /// Попап гостя на втором экране: чёрный фон и QR-код текущей продажи
    /// </summary>
    public sealed class BlackGuestPopupView : Window
    {
        public static Window Generator()
        {
            return new BlackGuestPopupView();
        }

        private BlackGuestPopupView()
        {
            Background = Brushes.Black;
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            ShowInTaskbar = false;
            var qr = new Image { Width = 400, Height = 400 };
            Content = qr;

            // BehaviorSubject replays the current sale on subscribe, so a window opened
            // mid-payment shows the code at once. Updates come from the polling thread, hence the
            // BeginInvoke onto this window's dispatcher.
            var subscriptions = new CompositeDisposable(
                PaymentState.Sale.Subscribe(sale => Dispatcher.BeginInvoke(new Action(() => qr.Source = QrCode.Create(sale?.QrLink)))),
                RxWindowStatus.ChangeStateSubject.Where(state => !state).Subscribe(state => Dispatcher.BeginInvoke(new Action(Close))));
            Closed += (sender, args) => subscriptions.Dispose();
        }
    }
}
