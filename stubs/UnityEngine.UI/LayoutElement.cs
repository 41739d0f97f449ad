// Stand-in for LayoutElement of Unity's UI package, written for this project. It keeps the sizes it
// is given; no layout is computed (-1 means "not set", as in the engine).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1f;
		public float minHeight = -1f;
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
		public float flexibleWidth = -1f;
		public float flexibleHeight = -1f;
	}
}
