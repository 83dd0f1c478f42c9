/*
 * A popup view whose presenting, dismissing, showing, hiding and initialization all do nothing, so
 * PopupDelegate.ShowPopup on this base type only instantiates and places the prefab.
 */
using UnityEngine;

namespace Garmerel
{
    namespace UI
    {
        public class Popup : UIView
        {
            public override void Dismiss(System.Action completion = null)
            {
            }

            public override void Hide()
            {
            }

            public override void Present(params object[] completion)
            {
                
            }

            public override void Show()
            {
            }

            protected override void Initialize()
            {
            }
        }
    }
}
