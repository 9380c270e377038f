using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Clients.NewPay.Enums;
using Clients.NewPay.Models;
using Awesome.Iiko.ViewSession.Helpers;
using Newtonsoft.Json;
using Plugin.NewPay.App.Extensions;
using Plugin.NewPay.App.Models;
using Plugin.NewPay.App.Processors.Handlers.NewPayHandlers;
using Plugin.NewPay.App.Processors.State;
using Plugin.NewPay.App.Wpf.Views;
using Plugin.Extension;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Log = Serilog.Log;

namespace Plugin.NewPay.App.Processors
{
    /// <summary>
    /// Класс внешнего процессинга оплат.
    /// </summary>
    public sealed class NewPayPaymentProcessor : MarshalByRefObject, IExternalPaymentProcessor
    {
        /// <summary>
        /// Ключ системы оплаты.
        /// </summary>
        public string PaymentSystemKey => Consts.NewPayTypeKey;

        /// <summary>
        /// Наименование системы оплаты.
        /// </summary>
        public string PaymentSystemName => Consts.NewPayTypeName;

        /// <summary>
        /// Регистрация системы оплаты NewPay.
        /// </summary>
        /// <returns></returns>
        public static IDisposable Register()
        {
            IDisposable registration = null;
            try
            {
                // The caller must dispose the returned registration to remove the payment system.
                // Null is returned on any failure, including a license restriction.
                registration = PluginContext.Operations.RegisterPaymentSystem(new NewPayPaymentProcessor(), false);
                Log.Information("{PaymentProcessorName} was registered.", nameof(NewPayPaymentProcessor));
            }
            catch (LicenseRestrictionException ex)
            {
                Log.Error(ex, "{PaymentProcessorName} wasn't registered.", nameof(NewPayPaymentProcessor));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }



            return registration;
        }

        /// <summary>
        /// Метод заставляет лог процессинга жить бесконечно долго, иначе он будет уничтожен сборщиком мусора (9-я минута активного соединения с доменом внешнего процессинга).
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null; // вечная жизнь
        }

        /// <summary>
        /// Показывает окно ввода данных о платеже (например, сканирование штрихкода дисконтной карты), при этом данные идут не в транзакцию проводки платежа, а только в промежуточную транзакцию попапа ввода (если он есть).
        /// </summary>
        /// <param name="orderId">Данные о пробиваемом заказе.</param>
        /// <param name="paymentTypeId">Данные о типе оплаты.</param>
        /// <param name="cashier">Данные о пользователе, для которого проводится загрузка данных по дисконтной карте.</param>
        /// <param name="printer">Данные принтера.</param>
        /// <param name="viewManager">Данные для вызова диалогов интерфейса.</param>
        /// <param name="context"></param>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                // Runs in the background so the guest popup can neither delay nor fail data
                // collection, and its errors are only logged. The popup is shown only when a
                // non-primary screen exists.
                Task.Run(() =>
                {
                    try
                    {
                        var second = ScreenHelper.GetScreen(item => !item.Primary);
                        if (second != null) PluginContext.ViewControllerSecond.ShowView(()=> BlackGuestPopupView.Generator());
                    }
                    catch (Exception e)
                    {
                        Log.Information("При попытке отобразить qr-code произошел сбой: {ExMessage}", e.Message);
                    }
                });

                var order = PluginContext.Operations.GetOrderById(orderId);

                if (order is null)
                {
                    return;
                }

                // Rejects a second payment of this type whose status is below Processed, so an
                // order never holds two pending NewPay items.
                if (order.Payments.Any(item => item.Type.Id == paymentTypeId && item.Status < PaymentItemStatus.Processed))
                    throw new PaymentActionFailedException("В заказе уже содержится не проведенный платеж данного типа.");
                // This is the amount still to pay. For example, ResultSum 1000 with 600 processed
                // leaves 400. Zero or less means the order is already covered.
                var dif = (order?.ResultSum ?? decimal.Zero) - (order?.ProcessedPaymentsSum ?? decimal.Zero);
                if (dif <= decimal.Zero)
                {
                    throw new PaymentActionFailedException("Заказ уже полностью покрыт платежами.");
                }

                var customDataContext = context.GetCustomData();
                var customData = customDataContext?.GetObjectFromJson<NewPayPaymentDataContext>();

                // When the context has no custom data, an unpaid record is stored so that Pay and
                // CanPaySilently have JSON to read.
                if (customData == null)
                {
                    customData = new NewPayPaymentDataContext
                    {
                        IsOffline = false,
                        IsPaid = false,
                        SaleToken = null
                    };

                    context.SetCustomData(customData.ToJson(Formatting.Indented));
                }

