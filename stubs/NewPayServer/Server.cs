// Стенд сервера NewPay: HTTP на 127.0.0.1, ключи касс и продажи в памяти.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NewPayServer
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix;
        private readonly Dictionary<string, string> _posKeys = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _sales = new Dictionary<string, string>();

        public Server(int port)
        {
            _prefix = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(_prefix);
            _listener.Start();
            Task.Run(() => Listen());
        }

        public static void Main(string[] args)
        {
            using (var server = new Server(int.Parse(args[0])))
            {
                Console.WriteLine("NewPay: " + server._prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                var request = context.Request;
                var path = request.Url.AbsolutePath.Trim('/');
                try
                {
                    string answer;
                    lock (_sales)
                    {
                        answer = path.StartsWith("pay/")
                            ? Pay(path.Substring(4))
                            : Answer(path, JObject.Parse(new StreamReader(request.InputStream).ReadToEnd()), request.Headers["X-Pos-Key"]);
                    }

                    if (answer is null)
                        context.Response.StatusCode = 404;
                    else
                    {
                        var bytes = Encoding.UTF8.GetBytes(answer);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0}: {1}", path, e.Message);
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }

        // Банковское приложение гостя: переход по QR-ссылке оплачивает продажу
        private string Pay(string saleToken)
        {
            if (!_sales.TryGetValue(saleToken, out var status))
                return null;
            if (status == "Created")
                _sales[saleToken] = status = "Paid";
            Console.WriteLine("Продажа {0}: {1}", saleToken, status);
            return status;
        }

        private string Answer(string path, JObject body, string posKey)
        {
            string status = null;
            var saleToken = (string)body["SaleToken"];
            var known = saleToken != null && _sales.TryGetValue(saleToken, out status);
            switch (path)
            {
                case "pos/register":
                    var machineToken = (string)body["MachineToken"];
                    if (!_posKeys.TryGetValue(machineToken, out var key))
                        _posKeys[machineToken] = key = Guid.NewGuid().ToString("N");
                    Console.WriteLine("Касса {0}: ключ {1}", machineToken, key);
                    return Success(new JObject { ["PosKey"] = key });
                case "sale":
                    if (!_posKeys.ContainsValue(posKey ?? string.Empty))
                        return Error("PosNotFound");
                    saleToken = Guid.NewGuid().ToString("N");
                    _sales[saleToken] = "Created";
                    Console.WriteLine("Продажа {0} на {1}: {2}pay/{0}", saleToken, body["Sum"], _prefix);
                    return Success(new JObject { ["SaleToken"] = saleToken, ["QrLink"] = _prefix + "pay/" + saleToken });
                case "sale/status":
                    return known ? Success(new JObject { ["Status"] = status }) : Error("OrderNotFound");
                case "sale/return":
                    if (!known)
                        return Error("OrderNotFound");
                    if (status != "Paid")
                        return Error(status == "Refunded" ? "TransactionRefund" : "TransactionNotPaid");
                    _sales[saleToken] = "Refunded";
                    Console.WriteLine("Продажа {0}: Refunded", saleToken);
                    return Success(new JObject());
                default:
                    return null;
            }
        }

        private static string Success(JObject answer)
        {
            answer["Code"] = "Success";
            return answer.ToString(Formatting.None);
        }

        private static string Error(string codeError)
        {
            return new JObject { ["Code"] = "Error", ["CodeError"] = codeError }.ToString(Formatting.None);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
