/*
 * Deactivates its own GameObject whenever OnEnd is called.
 */
using UnityEngine;

public class RunawayBotText : MonoBehaviour
{
    public void OnEnd()
    {
        gameObject.SetActive(false);
    }
}
