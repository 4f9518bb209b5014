// Stand-in for the game's flag-file server: the closed-beta period is over, whatever is asked.
using System;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// Answers every request with one fixed JSON body from a background thread that logs each URL and
/// ends once GetContext throws.
/// </summary>
public static class FlagServer
{
    public const string Answer = "{\"cb2period\":false}";

    /// <summary>Serves every request on http://127.0.0.1:port/ until the listener is stopped.</summary>
    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() => {
            while (listener.IsListening) {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                Console.WriteLine("flag server: " + context.Request.Url);
                byte[] body = Encoding.UTF8.GetBytes(Answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
        Start(port);
        Console.WriteLine("flag server on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }
}
