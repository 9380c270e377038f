/*
 * Checks what the plugin logs when TestHost starts it and how its NewPay settings load: first from
 * config.json, then from newpay_config.xml in the configs folder, then from defaults.
 */
using System.IO;
using Plugin.NewPay.App.Helpers;
using Xunit;

namespace Plugin.NewPay.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_LogsRefusedRegistrationRestaurantPaymentTypeAndMachineToken()
        {
            using (var host = new TestHost())
            {
                var log = host.Run();
                // Registration of the processor is refused with LicenseRestrictionException, yet
                // startup still goes on to the later INFO and WARN lines.
                Assert.Contains("ERROR \"NewPayPaymentProcessor\" wasn't registered. | LicenseRestrictionException", log);
                Assert.Contains("INFO HostRestaurant:", log);
                Assert.Contains("INFO Тип оплаты NewPay найден", log);
                // station-1 is the machine_token that TestHost writes into config.json.
                Assert.Contains("WARN Started. MachineToken:\"station-1\"", log);
            }
        }

        [Fact]
        public void WithoutExtendedLogging_OnlyWarningsAndErrorsReachHost()
        {
            using (var host = new TestHost(extendedLogging: false))
            {
                var log = host.Run("order 10", "navigate");
                // With enabled_extended_logging false no INFO line reaches the log, even after
                // navigate has run.
                Assert.DoesNotContain("INFO ", log);
                Assert.Contains("WARN Started.", log);
                Assert.Contains("ERROR \"NewPayPaymentProcessor\" wasn't registered.", log);
            }
        }

        [Fact]
        public void NewPayConfig_FromConfigJsonThenXmlThenDefaults_WithKeyFile()
        {
            // A server unlike the TestHost default shows that the value came from this test's
            // config.json.
            using (var host = new TestHost("http://127.0.0.1:7/"))
            {
                Assert.Equal("http://127.0.0.1:7/", PluginContext.NewPayConfig.Server);
                Assert.Equal(1, PluginContext.NewPayConfig.PayLifetimeInSecond);
                Assert.Null(PluginContext.NewPayConfig.PosKey);

                File.Delete(TestHost.ConfigPath);
                File.WriteAllText(Path.Combine(host.Configs, "pos_fps.key"), "KEY");
                // With config.json gone, the test expects the XML file in the configs folder to
                // hold the same server and lifetime, and the key to come from pos_fps.key.
                var fromXml = ConfigManager.NewPayConfigLoad();
                Assert.Equal("http://127.0.0.1:7/", fromXml.Server);
                Assert.Equal(1, fromXml.PayLifetimeInSecond);
                Assert.Equal("KEY", fromXml.PosKey);

                File.Delete(Path.Combine(host.Configs, "newpay_config.xml"));
                var defaults = ConfigManager.NewPayConfigLoad();
                // Without either file the built-in defaults apply, and the XML file is written
                // again.
                Assert.Equal("https://newpayb2b.pro/", defaults.Server);
                Assert.Equal(240, defaults.PayLifetimeInSecond);
                Assert.True(File.Exists(Path.Combine(host.Configs, "newpay_config.xml")));
            }
        }
    }
}
