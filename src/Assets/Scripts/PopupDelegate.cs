/*
 * Creates popups by type: ShowPopup picks the prefab for the PopupType from PopupData,
 * instantiates it centred under the scene Canvas, calls Present on its Popup component and returns
 * that component. Unlike PanelsDelegate, it keeps no reference to popups it has shown, so several
 * can exist at once.
 */
using UnityEngine;

namespace Garmerel
{
    namespace UI
    {
        [RequireComponent(typeof(PopupData))]
        public class PopupDelegate : MonoBehaviour
        {
            public enum PopupType
            {
                Achievement,
                Record,
                QuestComplete,
                BeaInfo,
                Tutorial
            }
            
            /// <summary>
            /// Set in Awake; the most recently awakened PopupDelegate becomes the instance.
            /// </summary>
            public static PopupDelegate instance
            {
                get;
                private set;
            }

            private PopupData popupData;
            private Canvas canvas;

            void Awake()
            {
                instance = this;
                popupData = GetComponent<PopupData>();
            }

            public Popup ShowPopup(PopupType type)
            {
                GameObject go = null;

                switch(type)
                {
                    case PopupType.Achievement:
                    {
                        go = InstantiatePopup(popupData.prefabs.achievement);
                    }
                    break;
                    case PopupType.BeaInfo:
                    {
                        go = InstantiatePopup(popupData.prefabs.beaInfo);
                    }
                    break;
                    case PopupType.QuestComplete:
                    {
                        go = InstantiatePopup(popupData.prefabs.questComplete);
                        // Applied after InstantiatePopup reset the scale to one, so this popup
                        // appears 1.3 times larger in width and height.
                        go.transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);
                    }
                    break;
                    case PopupType.Record:
                    {
                        go = InstantiatePopup(popupData.prefabs.newRecord);
                    }
                    break;
                    case PopupType.Tutorial:
                    {
                        go = InstantiatePopup(popupData.prefabs.tutorial);
                    }
                    break;
                }

                // GetComponent finds a Popup or any subclass on the instance root.
                var p = go.GetComponent<Popup>();
                p.Present();
                
                return p;
            }

            private GameObject InstantiatePopup(Transform prefab)
            {
                Transform item = Instantiate(prefab) as Transform;

                // Cached after the first lookup; a destroyed Canvas compares equal to null in
                // Unity, so it is found again.
                if(canvas == null)
                {
                    canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
                }

                item.transform.SetParent(canvas.transform);
                // Resets local position and scale because SetParent keeps the world transform by
                // default.
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;

                return item.gameObject;
            }
        }
    }
}
