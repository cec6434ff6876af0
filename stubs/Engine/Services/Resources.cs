// Stand-in for the Unity engine: Resources, ResourceRequest and TextAsset. Assets come from what the
// host registers (Resources.Register, standing for the project's Resources folders), else from
// files <AppContext.BaseDirectory>/Resources/<path>.<ext>, which load as TextAsset.
// LoadAsync completes at the end of the second frame, its progress rising meanwhile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public string text
		{
			get { return new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true).ReadToEnd(); }
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		const int Frames = 2;
		static readonly List<ResourceRequest> s_Pending = new List<ResourceRequest>();

		int m_Frames;

		internal ResourceRequest(Object asset)
		{
			this.asset = asset;
			s_Pending.Add(this);
		}

		// The loaded asset (null if none was found); as in Unity it is there even before isDone.
		public Object asset { get; private set; }

		public float progress
		{
			get { return isDone ? 1f : (float)m_Frames / Frames; }
		}

		// Called at the end of each frame: a request is done at the end of its second frame.
		internal static void EndFrame()
		{
			foreach (ResourceRequest r in s_Pending)
				if (++r.m_Frames >= Frames) r.isDone = true;
			s_Pending.RemoveAll(r => r.isDone);
		}

		internal static void Forget()
		{
			s_Pending.Clear();
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		// Host-facing: makes `asset` loadable at `path` (relative to a Resources folder, without
		// extension), as if it were in the project's Resources.
		public static void Register(string path, Object asset)
		{
			s_Assets[path] = asset;
		}

		// Forgets every registered or loaded asset.
		internal static void Forget()
		{
			s_Assets.Clear();
			ResourceRequest.Forget();
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (!s_Assets.TryGetValue(path, out asset) || asset == null)
			{
				asset = FromFile(path);
				if (asset == null) return null;
				s_Assets[path] = asset;
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		static Object FromFile(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, name + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != name) continue;
				TextAsset text = new TextAsset(File.ReadAllBytes(file));
				text.name = name;
				return text;
			}
			return null;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest(Load<T>(path));
		}

		// Registered assets stay; nothing is held in memory for them here.
		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}
}
