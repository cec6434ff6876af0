// Stand-in for the cross-promotion server that PromotionManager asks: a small HTTP server on
// 127.0.0.1 answering GET /promotion.php?bundleId=...&platform=... with JSON
// {"LinkUrl","ImageUrl","bundleId"} and serving the blank PNG that ImageUrl names (/promotion.png).
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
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
		byte[] png = BlankPng(16, 16);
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

	// A white RGBA image of the given size, as a PNG.
	static byte[] BlankPng(int width, int height)
	{
		byte[] rows = new byte[(width * 4 + 1) * height];
		for (int i = 0; i < rows.Length; i++) rows[i] = (byte)(i % (width * 4 + 1) == 0 ? 0 : 255);
		MemoryStream packed = new MemoryStream();
		using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true)) zlib.Write(rows, 0, rows.Length);

		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
		byte[] header = new byte[13];
		PutBigEndian(header, 0, (uint)width);
		PutBigEndian(header, 4, (uint)height);
		header[8] = 8; // bits per channel
		header[9] = 6; // RGBA
		Chunk(png, "IHDR", header);
		Chunk(png, "IDAT", packed.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(MemoryStream png, string type, byte[] data)
	{
		byte[] chunk = new byte[data.Length + 12];
		PutBigEndian(chunk, 0, (uint)data.Length);
		Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
		data.CopyTo(chunk, 8);
		uint crc = 0xFFFFFFFF;
		for (int i = 4; i < data.Length + 8; i++)
		{
			crc ^= chunk[i];
			for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
		}
		PutBigEndian(chunk, data.Length + 8, ~crc);
		png.Write(chunk, 0, chunk.Length);
	}

	static void PutBigEndian(byte[] buffer, int offset, uint value)
	{
		buffer[offset] = (byte)(value >> 24);
		buffer[offset + 1] = (byte)(value >> 16);
		buffer[offset + 2] = (byte)(value >> 8);
		buffer[offset + 3] = (byte)value;
	}
}
