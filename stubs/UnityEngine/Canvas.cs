// Stand-in for the Unity engine's Canvas and CanvasGroup, written for this project. Nothing is
// drawn: they keep the values the game and the UI stand-in read.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		[SerializeField] float m_ScaleFactor = 1f;
		[SerializeField] Camera m_Camera;

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value; }
		}

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}
	}
}
