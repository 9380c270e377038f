namespace Plugin.Extension
{
    /// <summary>
    /// All members are const, so C# copies their values into every assembly that uses them; after
    /// changing one, rebuild those assemblies too or they keep the old value. The online and
    /// offline payment types each have their own key and name, so those four values are meant to
    /// stay distinct.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        ///     Идентификатор модуля лицензии плагина.
        /// </summary>
        public const int PluginLicenseModuleId = 21016318;

        /// <summary>
        ///     DSN сервера сбора ошибок.
        /// </summary>
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.errors.example/86";

        /// <summary>
        ///     Адрес ELK.
        /// </summary>
        public const string ElkUrl = "https://logs.elk.example";

        /// <summary>
        ///     Номер релиза.
        /// </summary>
        public const string ReleaseVersion = "0.14.19";

        /// <summary>
        ///     Тип релиза.
        /// </summary>
        public const string ReleaseType = "official";

        /// <summary>
        ///     Имя проекта.
        /// </summary>
        public const string ProjectName = "iiko-fps";

        /// <summary>
        ///     Имя источника.
        /// </summary>
        public const string SourceName = "plugin";

        /// <summary>
        ///     Имя плагина.
        /// </summary>
        public const string PluginName = "FpsPlugin";

        /// <summary>
        /// Pin сотрудника, от которого будут регистрироваться действия iiko.
        /// </summary>
        public const string IikoUserPin = "IIKO_USER_PIN";

        /// <summary>
        /// Код нового типа оплаты
        /// </summary>
        public const string NewPayTypeKey = "new_pay_key";

        /// <summary>
        /// Название нового типа оплаты
        /// </summary>
        public const string NewPayTypeName = "NewPay";

        /// <summary>
        /// Код нового типа оплаты при работе в оффлайне
        /// </summary>
        public const string NewPayOfflineTypeKey = "new_pay_offline_key";

        /// <summary>
        /// Название нового типа оплаты при работе в оффлайне
        /// </summary>
        public const string NewPayOfflineTypeName = "NewPayOffline";
    }
}
