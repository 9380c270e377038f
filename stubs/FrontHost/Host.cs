// Стенд iikoFront: сервисы хоста для плагина и команды кассира со стандартного ввода.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Plugin.NewPay;
using Plugin.NewPay.App.Models;
using Plugin.NewPay.App.Processors;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Api = Resto.Front.Api.PluginContext;

namespace FrontHost
{
    public sealed class Host : IOperationService, INotificationService, IPluginIntegrationService, ILog, IViewManager,
        ICredentials, IUser, IPointOfSale, IReceiptPrinter
    {
        private readonly TextWriter _output;
        private readonly string _configs;
        private readonly Subject<IOrder> _navigating = new Subject<IOrder>();
        private readonly List<Action<IViewManager>> _buttons = new List<Action<IViewManager>>();
        private readonly Named _restaurant = new Named("Ресторан");
        private readonly Named _terminal = new Named("Касса 1");
        private readonly Named _newPay = new Named("NewPay");
        private readonly IPaymentType[] _paymentTypes;
        private readonly IExternalPaymentProcessor _processor = new NewPayPaymentProcessor();
        private readonly IFrontPlugin _plugin;
        private Order _order = new Order(0);
        private PaymentContext _context = new PaymentContext();

        public Host(TextWriter output, string configs)
        {
            _output = TextWriter.Synchronized(output);
            _configs = configs;
            _paymentTypes = new IPaymentType[] { new Named("Наличные"), _newPay };
            Api.Log = this;
            Api.Operations = this;
            Api.Notifications = this;
            Api.Integration = this;
            _plugin = new NewPayPlugin();
        }

        public static void Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            var configs = Path.GetFullPath(args.Length > 0 ? args[0] : "configs");
            Directory.CreateDirectory(configs);
            var host = new Host(Console.Out, configs);
            while (host.Execute(Console.ReadLine() ?? "quit"))
            {
            }
        }

        /// <summary>
        /// Выполнить команду кассира; false после quit
        /// </summary>
        public bool Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var sum = words.Length > 1 ? decimal.Parse(words[1], CultureInfo.InvariantCulture) : 0;
            var result = "ok";
            try
            {
                switch (words.FirstOrDefault())
                {
                    case "order":
                        _order = new Order(sum);
                        _context = new PaymentContext();
                        break;
                    case "collect":
                        _processor.CollectData(_order.Id, _newPay.Id, this, this, this, _context);
                        _order.Items.Add(new PaymentItem { Type = _newPay });
                        break;
                    case "pay":
                        _processor.Pay(sum, _order, _newPay.Id, Guid.NewGuid(), this, this, this, this, this, _context);
                        _order.Items.ForEach(item => item.Status = PaymentItemStatus.Processed);
                        _order.ProcessedPaymentsSum += sum;
                        break;
                    case "silent":
                        result = _processor.CanPaySilently(_order.ResultSum, _order.Id, _newPay.Id, _context).ToString();
                        break;
                    case "return":
                        if (words.Length > 2)
                            _context.SetCustomData(JsonConvert.SerializeObject(new NewPayPaymentDataContext { IsPaid = true, SaleToken = words[2], ResultSum = sum }));
                        _processor.ReturnPayment(sum, _order.Id, _newPay.Id, Guid.NewGuid(), this, this, this, this, _context);
                        break;
                    case "button":
                        _buttons.ToList().ForEach(button => button(this));
                        break;
                    case "navigate":
                        _navigating.OnNext(_order);
                        break;
                    case "quit":
                        _plugin.Dispose();
                        return false;
                    default:
                        result = "команды: order SUM, collect, pay SUM, silent, return SUM [SALE_TOKEN], button, navigate, quit";
                        break;
                }
            }
            catch (Exception e)
            {
                result = e.GetType().Name + ": " + e.Message;
            }
            _output.WriteLine("> " + result + " | custom data: " + _context.GetCustomData());
            return true;
        }

        public void Info(string message) => _output.WriteLine("INFO " + message);

        public void Warn(string message) => _output.WriteLine("WARN " + message);

        public void Error(string message) => _output.WriteLine("ERROR " + message);

        public void Error(string message, Exception exception) => _output.WriteLine("ERROR " + message + " | " + exception.GetType().Name + ": " + exception.Message);

        public void ChangeProgressBarMessage(string message) => _output.WriteLine("[прогресс] " + message);

        public void ShowOkPopup(string title, string message) => _output.WriteLine("[" + title + "] " + message);

        public IRestaurant GetHostRestaurant() => _restaurant;

        public ITerminal GetHostTerminal() => _terminal;

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => _paymentTypes;

        public IOrder GetOrderById(Guid orderId) => _order.Id == orderId ? _order : null;

        /// <summary>
        /// Any PIN, including an empty one, is accepted and gives back the host itself as
        /// credentials, whereas iikoFront checks the PIN against its users.
        /// </summary>
        public ICredentials AuthenticateByPin(string pin) => this;

        /// <summary>
        /// Every call throws LicenseRestrictionException naming the plugin's license module, so
        /// registration always fails in this stub, unlike iikoFront, which registers the processor
        /// when the license allows it and returns a handle that unregisters it.
        /// </summary>
        public IDisposable RegisterPaymentSystem(IExternalPaymentProcessor paymentSystem, bool isSilent)
        {
            throw new LicenseRestrictionException("Нет лицензии на модуль " + typeof(NewPayPlugin).GetCustomAttribute<PluginLicenseModuleIdAttribute>().ModuleId);
        }

        public IObservable<IOrder> NavigatingToPaymentScreen => _navigating;

        public string GetConfigsDirectoryPath() => _configs;

        /// <summary>
        /// No button is drawn: the caption is only printed, and the callback runs when the cashier
        /// types the button command; disposing the result removes the callback.
        /// </summary>
        public IDisposable AddButton(string caption, Action<IViewManager> callback)
        {
            _buttons.Add(callback);
            _output.WriteLine("[кнопка] " + caption);
            return Disposable.Create(() => _buttons.Remove(callback));
        }

        private sealed class Named : IRestaurant, ITerminal, IPaymentType
        {
            public Named(string name)
            {
                Name = name;
            }

            public Guid Id { get; } = Guid.NewGuid();

            public string Name { get; }
        }

        private sealed class PaymentItem : IPaymentItem
        {
            public IPaymentType Type { get; set; }

            public PaymentItemStatus Status { get; set; }
        }

        private sealed class Order : IOrder
        {
            public Order(decimal sum)
            {
                ResultSum = sum;
            }

            public Guid Id { get; } = Guid.NewGuid();

            public decimal ResultSum { get; }

            public decimal ProcessedPaymentsSum { get; set; }

            public List<PaymentItem> Items { get; } = new List<PaymentItem>();

            public IReadOnlyList<IPaymentItem> Payments => Items;
        }

        private sealed class PaymentContext : IPaymentDataContext
        {
            private string _customData;

            public string GetCustomData() => _customData;

            public void SetCustomData(string data) => _customData = data;

            /// <summary>
            /// Rollback data is discarded here, so nothing the processor stores this way can be
            /// read back, unlike iikoFront, which keeps it for rolling back the payment.
            /// </summary>
            public void SetRollbackData(string data)
            {
            }

            /// <summary>
            /// Report info is dropped as well.
            /// </summary>
            public void SetInfoForReports(string info, string shortInfo)
            {
            }
        }
    }
}
