/*
 * AppRun starts the app for a test in a fresh or given data folder with a cleared log and runs one
 * first frame, and its Dispose quits the player. PortalRun hosts the portal server inside the test
 * process on a free loopback port. Do passes commands to Player one at a time, in order.
 */
using System;
using System.IO;
using System.Linq;
using DorriVia.Start;
using Microsoft.AspNetCore.Builder;
using StandIn;

namespace DorriVia.Tests
{
    /// <summary>Starts the app as the player does (the main scene built, a first frame run); Dispose quits it.</summary>
    public sealed class AppRun : IDisposable
    {
        /// <summary>
        /// The default portal address, used by tests that do not pass one.
        /// </summary>
        public const string NoPortal = "http://127.0.0.1:9";
        public readonly string Data;

        public AppRun(string portal = NoPortal, string data = null)
        {
            Player.Echo = false;
            Data = data ?? NewDataFolder();
            Player.DataPath = Data;
            // The log is locked here as in Logged, because both read or change the same shared
            // list.
            lock (Player.Log) Player.Log.Clear();
            MainScene.Build(portal);
            Player.Frame();
        }

        public static string NewDataFolder() => Directory.CreateTempSubdirectory("dorrivia").FullName;

        public static bool Logged(string text)
        {
            lock (Player.Log) return Player.Log.Any(l => l.Contains(text));
        }

        public static void Do(params string[] commands)
        {
            foreach (string command in commands) Player.Command(command);
        }

        public void Dispose() => Player.Quit();
    }

    /// <summary>The portal stand-in, started in-process on a loopback port with fresh data.</summary>
    public sealed class PortalRun : IDisposable
    {
        public readonly WebApplication App;
        public readonly string Url;

        public PortalRun()
        {
            // Port 0 lets the system choose a free port; after StartAsync, Urls reports the
            // address actually bound.
            App = Portal.PortalServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            App.StartAsync().Wait();
            Url = App.Urls.First();
        }

        public void Dispose() => App.StopAsync().Wait();
    }
}
