// Stand-in for the Unity engine's rendering parts (Material, Renderer, MeshRenderer,
// SpriteRenderer, Sprite, Texture, ParticleSystem, Camera), written for this project. Nothing is
// drawn: each keeps the values the game sets and reads back.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Named shader properties; GetFloat / GetColor of an unset name give 0 / clear.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
		}

		public Material(Shader shader) { }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string property, Color value) { colors[property] = value; }
		public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : default;
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0f;
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		bool ownMaterial;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; ownMaterial = false; }
		}

		/// <summary>The first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (!ownMaterial && m_Material != null)
				{
					m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
					ownMaterial = true;
				}
				return m_Material;
			}
			set { m_Material = value; ownMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public sealed class Shader : Object
	{
		Shader() { }

		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class Sprite : Object
	{
		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
	}

	/// <summary>Records whether it plays; no particles.</summary>
	public sealed class ParticleSystem : Component
	{
		[SerializeField] Color m_StartColor = Color.white;
		bool playing;

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public bool isPlaying => playing;

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>A plain mapping: 100 screen pixels a world unit, z kept.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(position.x / 100f, position.y / 100f, position.z);
	}
}
