using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Plugin.NewPay.App.Models {
    /// <summary>
    /// Настройки плагина
    /// </summary>
    public class NewPayConfig: INewPayConfig
    {
        // Адрес сервера
        [JsonProperty("fps_server")]
        public string Server { get; set; }

        // API токен
        [JsonProperty("fps_api_key")]
        public string ApiKey { get; set; }

        // Пользовательский токен
        [JsonProperty("fps_user_token")]
        public string UserToken { get; set; }

        // Токен ПОС-а
        [JsonProperty("fps_pos_key")]
        public string PosKey { get; set; }

        // Токен станции
        [JsonProperty("machine_token")]
        [XmlIgnore]
        public string MachineToken { get; set; }

        // Ручное подтверждение
        [JsonProperty("manual_payment")]
        public bool ManualPayment { get; set; }

        //Время жизни оплаты в секундах
        [JsonProperty("pay_lifetime_in_second")]
        public int PayLifetimeInSecond { get; set; } = (int)TimeSpan.FromMinutes(10).TotalSeconds;

        //Включить Watermark (при установке NewPay.xml)
        [JsonProperty("enabled_logo")]
        [XmlIgnore]
        public bool? EnabledLogo { get; set; }

        //Включить голосование(читалку) 
        [JsonProperty("enable_voice_template")]
        public bool? UseVoiceTemplate { get; set; } = true;
    }

}
