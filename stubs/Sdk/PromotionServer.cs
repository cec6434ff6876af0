// Stand-in for the cross-promotion server that PromotionManager asks: a small HTTP server on
// 127.0.0.1 answering GET /promotion.php?bundleId=...&platform=... with JSON
// {"LinkUrl","ImageUrl","bundleId"} and serving the blank PNG that ImageUrl names (/promotion.png).
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

public static class PromotionServer
{
	static HttpListener _listener;

	// Host-facing: starts serving on 127.0.0.1:port (0 = a free port) and returns "127.0.0.1:<port>" for WWW.HostMap.
	public static string Start(int port = 0)
	{
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		string address = "127.0.0.1:" + port;
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://" + address + "/");
		listener.Start();
		_listener = listener;
		byte[] png = new UnityEngine.Texture2D(16, 16).EncodeToPNG();
		new Thread(() => Serve(listener, address, png)) { IsBackground = true }.Start();
		return address;
	}

	// Host-facing: stops the server.
	public static void Stop()
	{
		if (_listener != null) _listener.Close();
		_listener = null;
	}

	static void Serve(HttpListener listener, string address, byte[] png)
	{
		while (listener.IsListening)
		{
			try
			{
				Answer(listener.GetContext(), address, png);
			}
			catch
			{
				// A stopped listener or a dropped connection: nothing to answer.
			}
		}
	}

	static void Answer(HttpListenerContext context, string address, byte[] png)
	{
		HttpListenerResponse response = context.Response;
		byte[] body;
		switch (context.Request.Url.AbsolutePath)
		{
			case "/promotion.php":
				body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new Dictionary<string, string>
				{
					{ "LinkUrl", "https://store.example.com/apps/sample-runner" },
					{ "ImageUrl", "http://" + address + "/promotion.png" },
					{ "bundleId", context.Request.QueryString["bundleId"] ?? "" }
				}));
				response.ContentType = "application/json";
				break;
			case "/promotion.png":
				body = png;
				response.ContentType = "image/png";
				break;
			default:
				body = new byte[0];
				response.StatusCode = 404;
				break;
		}
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
		response.Close();
	}
}
