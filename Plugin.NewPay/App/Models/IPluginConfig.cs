namespace Plugin.NewPay.App.Models
{
    /// <summary>
    /// Конфигурация плагина
    /// </summary>
    public interface IPluginConfig
    {
        /// <summary>
        /// Loaded once per kernel, so a change takes effect only with a new kernel.
        /// </summary>
        bool IsEnabledExtendedLogging { get; }
    }
}
