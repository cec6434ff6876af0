// Stand-in for the Unity engine: UnityEngine.UI graphics (Graphic, Text, Image) and effects (Shadow,
// Outline). Nothing is drawn; the values are held.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		// The material set, or null for the default one.
		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public virtual Texture mainTexture
		{
			get { return WhiteTexture(); }
		}

		static Texture2D s_WhiteTexture;

		// Stands for Unity's white texture that a graphic without a texture of its own draws with.
		protected static Texture2D WhiteTexture()
		{
			if (s_WhiteTexture == null)
				s_WhiteTexture = new Texture2D(1, 1);
			return s_WhiteTexture;
		}
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = string.Empty;
		[SerializeField] Font m_Font;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = System.Math.Clamp(value, 0f, 1f); }
		}

		// The sprite's texture, or the white texture when there is no sprite.
		public override Texture mainTexture
		{
			get { return m_Sprite != null ? m_Sprite.texture : WhiteTexture(); }
		}
	}

	public class Shadow : UIBehaviour
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; }
		}
	}

	public class Outline : Shadow
	{
	}
}
