// Stand-in for the Unity engine's WWW: a real HTTP GET on a background thread (honours http_proxy).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static int inFlight;
		internal static int InFlight => inFlight;

		volatile bool done;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Texture2D m_Texture;

		public string url { get; }

		public WWW(string url)
		{
			this.url = url;
			Interlocked.Increment(ref inFlight);
			new Thread(Get) { IsBackground = true }.Start();
		}

		void Get()
		{
			try
			{
				var request = (HttpWebRequest)WebRequest.Create(url);
				string proxy = Environment.GetEnvironmentVariable("http_proxy");
				request.Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(new Uri(proxy));
				using (var response = (HttpWebResponse)request.GetResponse()) m_Bytes = Read(response);
			}
			catch (WebException e) when (e.Response is HttpWebResponse r)
			{
				m_Error = (int)r.StatusCode + " " + r.StatusDescription;
				m_Bytes = Read(r);
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			Interlocked.Decrement(ref inFlight);
			done = true;
		}

		static byte[] Read(WebResponse response)
		{
			using (var s = response.GetResponseStream())
			using (var m = new MemoryStream()) { s.CopyTo(m); return m.ToArray(); }
		}

		public bool isDone => done;
		public override bool keepWaiting => !done;
		public string error => done ? m_Error : null;
		public byte[] bytes => done ? m_Bytes : new byte[0];
		public string text => done ? Encoding.UTF8.GetString(m_Bytes) : "";

		// A PNG gives its size; anything else gives the engine's 8x8 "?" texture.
		public Texture2D texture
		{
			get
			{
				if (m_Texture != null) return m_Texture;
				byte[] b = bytes;
				bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
				m_Texture = png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
				return m_Texture;
			}
		}
		static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

		// the engine writes escapes in lower case
		public static string EscapeURL(string s) => Regex.Replace(WebUtility.UrlEncode(s), "%[0-9A-F]{2}", m => m.Value.ToLowerInvariant());
		/// <summary>
		/// Does nothing here; Unity's Dispose stops a running download and frees its data.
		/// </summary>
		public void Dispose() { }
	}
}
