/*
 * Loads and stores the plugin's settings. PluginConfigLoad and NewPayConfigLoad both read
 * config.json next to the executing assembly, while the XML settings file and the POS key file sit
 * in the host's configs directory. NewPayConfigLoad uses the first source that exists, in the
 * order JSON, then XML, then built-in defaults. It then fills PosKey from the key file and writes
 * the result back as XML through Save, so after the first run the XML copy exists even when there
 * is no JSON file. RxWindowStatus is a separate static channel that broadcasts boolean
 * window-state changes to its subscribers.
 */
using System;
using System.IO;
using System.Reactive.Subjects;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Plugin.NewPay.App.Extensions;
using Plugin.NewPay.App.Models;
using System.Reflection;
using System.Xml;
using Log = Serilog.Log;

namespace Plugin.NewPay.App.Helpers {
    /// <summary>
    /// Обработка конфигурации
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// Имя синхронизорованного файла конфигурации
        /// </summary>
        public const string ConfigFileName = "config.json";
        /// <summary>
        /// PosKeyLoad reads this file and PosKeySave overwrites it; the key is the file's whole
        /// text.
        /// </summary>
        private const string PosKeyFileName = "pos_fps.key";
        private const string NewPayFileName = "newpay_config.xml";


        /// <summary>
        /// Сохранить конфигурацию
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="config"></param>
        private static void Save<T>(string fileName, T config)
            where T : class
        {
            // Any write or serialization error is logged and swallowed, so callers such as
            // NewPayConfigLoad go on with the in-memory config even when nothing was written.
            try
            {
                File.WriteAllText(Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), fileName),
                    config.ToXml(), Encoding.UTF8);
                Log.Warning("Локальная конфигурация {Name} сохранена", fileName);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }


        /// <summary>
        /// Загрузить конфигурацию из файла
        /// </summary>
        /// <returns></returns>
        public static IPluginConfig PluginConfigLoad()
        {
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ConfigFileName);
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<PluginConfig>(File.ReadAllText(path));
            }
            // Unlike NewPayConfigLoad, this method has no fallback, so a missing file fails the
            // load.
            throw new FileNotFoundException("File " + path + " not exists");
        }

        /// <summary>
        /// Загрузить ключ если есть
        /// </summary>
        /// <returns></returns>
        private static string PosKeyLoad()
        {
            try
            {
                var path = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), PosKeyFileName);
                if (File.Exists(path)) 
                    return File.ReadAllText(path);
                
                // A missing file yields null, and NewPayConfigLoad stores that null as PosKey.
                return null;
            }
            catch (Exception e)
            {
                Log.Error(e, "При попытке прочитать файл с ключем кассы произошел сбой: {ExMessage}", e.Message);
                // A read failure also yields null, so callers can only tell it apart from an
                // absent file through the log.
                return null;
            }
        }

        /// <summary>
        /// Сохранение ключа кассы
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool PosKeySave(string key)
        {
            try
            {
                var plugindir = PluginContext.Integration.GetConfigsDirectoryPath();
                var path = Path.Combine(plugindir, PosKeyFileName);

                // append is false, so any earlier key is replaced rather than extended.
                using (var writer = new StreamWriter(path, false)) {
                    writer.Write(key);
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "При сохранении ключа кассы произошел сбой {ExMessage}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Умолчание для новых инсталяций
        /// </summary>
        /// <returns></returns>
        private static NewPayConfig GetDefaultConfig()
        {

            // PayLifetimeInSecond here is 4 × 60 = 240 seconds, which replaces the 600 seconds the
            // property initializer in NewPayConfig would give.
            return new NewPayConfig
            {
                MachineToken = "",
                Server = "https://newpayb2b.pro/",
                ApiKey = string.Empty,
                UserToken = string.Empty,
                PayLifetimeInSecond = (int)TimeSpan.FromMinutes(4).TotalSeconds,
                EnabledLogo = false,
                UseVoiceTemplate = true
            };
        }


        /// <summary>
        /// загрузка конфигурации
        /// </summary>
        /// <returns></returns>
        public static INewPayConfig NewPayConfigLoad()
        {
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ConfigFileName);
            if (File.Exists(path))
            {
                // This is the same config.json that PluginConfigLoad reads, mapped here onto
                // NewPayConfig's own JsonProperty keys; when it exists it takes precedence over
                // any saved XML.
                var config = JsonConvert.DeserializeObject<NewPayConfig>(File.ReadAllText(path));
                config.PosKey = PosKeyLoad();
                Save(NewPayFileName, config);
                return config;
            }
            // This is reached only when config.json is absent. MachineToken and EnabledLogo carry
            // XmlIgnore, so a config loaded from XML leaves them null.
            var xmlpath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), NewPayFileName);
            if (File.Exists(xmlpath))
            {
                var xml = new StringReader(File.ReadAllText(xmlpath));
                // DTD content is skipped and no resolver is set, so the reader does not fetch
                // external entities while parsing.
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = System.Xml.DtdProcessing.Ignore,
                    XmlResolver = null
                };

                var reader = XmlReader.Create(xml, settings);

                var serializer = new XmlSerializer(
                    typeof(NewPayConfig));
                var config = (NewPayConfig)serializer.Deserialize(reader);
                config.PosKey = PosKeyLoad();
                Save(NewPayFileName, config);
                return config;
            }
            else
            {



                // The defaults are saved at once, so the next load finds the XML file and takes
                // the branch above.
                var config = GetDefaultConfig();
                config.PosKey = PosKeyLoad();
                Save(NewPayFileName, config);
                return config;
            }
        }
    }

    public static class RxWindowStatus
    {
        /// <summary>
        /// This is a plain Subject: values reach only the observers subscribed at the moment of
        /// OnNext, and nothing is replayed to later subscribers.
        /// </summary>
        public static ISubject<bool> ChangeStateSubject = new Subject<bool>();

        public static void ChangeState(bool state)
        {
            ChangeStateSubject.OnNext(state);
        }
    }
}
