/// <summary>
/// Lets other code subscribe to one completion event, which NotifyOnShowAnimationComplete raises
/// and RemoveAllListeners clears of every subscriber.
/// </summary>
public class FinishAnimationCallback : UnityEngine.MonoBehaviour
{
    public delegate void AnimationCompleteHandler();
    public event AnimationCompleteHandler onShowAnimationComplete;

    public void NotifyOnShowAnimationComplete()
    {
        if (onShowAnimationComplete != null)
        {
            onShowAnimationComplete();
        }
    }

    public void RemoveAllListeners()
    {
        onShowAnimationComplete = null;
    }
}
