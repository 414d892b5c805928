// Stand-in for the game's web server that DataQuerySystem posts to (leaderboards and the latest patcher build).
// Run: GameServer <port> <scoresFile> [buildZip]; the scores file holds level|userID|name|score lines.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public class GameServer : IDisposable
{
    readonly HttpListener listener = new();
    readonly string scoresFile, buildZip;

    public GameServer(int port, string scoresFile, string buildZip = null)
    {
        this.scoresFile = scoresFile;
        this.buildZip = buildZip;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public static int Main(string[] args)
    {
        using var server = new GameServer(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : null);
        Console.WriteLine("Serving on 127.0.0.1:" + args[0] + "; Enter stops.");
        Console.ReadLine();
        return 0;
    }

    public void Dispose() => listener.Close();

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            var form = System.Web.HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            string path = context.Request.Url.AbsolutePath;
            byte[] body = path.EndsWith("/getLeaderboard.php") ? Encoding.UTF8.GetBytes(Leaderboard(form["levelName"], form["userID"]))
                : path.EndsWith("/getLatestBuild.php") ? (buildZip != null ? File.ReadAllBytes(buildZip) : Encoding.UTF8.GetBytes("noBuild"))
                : null;
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null) context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }

    // The posted user's 0-based rank (-1 when absent), then name|score lines, best first.
    string Leaderboard(string level, string userID)
    {
        var scores = File.ReadAllLines(scoresFile).Select(l => l.Split('|')).Where(f => f.Length == 4 && f[0] == level)
            .OrderByDescending(f => int.Parse(f[3])).ToList();
        return scores.FindIndex(f => f[1] == userID) + "\n" + string.Concat(scores.Select(f => f[2] + "|" + f[3] + "\n"));
    }
}
