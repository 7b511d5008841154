// The start: reads the arguments, builds the scene as Unity would load it, and hands over to the stand-in player.
using System;
using StandIn;

namespace DorriVia.Start
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string portal = "https://portal.example", scene = "main";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--portal") portal = args[++i];
                else if (args[i] == "--data") Player.DataPath = args[++i];
                else if (args[i] == "--scene") scene = args[++i];
            }
            System.IO.Directory.CreateDirectory(Player.DataPath);
            if (scene == "samples") SampleScene.Build();
            else MainScene.Build(portal);
            Player.RunConsole();
        }
    }
}
