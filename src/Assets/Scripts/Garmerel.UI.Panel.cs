/*
 * Presents itself as the single active panel through PanelsDelegate, optionally moving under a
 * scroll container, and fills its grid with copies of an item prefab. Dismissal plays a hide
 * animation when an Animator is attached and otherwise destroys the object at once. Show and Hide
 * only toggle active state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garmerel
{
    namespace UI
    {
        [RequireComponent(typeof(FinishAnimationCallback))]
        public class Panel : UIView, IFinishAnimationNotificator
        {
            public GridLayoutGroup grid;
            public GameObject itemPrefab;
            public bool isScrollable;

            public override void Dismiss(System.Action completion = null)
            {
                // Clears listeners on the FinishAnimationCallback that RequireComponent guarantees
                // is present.
                GetFinishAnimationCallback().RemoveAllListeners();

                Animator animator = GetComponent<Animator>();

                // Only the branch without an Animator destroys the object; with one, the
                // GameObject is still alive when Dismiss returns.
                if(animator != null)
                {
                    animator.Play("HidePanel");
                }
                else
                {
                    DestroyIt();
                }
            }

            public virtual void DestroyIt()
            {
                Destroy(gameObject);
            }

            public override void Present(params object[] completion)
            {
                AudioManager.instance.PlaySound(AudioClips.ChangeWindow);

                // Registering dismisses the previously presented panel and hides the presented
                // window.
                PanelsDelegate.instance.SetPanelRef(this);

                if(isScrollable)
                {
                    // Falls back to the Canvas when no active ScrollablePanelParent exists.
                    var scrollableParent = GameObject.Find("ScrollablePanelParent");

                    if(scrollableParent != null)
                    {
                        transform.SetParent(GameObject.Find("ScrollablePanelParent").transform);
                    }
                    else
                    {
                        transform.SetParent(GameObject.Find("Canvas").transform);
                    }
                }
            }

            public override void Show()
            {
                gameObject.SetActive(true);
            }

            public override void Hide()
            {
                gameObject.SetActive(false);
            }

            protected override void Initialize(){}

            public virtual GameObject CreateItem()
            {
                GameObject go = Instantiate(itemPrefab) as GameObject;
                go.transform.SetParent(grid.transform);
                // SetParent keeps the world transform by default, so the scale is reset to one to
                // match the grid's space.
                go.transform.localScale = Vector3.one;

                return go;
            }

            public FinishAnimationCallback GetFinishAnimationCallback()
            {
                return GetComponent<FinishAnimationCallback>();
            }

            void Awake()
            {
                Initialize();
            }
        }
    }
}
