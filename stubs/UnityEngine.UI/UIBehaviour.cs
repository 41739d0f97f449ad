// Stand-in for the UIBehaviour base of Unity's UI package, written for this project.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		/// <summary>True while the component is enabled and its GameObject active in the hierarchy.</summary>
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
