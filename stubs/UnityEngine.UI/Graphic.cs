// Stand-in for the graphics of Unity's UI package (Graphic, Image, RawImage, Text), written for
// this project. Nothing is drawn: each keeps the values the game sets and reads back.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		RectTransform m_RectTransform;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public RectTransform rectTransform
		{
			get { return m_RectTransform ?? (m_RectTransform = GetComponent<RectTransform>()); }
		}
	}

	public class Image : Graphic
	{
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public FillMethod fillMethod
		{
			get { return m_FillMethod; }
			set { m_FillMethod = value; }
		}

		/// <summary>The visible part, kept in 0..1.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class RawImage : Graphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = string.Empty;
		[SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
		[SerializeField] int m_ResizeTextMaxSize = 40;

		/// <summary>Never null: null is kept as an empty string.</summary>
		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public FontStyle fontStyle
		{
			get { return m_FontStyle; }
			set { m_FontStyle = value; }
		}

		public int resizeTextMaxSize
		{
			get { return m_ResizeTextMaxSize; }
			set { m_ResizeTextMaxSize = value; }
		}
	}
}
