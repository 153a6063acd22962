// Stand-in for the game's HTTP server on loopback: keeps in memory the scores that add_score.php and
// add_stat.php receive, answers top5.txt and get_rank.php from them, and answers add_buy_record.php
// "ok" without keeping the purchase (only the request line is printed, as for every request).
// Other paths get 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public static class GameServer
{
	public static int Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
		Start(port);
		Console.WriteLine("game server on http://127.0.0.1:" + port + "/");
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	/// <summary>Starts answering on http://127.0.0.1:port/ on a background thread.</summary>
	public static HttpListener Start(int port)
	{
		List<(string author, int score)> scores = new List<(string, int)>();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				Console.WriteLine("server: " + context.Request.RawUrl);
				string reply;
				lock (scores) reply = Answer(context.Request, scores);
				byte[] body = Encoding.UTF8.GetBytes(reply ?? "");
				context.Response.StatusCode = reply == null ? 404 : 200;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	static string Answer(HttpListenerRequest request, List<(string author, int score)> scores)
	{
		string q(string name) => request.QueryString[name] ?? "";
		int number(string name) => int.TryParse(q(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : 0;
		switch (request.Url.AbsolutePath.Split('/').Last())
		{
			case "add_score.php":
			case "add_stat.php":
				scores.Add((q("guid_author"), number("score")));
				return "ok";
			case "top5.txt":
				return string.Concat(scores.OrderByDescending(s => s.score).Take(5).Select(s => s.author + ";" + s.score + ";"));
			case "get_rank.php":
				return (1 + scores.Count(s => s.score > number("current_record"))).ToString(CultureInfo.InvariantCulture);
			case "add_buy_record.php":
				return "ok";
		}
		return null;
	}
}
