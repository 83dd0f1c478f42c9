using UnityEngine;

namespace Garmerel
{
    namespace UI
    {
        public abstract class UIView : MonoBehaviour
        {
            public abstract void Present(params object[] completion);

            public abstract void Dismiss(System.Action completion = null);

            public abstract void Show();

            public abstract void Hide();

            protected abstract void Initialize();
        }

        public interface IFinishAnimationNotificator
        {
            FinishAnimationCallback GetFinishAnimationCallback();
        }
    }
}
