// Stand-in for the game's web servers: the daily challenge's time and ID service, the daily score
// upload and listing, and the connectivity check; the share images are not served. The game's fixed addresses
// reach it through http_proxy; it answers by path and keeps the scores in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

/// <summary>
/// Each loopback connection is served on the thread pool: Serve reads only the request line, skips
/// the headers and sends Answer's text as plain text. Answer chooses by the path's last segment
/// before the host, so only unknown paths off the connectivity host get 404, and any exception
/// gives 400 with its message. Uploads and listings share a lock on the day table; listings sort by
/// combined score, highest first.
/// </summary>
public static class WebServer
{
	// The key and IV the game encrypts the daily upload with.
	const string Key = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
	const string IV = "REPLACE_WITH_32_CHAR_INIT_VECTOR";
	const string ConnectivityHost = "www.google.com";

	static readonly Dictionary<string, List<Score>> scoresByDay = new Dictionary<string, List<Score>>();

	public class Score
	{
		public int result, depth, score, combinedScore;
		public string deathtype, playername;
	}

	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		Start(port);
		Console.WriteLine("web server stand-in on 127.0.0.1:" + port);
		Thread.Sleep(Timeout.Infinite);
	}

	// Listens on 127.0.0.1 (port 0 picks a free one) and returns the port.
	public static int Start(int port)
	{
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() => { while (true) { TcpClient client = listener.AcceptTcpClient(); ThreadPool.QueueUserWorkItem(_ => Serve(client)); } }) { IsBackground = true }.Start();
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	static void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			var reader = new StreamReader(stream, Encoding.ASCII);
			string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
			while (!string.IsNullOrEmpty(reader.ReadLine())) { }
			int status = 200;
			string body;
			try
			{
				body = Answer(new Uri(requestLine[1]), ref status);
			}
			catch (Exception e)
			{
				status = 400;
				body = e.Message;
			}
			byte[] content = Encoding.UTF8.GetBytes(body);
			string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Bad Request") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
			byte[] headBytes = Encoding.ASCII.GetBytes(head);
			stream.Write(headBytes, 0, headBytes.Length);
			stream.Write(content, 0, content.Length);
		}
	}

	static string Answer(Uri uri, ref int status)
	{
		Dictionary<string, string> query = uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
		switch (Path.GetFileName(uri.AbsolutePath))
		{
			case "time.php":
				return DateTime.UtcNow.ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture);
			case "getID.php":
				return Guid.NewGuid().ToString("N");
			case "uploadDailyScore.php":
				// ID,result,depth,score,combinedScore,deathtype,username,year-month-day
				string[] info = Decrypt(query["info"]).Split(',');
				var score = new Score { result = int.Parse(info[1]), depth = int.Parse(info[2]), score = int.Parse(info[3]), combinedScore = int.Parse(info[4]), deathtype = info[5], playername = info[6] };
				lock (scoresByDay)
				{
					if (!scoresByDay.ContainsKey(info[7])) scoresByDay[info[7]] = new List<Score>();
					scoresByDay[info[7]].Add(score);
				}
				return "ok";
			case "displayDailyScores.php":
				lock (scoresByDay)
				{
					scoresByDay.TryGetValue(query["year"] + "-" + query["month"] + "-" + query["day"], out List<Score> day);
					return JsonConvert.SerializeObject(new { scores = (day ?? new List<Score>()).OrderByDescending(s => s.combinedScore) });
				}
		}
		if (uri.Host == ConnectivityHost) return "online";
		status = 404;
		return "not found";
	}

	static string Decrypt(string base64)
	{
		var rijndael = new RijndaelManaged { Padding = PaddingMode.Zeros, Mode = CipherMode.CBC, KeySize = 256, BlockSize = 256 };
		byte[] encrypted = Convert.FromBase64String(base64);
		using (ICryptoTransform decryptor = rijndael.CreateDecryptor(Encoding.ASCII.GetBytes(Key), Encoding.ASCII.GetBytes(IV)))
			return Encoding.ASCII.GetString(decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length)).TrimEnd('\0');
	}
}
