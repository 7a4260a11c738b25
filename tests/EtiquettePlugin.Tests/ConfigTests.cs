/*
 * These tests check how ConfigDIController finds the plug-in configuration. A config.xml in the
 * terminal's configs folder is used as it stands. Failing that, default_config.xml beside the
 * plug-in assembly is copied with a fresh GUID machine id. With neither file, defaults are written
 * to config.xml. Server and token come from etiquette_config.json. Each test gets a new terminal,
 * set as host before anything is read, and TearDown removes the shared default file. The fixture
 * is NonParallelizable because the tests share that file and the static host.
 */
using System;
using System.IO;
using ConfigManager;
using ConfigManager.DIModules.Helpers.Extensions;
using ConfigManager.Models;
using FrontHost;
using NUnit.Framework;
using Resto.Front.Api;

namespace EtiquettePlugin.Tests
{
    [TestFixture, NonParallelizable]
    public class ConfigTests
    {
        private Terminal _terminal;
        private string _configs;
        private string _defaultConfig;

        [SetUp]
        public void SetUp()
        {
            _terminal = TestTerminal.Create();
            // The terminal becomes the plug-in host before any config is read, and the configs
            // folder used below comes from this same terminal, so each test reads and writes only
            // its own terminal's folder.
            PluginContext.SetHost(_terminal, _terminal, _terminal, _terminal);
            _configs = _terminal.GetConfigsDirectoryPath();
            // default_config.xml sits beside the assembly that holds ConfigDIController, outside
            // the terminal's folder. It outlives the terminal, so TearDown must delete it.
            _defaultConfig = Path.Combine(Path.GetDirectoryName(typeof(ConfigDIController).Assembly.Location), "default_config.xml");
        }

        [TearDown]
        public void TearDown()
        {
            // File.Delete does nothing when the file is absent, so tests that never wrote a
            // default file pass through here too.
            File.Delete(_defaultConfig);
            _terminal.Dispose();
        }

        /// <summary>
        /// The 22:30 close time is set explicitly so a read-back can show that the file's values
        /// were used.
        /// </summary>
        private static PluginConfig Config(string machineId, bool statusRuleOn) => new PluginConfig
        {
            MachineId = machineId,
            DeliveryStatusCloseRule = new DeliveryStatusCloseRuleConfig { IsActive = statusRuleOn, IsClosingOnWayStatus = true },
            DeliveryTimeCloseRule = new DeliveryTimeCloseRuleConfig { Time = new TimeSpan(22, 30, 0) },
        };

        [Test]
        public void ConfigXmlInTheConfigsFolderIsUsedAsIs()
        {
            File.WriteAllText(Path.Combine(_configs, "config.xml"), Config("machine-1", true).ToXML());
            // The default file carries another machine id and has the status rule off, so the
            // three asserts below show that config.xml wins over it.
            File.WriteAllText(_defaultConfig, Config("default", false).ToXML());

            var config = ConfigDIController.Get<IPluginConfig>();

            Assert.AreEqual("machine-1", config.MachineId);
            Assert.IsTrue(config.DeliveryStatusCloseRule.IsActive);
            Assert.AreEqual(new TimeSpan(22, 30, 0), config.DeliveryTimeCloseRule.Time);
        }

        [Test]
        public void DefaultConfigBesideThePluginIsCopiedWithANewMachineId()
        {
            File.WriteAllText(_defaultConfig, Config("default", true).ToXML());

            var config = ConfigDIController.Get<IPluginConfig>();

            Assert.IsTrue(config.DeliveryStatusCloseRule.IsActive);
            // The copied default keeps its rule settings, but its machine id "default" becomes a
            // fresh GUID, and the same id is written to config.xml in the configs folder.
            Assert.IsTrue(Guid.TryParse(config.MachineId, out _));
            StringAssert.Contains(config.MachineId, File.ReadAllText(Path.Combine(_configs, "config.xml")));
        }

        [Test]
        public void WithoutFilesDefaultsAreWrittenAndTheServerIsUnset()
        {
            var config = ConfigDIController.Get<IPluginConfig>();

            Assert.IsFalse(config.DeliveryStatusCloseRule.IsActive);
            Assert.IsFalse(config.SelfDeliverySessionCloseRule.IsActive);
            Assert.AreEqual(new TimeSpan(21, 0, 0), config.SelfDeliveryTimeCloseRule.Time);
            StringAssert.Contains(config.MachineId, File.ReadAllText(Path.Combine(_configs, "config.xml")));
            // With no etiquette_config.json the server address stays null.
            Assert.IsNull(ConfigDIController.Get<IEtiquetteConfig>().Server);
        }

        [Test]
        public void EtiquetteConfigGivesServerAndToken()
        {
            // The JSON keys etiquette_server and etiquette_token fill Server and Token.
            File.WriteAllText(Path.Combine(_configs, "etiquette_config.json"),
                "{ \"etiquette_server\": \"http://127.0.0.1:3999\", \"etiquette_token\": \"secret\" }");

            var config = ConfigDIController.Get<IEtiquetteConfig>();

            Assert.AreEqual("http://127.0.0.1:3999", config.Server);
            Assert.AreEqual("secret", config.Token);
        }
    }
}
