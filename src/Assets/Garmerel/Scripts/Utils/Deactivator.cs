using UnityEngine;

namespace Garmerel.Utils
{
	/// <summary>
	/// Simple GameObject Deactivator. Used for animations.
	/// </summary>
	public class Deactivator : MonoBehaviour
	{
		public void Perform()
		{
			gameObject.SetActive(false);
		}
	}
}
