/*
 * Recycles this obstacle sprite once the player's character is more than 50 units above it,
 * checked on every physics step.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
public class ObstacleVisibility: MonoBehaviour, IVisible
{
    private Transform tr;

    void Start()
    {
        tr = transform;
    }

    public void OnBecameInvisible()
    {

    }

    void FixedUpdate()
    {
        // Player local y is compared against world y: an obstacle at 20 is recycled once the
        // player passes 70.
        if(Player.Contollers.character.transform.localPosition.y > tr.position.y + 50)
        {
            gameObject.Recycle();
        }
    }

    IEnumerator PushObject(float afterTime = 1f)
    {
        yield return new WaitForSeconds(afterTime);
        gameObject.Recycle();
    }
}
