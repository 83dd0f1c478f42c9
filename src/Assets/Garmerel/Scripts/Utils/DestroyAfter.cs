using System.Collections;
using UnityEngine;

namespace Garmerel.Utils
{
	/// <summary>
	/// Destroy this instance after a few seconds.
	/// </summary>
	public class DestroyAfter : MonoBehaviour 
	{
		public float duration = 1;

		private void Start() 
		{
			StartCoroutine(DestroySelf(duration));
		}

		private IEnumerator DestroySelf(float time)
		{
			yield return new WaitForSeconds(duration);

			Destroy(gameObject);
		}
	}
}
