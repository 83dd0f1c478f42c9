/*
 * A window that registers with WindowsDelegate on Present and, on Dismiss, unregisters and
 * restores what lay beneath it before destroying itself. With no superView set, it reshows the
 * presented panel and back button, or failing that rebuilds the locations panel in the main menu
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garmerel
{
    namespace UI
    {
        [RequireComponent(typeof(FinishAnimationCallback))]
        public class Window : UIView, IFinishAnimationNotificator
        {
            public Window superView;

            public override void Dismiss(System.Action completion = null)
            {
                GetFinishAnimationCallback().RemoveAllListeners();

                WindowsDelegate.instance.RemoveWindowRef(this);
                
                // A window with a superView restores nothing here.
                if(superView != null)
                {

                }
                else if(PanelsDelegate.instance.GetPresentedPanel() != null)
                {
                    MenuUI.ShowBackButton();
                    PanelsDelegate.instance.GetPresentedPanel().Show();
                }
                else if(SceneManager.instance.scene == Scenes.MainMenuScene)
                {
                    PanelsDelegate.instance.ShowLocations();
                }

                // The completion runs before Destroy, and Destroy only takes effect at the end of
                // the frame, so the callback can still use this window.
                if(completion != null)
                    completion();

                Destroy(gameObject);
            }

            public override void Present(params object[] completion)
            {
                WindowsDelegate.instance.AddWindowRef(this);
            }

            public override void Show()
            {
                gameObject.SetActive(true);
            }

            public override void Hide()
            {
                // Unity's overloaded comparison treats a destroyed window as null, so hiding one
                // that is already destroyed is skipped.
                if(this != null)
                {
                    gameObject.SetActive(false);
                }
            }

            public FinishAnimationCallback GetFinishAnimationCallback()
            {
                return GetComponent<FinishAnimationCallback>();
            }

            protected override void Initialize() {}

            void Awake()
            {
                Initialize();
            }

            protected void ExecuteCommand(ICommand command, params object[] args)
            {
                command.Execute(args);
            }
        }
    }
}
