using UnityEngine;

namespace Garmerel.Utils
{
	/// <summary>
	/// Sets action - DontDestroyOnLoad for object with attached script.
	/// </summary>
	public class DontDestroyOnLoad : MonoBehaviour
	{
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