                // Data already marked offline or paid needs no more collection.
                if (customData.IsOffline)
                    return;
                if (customData.IsPaid)
                    return;
                Log.Information("Оплата NewPay добавлена из редактора оплаты или предоплаты");
            }
            catch (PaymentActionCancelledException) { throw; }
            catch (PaymentActionFailedException) { throw; }
            catch (Exception e)
            {
                // Any other error becomes a payment failure carrying its message. Cancel and
                // failure exceptions are rethrown unchanged, so iikoFront still sees a cashier's
                // cancel.
                Log.Error(e, e.Message);
                throw new PaymentActionFailedException(e.Message);
            }
        }

        /// <summary>
        /// Возвращает платеж.
        /// </summary>
        /// <param name="sum">Сумма возврата.</param>
        /// <param name="orderId">Данные об удаляемом из заказа платеже.</param>
        /// <param name="paymentTypeId">Данные о типе оплаты.</param>
        /// <param name="transactionId">Данные о цепочке платежей.</param>
        /// <param name="pointOfSale">Данные о точке продаж, в которой проводится возврат платежа.</param>
        /// <param name="cashier">Данные о пользователе, для которого проводится возврат платежа.</param>
        /// <param name="printer">Данные принтера.</param>
        /// <param name="viewManager">Данные для вызова диалогов интерфейса.</param>
        /// <param name="context"></param>
        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IViewManager viewManager,  IPaymentDataContext context)
        {
            ReturnResponse returnResponse = null;
            try
            {
                // A zero or negative return is logged and accepted without calling NewPay.
                if (sum <= decimal.Zero)
                {
                    Log.Warning("Обрабатывается возврат с нулевой суммой.");
                    return;
                }

                // The sale token stored by Pay identifies the sale to refund. ResultSum is set
                // here only for the log written after a successful return.
                var customData = JsonConvert.DeserializeObject<NewPayPaymentDataContext>(context.GetCustomData());
                customData.ResultSum = sum;

                returnResponse = PluginContext.PaymentClient.Return(customData.SaleToken);
                // A null response means NewPay could not be reached.
                if (returnResponse is null)
                {
                    throw new PaymentActionFailedException("Нет доступа к NewPay. Возврат средств неудается выполнить.");
                }
                if (returnResponse.Code != ResponseCode.Success)
                {
                    // An already refunded sale, or one NewPay does not find, counts as returned,
                    // so iikoFront can remove the payment. Only the statistics log is written.
                    if (returnResponse.CodeError == ResponseCodeError.TransactionRefund)
                    {
                        Log.Information("Операция уже в статусе возврата.");
                        // Logging errors are swallowed here so they cannot turn a completed return
                        // into a failure.
                        try
                        {
                            Log.Information("Cancel {HostTerminalId} {HostTerminalName} {SaleToken} {Tag}", PluginContext.Operations.GetHostTerminal().Id,
                                PluginContext.Operations.GetHostTerminal().Name, customData.SaleToken, "Cancel");
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Не удалось отправить статистический лог из-за ошибки: {ErrorMessage}", e.Message);
                        }

                        return;
                    }
                    else if (returnResponse.CodeError == ResponseCodeError.OrderNotFound)
                    {
                        Log.Information("Операция не найдена.");
                        try
                        {
                            Log.Information("Cancel {@HostTerminalId} {@HostTerminalName} {@SaleToken} {@Tag}", PluginContext.Operations.GetHostTerminal().Id,
                                PluginContext.Operations.GetHostTerminal().Name, customData.SaleToken, "Cancel");
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Не удалось отправить статистический лог из-за ошибки: {ErrorMessage}", e.Message);
                        }

                        return;
                    }
                    else
                    {
                        // Any other error code fails the return.
                        throw new PaymentActionFailedException("Нет доступа к NewPay. Возврат средств неудается выполнить.");
                    }
                }

                Log.Information("Возврат средств: {@NewPayPaymentDataContext}", customData);
            }
            catch (PaymentActionFailedException e)
            {
                // The response is logged as is. It stays null when the failure happened before
                // NewPay answered.
                Log.Error("Возврат средств неудается выполнить. {ErrorMessage}: {@NewPayReturnResponse}", e.Message, returnResponse);
                throw;
            }
            catch (Exception e)
            {
                // Other errors are rewrapped as a payment failure carrying their message.
                Log.Error(e, "Не удалось корректно провести операцию возврата средств из-за ошибки: {ErrorMessage}", e.Message);
                throw new PaymentActionFailedException(e.Message);
            }
        }

        /// <summary>
        /// Данный метод вызывается у одного процессора при добавлении оплаты с использованием другого процессора.
        /// </summary>
        /// <param name="order">Данные о заказе, в котором меняется способ оплаты.</param>
        /// <param name="paymentItem">Пейментайтем, который изначально добавлен в заказ с помощью другого процессора оплаты.</param>
        /// <param name="cashier">Данные о пользователе, для которого изменяется способ оплаты.</param>
        /// <param name="operationService">Сервис операций.</param>
        /// <param name="printer">Данные принтера.</param>
        /// <param name="viewManager">Данные для вызова диалогов интерфейса.</param>
        /// <param name="context"></param>
        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {

        }

        /// <summary>
        /// Проводит оплату в iiko, не давая при этом диалоговых кнопок интерфейса, атака терминал оплаты выбирает данные текущего заказа
        /// Метод позволяет автоматически провести оплату через другие ключ процессорами оплаты.
        /// </summary>
        /// <param name="sum">Сумма проводки платежа.</param>
        /// <param name="orderId">Данные заказа, в котором будет зафиксирован платеж (будет равен Null, если оплата проводится для нового заказа).</param>
        /// <param name="paymentTypeId">Данные о способе оплаты.</param>
        /// <param name="transactionId">Данные о создаваемой транзакции.</param>
        /// <param name="pointOfSale">Данные о точке продажи, где проводится оплата.</param>
        /// <param name="cashier">Данные о пользователе, для которого проводится оплата.</param>
        /// <param name="printer">Данные принтера.</param>
        /// <param name="context"></param>
        public void PaySilently(decimal sum, Guid orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            // Copies the current custom data into rollback data, as Pay does on exit. NewPay is
            // not called.
            context.SetRollbackData(context.GetCustomData());
        }

        /// <summary>
        /// Проводит оплату в iiko, давая пользователю использовать интерфейс плагина, создающий платеж.
        /// </summary>
        /// <param name="sum">Сумма проводки платежа.</param>
        /// <param name="order">Данные заказа, в котором будет зафиксирован платеж (будет равен Null, если оплата проводится для нового заказа).</param>
        /// <param name="paymentTypeId">Данные о способе оплаты.</param>
        /// <param name="transactionId">Данные о создаваемой транзакции.</param>
        /// <param name="pointOfSale">Данные о точке продажи, где проводится оплата.</param>
        /// <param name="cashier">Данные о пользователе, для которого проводится оплата.</param>
        /// <param name="operationService">Сервис операций.</param>
        /// <param name="printer">Данные принтера.</param>
        /// <param name="viewManager">Данные для вызова диалогов интерфейса.</param>
        /// <param name="context"></param>
        public void Pay(decimal sum, IOrder order, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                // A zero or negative sum is accepted without showing the popup.
                if (sum <= decimal.Zero)
                {
                    Log.Warning("Обрабатывается оплата с нулевой суммой. Оплаты в заказе {@Payments}", order.Payments);
                    return;
                }

                viewManager.ChangeProgressBarMessage("Пожалуйста, подождите");

                // The popup callbacks below modify this same object, and it is saved back in the
                // finally block.
                var data = JsonConvert.DeserializeObject<NewPayPaymentDataContext>(context.GetCustomData());
                
                // Set by the cancel callback, or by an error while the popup is shown.
                var cancel = false;
                try
                {
                    // Finish in the popup lets at most one of cancel, paid or manual paid run.
                    // Their effects are read after ShowView returns.
                    PluginContext.ViewController.ShowView(() => WaitPaymentPopupView.Generator(order, sum, pointOfSale,
                        operationService, viewManager,
                        () =>
                        {
                            cancel = true;
                        }, (price, saleToken) =>
                        {
                            // Automatic confirmation: NewPay reported the sale as paid.
                            data.IsPaid = true;
                            data.IsOffline = false;
                            data.SaleToken = saleToken;
                            data.ResultSum = sum;
                            context.SetInfoForReports("Подтверждена в автоматическом режиме", "Подтверждена в автоматическом режиме");
                            Log.Information("{@NewPayPaymentDataContext}", data);
                        }, (price, saleToken) =>
                        {
                            // The cashier's manual confirmation is stored as offline. The token is
                            // null if no sale had been published.
                            data.IsPaid = true;
                            data.IsOffline = true;
                            data.SaleToken = saleToken;
                            data.ResultSum = sum;
                            context.SetInfoForReports("Подтверждена в ручном режиме", "Подтверждена в ручном режиме");
                            Log.Information("{@NewPayPaymentDataContext}", data);
                        }));
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                    cancel = true;
                }
                finally
                {
                    // Saved even after an error or a cancel, so the context holds whatever the
                    // callbacks recorded.
                    context.SetCustomData(JsonConvert.SerializeObject(data));
                }


                // Cancel is checked first, so an error while showing the popup ends as a cancel,
                // not a failure.
                if (cancel)
                    throw new PaymentActionCancelledException();
                
                // The popup closed without any callback, for example through the window's close
                // button. Nothing was paid.
                if (!data.IsPaid)
                {
                    Log.Information("Был совершен не корректный выход из попапа оплаты NewPay");
                    throw new PaymentActionFailedException("Заказ не был оплачен.");
                }
            }
            catch (PaymentActionCancelledException) { throw; }
            catch (PaymentActionFailedException) { throw; }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                throw new PaymentActionFailedException("Не удалось провести оплату NewPay. Попробуйте повторно либо удалите тип оплаты из заказа.");
            }
            finally
            {
                // Runs on every exit, including the zero-sum return, so rollback data matches the
                // last stored custom data.
                context.SetRollbackData(context.GetCustomData());
            }
        }

        /// <summary>
        /// Определяет, может ли платеж быть проведен в тихом режиме.
        /// </summary>
        /// <param name="sum">Сумма проводки платежа.</param>
        /// <param name="orderId">Данные заказа, в котором будет зафиксирован платеж (будет равен Null, если оплата проводится для нового заказа.</param>
        /// <param name="paymentTypeId">Данные о способе оплаты.</param>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            try
            {
                // Silent payment is allowed only when the data is already marked paid. Parse
                // errors are logged and rethrown.
                var customData = JsonConvert.DeserializeObject<NewPayPaymentDataContext>(context.GetCustomData());

                //Попытка совершить неоднократную оплату в одном чеке
                if (customData.IsPaid)
                {
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                throw;
            }

        }

        /// <summary>
        /// Вызывается при автомагическом удвении платежа.
        /// </summary>
        /// <param name="sum">Сумма возврата.</param>
        /// <param name="orderId">Данные об удаляемом из заказа платеже.</param>
        /// <param name="paymentTypeId">Данные о типе оплаты.</param>
        /// <param name="transactionId">Данные о цепочке платежей.</param>
        /// <param name="pointOfSale">Данные о точке продаж, в которой проводится возврат платежа.</param>
        /// <param name="cashier">Данные о пользователе, для которого проводится возврат платежа.</param>
        /// <param name="printer">Данные принтера.</param>
        /// <param name="context"></param>
        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {

        }

        /// <summary>
        /// Производит возврат платежа при снятии кассовой смены.
        /// </summary>
        /// <param name="sum">Сумма возврата.</param>
        /// <param name="paymentTypeId">Данные о типе оплаты.</param>
        /// <param name="pointOfSale">Данные о точке продаж, в которой производится возврат платежа.</param>
        /// <param name="cashier">Данные о пользователе, для которого производится возврат платежа.</param>
        /// <param name="printer">Данные принтера.</param>
        /// <param name="viewManager">Данные для вызова диалогов интерфейса.</param>
        public void ReturnPaymentWithoutOrder(decimal sum, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {

        }

        /// <summary>
        /// Данный метод отвечает за возможность редактирования предварительных платежей добавленных через плагин.
        /// </summary>
        /// <param name="order">Данные о заказе, в когором производятся действия с платежом.</param>
        /// <param name="paymentItem">Оплата с которой производятся действия.</param>
        /// <param name="cashier">Данные о пользователе, для которого производятся действия с платежом.</param>
        /// <param name="operationService">Сервис операций.</param>
        /// <param name="printer">Данные принтера.</param>
        /// <param name="viewManager">Данные для вызова диалогов интерфейса.</param>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Editing of preliminary payments is always allowed.
            return true;
        }

        /// <summary>
        /// Экстренно отменяет платеж.
        /// </summary>
        /// <param name="sum">Данные о количестве платежа.</param>
        /// <param name="orderId">Если null, значит экстренная отмена системной транзакции, которая проводилась при закрытии заказов на второй стадии.</param>
        /// <param name="paymentTypeId">Данные о способе оплаты.</param>
        /// <param name="transactionId">Данные о цепочке платежей.</param>
        /// <param name="pointOfSale">Данные о точке продажи, в которой аннулируется платеж.</param>
        /// <param name="cashier">Данные о пользователе, для которого аннулируется платеж.</param>
        /// <param name="printer">Данные принтера.</param>
        /// <param name="viewManager">Данные для вызова диалогов интерфейса.</param>
        /// <param name="context">Данные для добычи сохраненных данных процессора в скрытой ветви и настоящей ветви.</param>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {

        }

    }
}
