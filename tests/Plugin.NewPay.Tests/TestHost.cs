/*
 * Gives each test a plugin in a FrontHost Host that writes to a StringWriter and uses its own temp
 * configs folder; every instance overwrites the single config.json beside the plugin assembly and
 * resets PluginContext, so tests run one at a time.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using FrontHost;
using Newtonsoft.Json;
using Plugin.NewPay.App.Helpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.NewPay.Tests
{
    /// <summary>
    /// Плагин в стенде iikoFront с config.json теста и своей папкой конфигураций
    /// </summary>
    public sealed class TestHost : IDisposable
    {
        public static readonly string ConfigPath = Path.Combine(Path.GetDirectoryName(typeof(ConfigManager).Assembly.Location), ConfigManager.ConfigFileName);

        public readonly string Configs = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly StringWriter _output = new StringWriter();
        private readonly Host _host;

        public TestHost(string server = "http://127.0.0.1:1/", bool extendedLogging = true)
        {
            // The config file is written and the module reset before the Host is built, so the
            // plugin starts with these settings rather than a previous test's.
            File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(new
            {
                fps_server = server,
                machine_token = "station-1",
                pay_lifetime_in_second = 1,
                enabled_extended_logging = extendedLogging
            }));
            PluginContext.ResetModule();
            _host = new Host(_output, Configs);
        }

        public static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port, which is read back before the
            // listener stops.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public string Run(params string[] lines)
        {
            foreach (var line in lines)
                _host.Execute(line);
            // Returns the whole output so far, not only the output of these lines.
            return _output.ToString();
        }

        public void Dispose()
        {
            // quit must make Execute return false; the temp folder is then deleted along with
            // everything the test wrote into it.
            Assert.False(_host.Execute("quit"));
            Directory.Delete(Configs, true);
        }
    }
}
