/*
 * Pushes one empty CompositeDisposable onto the caller's subscription stack and does nothing else.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin.NewPay.App.Workers {
    public static class Workers
    {
        /// <summary>
        /// Инициализация подписок вокеров
        /// </summary>
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new CompositeDisposable());
        }
    }
}
