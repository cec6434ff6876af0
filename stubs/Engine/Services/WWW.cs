// Stand-in for the Unity engine: WWW, a real HTTP GET on a background task, yieldable from a
// coroutine. Before asking, the URL's host is looked up in WWW.HostMap (host-facing; filled from
// the environment variable DORVINEX_HOSTS, "name=addr:port,name2=addr:port") and replaced by the
// address found there.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public static Dictionary<string, string> HostMap = ReadHosts(Environment.GetEnvironmentVariable("DORVINEX_HOSTS"));

		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task<byte[]> m_Task;
		string m_Error;

		static Dictionary<string, string> ReadHosts(string setting)
		{
			Dictionary<string, string> map = new Dictionary<string, string>();
			foreach (string entry in (setting ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = entry.IndexOf('=');
				if (eq > 0) map[entry.Substring(0, eq).Trim()] = entry.Substring(eq + 1).Trim();
			}
			return map;
		}

		public WWW(string url)
		{
			string target = url;
			Uri uri;
			string address;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && HostMap.TryGetValue(uri.Host, out address))
				target = uri.Scheme + "://" + address + uri.PathAndQuery;
			m_Task = Task.Run(() => Get(target));
		}

		// The body, also of an HTTP error; error holds the status or the failure.
		async Task<byte[]> Get(string url)
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.GetAsync(url))
				{
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					return await response.Content.ReadAsByteArrayAsync();
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
				return new byte[0];
			}
		}

		// Null while the request runs or when it succeeded.
		public string error
		{
			get { return isDone ? m_Error : null; }
		}

		public bool isDone
		{
			get { return m_Task.IsCompleted; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_Task.Result : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		// A new texture made from the downloaded image on each call (its size read from the PNG
		// header), as in Unity.
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void Dispose()
		{
		}
	}
}
