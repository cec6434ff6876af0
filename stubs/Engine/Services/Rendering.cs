// Stand-in for the Unity engine: Shader, Material, Renderer and its kinds (MeshRenderer,
// SkinnedMeshRenderer, LineRenderer, TrailRenderer, ParticleSystemRenderer), TextMesh, Light,
// Font, Camera, Canvas, RectTransformUtility and Screen. Nothing is drawn; the values are held.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		public Shader shader;

		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float v;
			return m_Floats.TryGetValue(name, out v) ? v : 0f;
		}

		public void SetColor(string name, Color value)
		{
			m_Colors[name] = value;
		}

		// A colour never set reads as white, the usual default of a shader's colour.
		public Color GetColor(string name)
		{
			Color v;
			return m_Colors.TryGetValue(name, out v) ? v : Color.white;
		}
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;

		bool m_OwnMaterial;

		// As in Unity, reading it the first time gives this renderer its own copy of the shared
		// material.
		public Material material
		{
			get
			{
				if (!m_OwnMaterial && sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial);
					m_OwnMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_OwnMaterial = true;
			}
		}

		// A unit box on the transform.
		public Bounds bounds
		{
			get { return ServiceMath.BoxBounds(transform, Vector3.zero, new Vector3(1f, 1f, 1f)); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;

		readonly List<Vector3> m_Positions = new List<Vector3>();

		public int positionCount
		{
			get { return m_Positions.Count; }
			set
			{
				while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
				if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
			}
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class Light : Behaviour
	{
	}

	public class Font : Object
	{
	}

	public class Canvas : Behaviour
	{
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public float fieldOfView = 60f;

		// The camera on the active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}

		// A perspective projection onto a Screen.width x Screen.height screen; z is the depth in
		// front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float focal = Screen.height * 0.5f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float depth = local.z != 0f ? local.z : 1e-6f;
			return new Vector3(Screen.width * 0.5f + local.x * focal / depth, Screen.height * 0.5f + local.y * focal / depth, local.z);
		}
	}

	public static class RectTransformUtility
	{
		// Plain: the screen point measured from the screen's centre, as for a full-screen canvas
		// at one unit per pixel.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = new Vector2(screenPoint.x - Screen.width * 0.5f, screenPoint.y - Screen.height * 0.5f);
			return true;
		}
	}

	public static class Screen
	{
		public static int width
		{
			get { return 1080; }
		}

		public static int height
		{
			get { return 1920; }
		}
	}
}
