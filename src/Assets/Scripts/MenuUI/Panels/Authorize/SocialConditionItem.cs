/*
 * Drives one social-condition row: Complete marks it done by locking its button, swapping the
 * marker image to the completed sprite, setting isCompleted and recoloring the background with the
 * disabled color.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialConditionItem : MonoBehaviour
{
    [SerializeField]
    private GameObject conditionBtn;
    [SerializeField]
    private Image completeMarker;
    [SerializeField]
    private Sprite markerSprite;
    [SerializeField]
    private Image background;
    [SerializeField]
    private Color disabledColor;
    public bool isCompleted;
    
    void Awake()
    {
        conditionBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            return;
        });
    }

    public void Complete (){
        conditionBtn.GetComponent<Button>().interactable = false;
        completeMarker.sprite = markerSprite;
        isCompleted = true;
        background.color = disabledColor;
    }
}
