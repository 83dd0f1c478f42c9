/*
 * Places a highlight over a target after an optional delay and wires its button to a caller's
 * action. A UI target gives its rect centre, and a world target gives its main-camera screen
 * point. The public offset is added once per show and then reset to zero, so a caller must set it
 * again before each ShowOnUI or ShowOnWorld call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TutorialHighlight : MonoBehaviour
{
    [SerializeField]
    private Button button;

    [SerializeField]
    private Image[] highlightParts;

    public Vector3 offset = Vector3.zero;

    public void SetHighlightCallback(System.Action onClick)
    {
        // Clearing first keeps repeated calls from stacking actions, and a null action leaves the
        // button with no listener.
        button.onClick.RemoveAllListeners();

        if (onClick == null)
            return;

        button.onClick.AddListener(() => { onClick(); });
    }

    public void ShowOnUI(Transform transform, float timer = 0)
    {
        StartCoroutine(ShowingOnUI(transform, timer));
    }

    public void ShowOnWorld(Transform transform, float timer = 0)
    {
        StartCoroutine(ShowingOnWorld(transform, timer));
    }

    private IEnumerator ShowingOnUI(Transform target, float timer = 0)
    {
        yield return StartCoroutine(ShowingTimer(timer));
        transform.position = GetPositionOnUI(target);
        transform.position += offset;
        // The offset applies to this show only.
        offset = Vector3.zero;
    }

    private IEnumerator ShowingOnWorld(Transform target, float timer = 0)
    {
        yield return StartCoroutine(ShowingTimer(timer));
        transform.position = GetPositionOnWorld(target);
        transform.position += offset;
        offset = Vector3.zero;
    }

    private IEnumerator ShowingTimer(float time)
    {
        // With a positive delay the parts are hidden during the wait, and alpha returns to 1
        // afterwards in every case.
        if (time > 0)
        {
            foreach (Image img in highlightParts)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
            }
        }
        yield return new WaitForSeconds(time);
        foreach (Image img in highlightParts)
        {
            img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
        }
    }

    private Vector3 GetPositionOnUI(Transform target)
    {
        Vector3 pos = target.position;
        RectTransform rt = target.GetComponent<RectTransform>();
        Vector3 vec = new Vector3(0.5f, 0.5f);
        // Moves from the pivot to the rect centre: a width of 200 with pivot x 0 gives 200 * (0 -
        // 0.5) = -100, so 100 is added to x.
        pos -= new Vector3(rt.rect.width * (rt.pivot.x - vec.x), rt.rect.height * (rt.pivot.y - vec.y));
        return pos;
    }

    private Vector3 GetPositionOnWorld(Transform target)
    {
        // Gives a screen-space point from the main camera.
        return Camera.main.WorldToScreenPoint(target.position);
    }

    void Awake()
    {

    }
}
