// Part of the stand-in terminal (stubs/FrontHost), which stands in for the point-of-sale front terminal
// for local runs and tests. This file: the console program.
using System;
using System.IO;

namespace FrontHost
{
    public static class Program
    {
        /// <summary>FrontHost.exe [pluginAssembly]: starts the plug-in (default EtiquettePlugin.dll beside the exe) and reads commands.</summary>
        public static int Main(string[] args)
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var pluginAssembly = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(baseDirectory, "EtiquettePlugin.dll");
            using (var terminal = new Terminal(Path.Combine(baseDirectory, "restaurant.json"), baseDirectory, Console.Out))
            {
                terminal.Input = Console.In;
                terminal.Start(pluginAssembly);
                Console.Out.WriteLine("type help for the commands");
                while (true)
                {
                    Console.Out.Write("> ");
                    Console.Out.Flush();
                    var line = Console.In.ReadLine();
                    if (line == null || line.Trim() == "quit") break;
                    terminal.Execute(line);
                }
            }
            return 0;
        }
    }
}
