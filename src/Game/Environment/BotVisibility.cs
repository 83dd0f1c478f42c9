/*
 * Once this bot has been seen, recycles it when its vertical gap to the player's camera passes 15
 * units.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BotVisibility : MonoBehaviour, IVisible
{
    private Transform tr;
    private bool isVisible = false;

    void Start()
    {
        tr = transform;
    }

    void OnBecameVisible()
    {
        isVisible = true;
    }

    public void OnBecameInvisible()
    {
        
    }

    void FixedUpdate()
    {
        // A bot that has not yet been visible is never recycled here.
        if(!isVisible)
        {
            return;
        }
        var distance = Mathf.Abs(Player.Contollers.camera.transform.localPosition.y- tr.position.y);

        if (distance > 15)
        {
            // The flag is cleared so that, if the object is enabled again, it waits to be seen
            // once more.
            isVisible = false;
            gameObject.Recycle();
        }
    }
}
