using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The tests share the engine stand-in's statics: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TitleTests
{
    const string Box = "GlobalManager/UIOverlay/Items/MessageBox(Clone)";

    // The title as the player builds it: a click asks the flag server (the stand-in, whose
    // closed-beta period is over), the CBOver box shows, and OK brings the title back.
    [Fact]
    public void ClickShowsTheClosedBetaOverBoxAndOkRestoresTheTitle()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        HttpListener server = FlagServer.Start(port);
        string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");
        Environment.SetEnvironmentVariable("UNITY_HOSTS", "assets.example=127.0.0.1:" + port);
        try
        {
            TestGame.Play("Title");
            Assert.Contains("Title/start \"TOUCH TO START\"", Game.Screen());

            Game.Click();
            Assert.Contains("Title/connecting", Game.Screen());
            for (int i = 0; i < 500 && !Game.Screen().Contains(Box + "/Message"); i++)
            {
                Thread.Sleep(10);
                Game.Frames(1);
            }
            Assert.Contains(Box + "/Message \"The closed beta period is over. Thank you for playing!\"", Game.Screen());

            Game.Frames(20); // the box takes input after 0.3 s
            Assert.True(Game.Click(Box + "/Ok"));
            Game.Frames(60); // and is gone 1 s after OK
            string screen = Game.Screen();
            Assert.Contains("Title/start", screen);
            Assert.DoesNotContain("Title/connecting", screen);
            Assert.DoesNotContain(Box, screen);
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_HOSTS", hosts);
            server.Stop();
        }
    }
}
