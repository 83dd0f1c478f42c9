/*
 * Recycles this decoration once the player's character is more than 50 units above it, checked on
 * every physics step.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class DecoreVisibility : MonoBehaviour, IVisible
{
	private Transform tr;

	private void Start () 
	{
		tr = transform;	
	}

	private void FixedUpdate(){
		if(Player.Contollers.character.transform.localPosition.y > tr.position.y + 50){
			gameObject.Recycle();
		}
	}

	public void	OnBecameInvisible(){}

	IEnumerator PushObject(float afterTime = 0.5f)
    {
        yield return new WaitForSeconds(afterTime);
        gameObject.Recycle();
    }
}
