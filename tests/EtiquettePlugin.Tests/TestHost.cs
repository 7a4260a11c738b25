// Test helpers: the ordering-service stand-in as a child process, and a stand-in terminal started
// with the plug-in as a terminal starts it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CacheManager;
using ConfigManager;
using ConfigManager.DIModules.Helpers.Extensions;
using ConfigManager.Models;
using EtiquetteSocketClients;
using FrontHost;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using Resto.Front.Api;

namespace EtiquettePlugin.Tests
{
    public sealed class EtiquetteServer : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();

        public EtiquetteServer(int port = 0)
        {
            var script = Path.Combine(TestTerminal.RepositoryRoot, "stubs", "etiquette-server", "server.js");
            _process = Process.Start(new ProcessStartInfo("node", $"\"{script}\" {port}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            _process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    lock (_lines) _lines.Add(e.Data);
            };
            _process.BeginOutputReadLine();
            Port = int.Parse(Take(line => line.StartsWith("listening ")).Substring("listening ".Length));
        }

        public int Port { get; }

        /// <summary>Waits for a printed line that matches, and takes it so it matches only once.</summary>
        public string Take(Func<string, bool> match, int seconds = 20)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < deadline)
            {
                lock (_lines)
                {
                    var index = _lines.FindIndex(line => match(line));
                    if (index >= 0)
                    {
                        var line = _lines[index];
                        _lines.RemoveAt(index);
                        return line;
                    }
                }
                Thread.Sleep(50);
            }
            lock (_lines) Assert.Fail("The server printed no matching line; it printed:\n" + string.Join("\n", _lines));
            return null;
        }

        public bool Printed(Func<string, bool> match)
        {
            lock (_lines) return _lines.Any(match);
        }

        /// <summary>Waits for the plug-in's api:call message of that method; the first argument is returned.</summary>
        public JObject TakeMessage(string method, Func<JObject, bool> match = null, int seconds = 20)
        {
            var line = Take(text => text.StartsWith("{") && IsMessage(JObject.Parse(text), method, match), seconds);
            return (JObject)JObject.Parse(line)["args"][0];
        }

        private static bool IsMessage(JObject printed, string method, Func<JObject, bool> match)
            => (string)printed["event"] == "message" && (string)printed["args"][0]["method"] == method
               && (match == null || match((JObject)printed["args"][0]));

        /// <summary>Types a command on the server's standard input, as a user of the server does.</summary>
        public void Emit(string eventName, object argument = null)
        {
            _process.StandardInput.WriteLine(argument == null ? eventName : eventName + " " + JsonConvert.SerializeObject(argument));
            _process.StandardInput.Flush();
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            _process.Dispose();
        }
    }

    /// <summary>A fixture whose every test runs against a fresh server and a terminal with the plug-in started.</summary>
    public abstract class StartedPluginFixture
    {
        protected EtiquetteServer _server;
        protected Terminal _terminal;

        [SetUp]
        public void StartPlugin()
        {
            _server = new EtiquetteServer();
            _terminal = TestTerminal.Start(_server);
        }

        [TearDown]
        public void StopPlugin()
        {
            _terminal.Dispose();
            _server.Dispose();
        }
    }

    public static class TestTerminal
    {
        public static string TestDirectory => Path.GetDirectoryName(typeof(TestTerminal).Assembly.Location);

        public static string RepositoryRoot
        {
            get
            {
                var directory = new DirectoryInfo(TestDirectory);
                while (!File.Exists(Path.Combine(directory.FullName, "EtiquettePlugin.sln")))
                    directory = directory.Parent;
                return directory.FullName;
            }
        }

        /// <summary>A terminal over the shipped restaurant in a fresh folder, its configs pointing at the server.</summary>
        public static Terminal Create(EtiquetteServer server = null, PluginConfig config = null)
        {
            var baseDirectory = Path.Combine(Path.GetTempPath(), "etiquette-tests", Guid.NewGuid().ToString("N"));
            var configs = Path.Combine(baseDirectory, "configs");
            Directory.CreateDirectory(configs);
            if (server != null)
                File.WriteAllText(Path.Combine(configs, "etiquette_config.json"),
                    JsonConvert.SerializeObject(new { etiquette_server = $"http://127.0.0.1:{server.Port}", etiquette_token = "test-token" }));
            if (config != null)
                File.WriteAllText(Path.Combine(configs, "config.xml"), config.ToXML());

            // The cache library cleans a new cache folder once, in the background, and an entry written meanwhile
            // can be taken for expired and dropped. A terminal's data folder had that clean long ago, so a test
            // begins after it.
            var cacheFolder = Path.Combine(baseDirectory, "data", "plugin-cache");
            new System.Runtime.Caching.FileCache(cacheFolder, false, TimeSpan.FromDays(2));
            WaitUntil(() => File.Exists(Path.Combine(cacheFolder, "cache.lcd")), "the cache folder's first clean");

            // Each terminal is a new start: the plug-in's kernels read its folders again.
            ConfigDIController.Reset();
            EtiquetteDIController.Reset();
            CacheDIController.Reset();
            var text = new StringWriter();
            var writer = TextWriter.Synchronized(text);
            var terminal = new Terminal(Path.Combine(TestDirectory, "restaurant.json"), baseDirectory, writer);
            Output.Register(terminal, writer, text);
            return terminal;
        }

        /// <summary>Creates the terminal and starts the plug-in in it.</summary>
        public static Terminal Start(EtiquetteServer server, PluginConfig config = null)
        {
            var terminal = Create(server, config);
            terminal.Start(Path.Combine(TestDirectory, "EtiquettePlugin.dll"));
            Assert.NotNull(terminal.Plugin, Output.Of(terminal));
            return terminal;
        }

        /// <summary>Runs one command with the given answers for the terminal's choosers and dialogs.</summary>
        public static void Run(this Terminal terminal, string command, params string[] answers)
        {
            terminal.Input = new StringReader(string.Join("\n", answers) + "\n");
            terminal.Execute(command);
        }

        /// <summary>Polls until the condition holds.</summary>
        public static void WaitUntil(Func<bool> condition, string what, int seconds = 20)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > deadline)
                    Assert.Fail("Timed out waiting until " + what);
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>The terminal's console as text; the terminal writes to it from several threads.</summary>
    public static class Output
    {
        private static readonly Dictionary<Terminal, (TextWriter Writer, StringWriter Text)> Consoles = new Dictionary<Terminal, (TextWriter, StringWriter)>();

        public static void Register(Terminal terminal, TextWriter writer, StringWriter text)
        {
            lock (Consoles) Consoles[terminal] = (writer, text);
        }

        public static string Of(Terminal terminal)
        {
            (TextWriter Writer, StringWriter Text) console;
            lock (Consoles) console = Consoles[terminal];
            lock (console.Writer) return console.Text.ToString();
        }
    }
}
