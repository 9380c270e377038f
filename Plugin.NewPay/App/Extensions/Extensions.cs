/*
 * Helpers over Newtonsoft.Json, XmlSerializer and the iikoFront operation service that serialize
 * values and find the NewPay payment type.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Plugin.Extension;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;

namespace Plugin.NewPay.App.Extensions
{
    /// <summary>
    /// Расширения сериализации и поиска типа оплаты
    /// </summary>
    public static class Extensions
    {
        public static string ToJson(this object value, Formatting formatting)
        {
            return JsonConvert.SerializeObject(value, formatting);
        }

        public static T GetObjectFromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToXml<T>(this T value)
            where T : class
        {
            using (var writer = new StringWriter())
            {
                // The serializer is built for the runtime type rather than T, so a derived object
                // is written with its own members; a null value throws at GetType.
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Тип оплаты NewPay среди типов оплат iikoFront
        /// </summary>
        public static IPaymentType GetNewPayPaymentType(this IOperationService operations)
        {
            // The match on the name from Consts is exact and case-sensitive; the result is null
            // when no payment type has that name and the first match when several do.
            return operations.GetPaymentTypes().FirstOrDefault(item => item.Name == Consts.NewPayTypeName);
        }
    }
}
