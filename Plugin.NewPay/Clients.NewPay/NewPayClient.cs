/*
 * Base for the NewPay clients. Each call posts a JSON body to a route under the configured server,
 * with key headers taken from the shared config at that moment.
 */
using System;
using System.Net;
using System.Text;
using Clients.NewPay.Models;
using Newtonsoft.Json;
using Plugin.NewPay.App.Models;

namespace Clients.NewPay
{
    /// <summary>
    /// JSON-запросы к серверу NewPay из настроек с ключами кассы
    /// </summary>
    public abstract class NewPayClient
    {
        protected readonly INewPayConfig Config;

        protected NewPayClient(INewPayConfig config)
        {
            Config = config;
        }

        /// <summary>
        /// Запрос к NewPay; null, если сервер не ответил
        /// </summary>
        protected T Post<T>(string route, object request)
            where T : ResponseBase
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // Missing keys are sent as empty header values rather than left out.
                    client.Headers["X-Api-Key"] = Config.ApiKey ?? string.Empty;
                    client.Headers["X-User-Token"] = Config.UserToken ?? string.Empty;
                    client.Headers["X-Pos-Key"] = Config.PosKey ?? string.Empty;
                    // Uri joining keeps the base's last segment only when it ends in a slash: a
                    // Server path of /api/ with route sale gives /api/sale, while /api gives
                    // /sale.
                    var response = client.UploadString(new Uri(new Uri(Config.Server), route), JsonConvert.SerializeObject(request));
                    return JsonConvert.DeserializeObject<T>(response);
                }
            }
            catch (WebException)
            {
                // Only a WebException becomes null, which covers an unreachable server and error
                // HTTP statuses; bad JSON or an invalid Server address still throws.
                return null;
            }
        }
    }
}
