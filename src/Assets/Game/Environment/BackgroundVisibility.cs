/*
 * Recycles this background object once the player's character has moved more than 70 units above
 * it.
 */
using System.Collections;
using UnityEngine;

public class BackgroundVisibility : MonoBehaviour, IVisible
{
	private Transform tr;

	private void Start () 
	{
		tr = transform;	
	}

	public void	OnBecameInvisible()
	{

	}

    private void FixedUpdate()
    {
        // The player's local y is compared with this object's world y; with the object at y 10,
        // recycling starts once the player passes 80.
        if (Player.Contollers.character.transform.localPosition.y > tr.position.y + 70)
        {
            gameObject.Recycle();
        }
    }

    IEnumerator PushObject(float afterTime = 0.5f)
    {
        yield return new WaitForSeconds(afterTime);
        gameObject.Recycle();
    }
}
