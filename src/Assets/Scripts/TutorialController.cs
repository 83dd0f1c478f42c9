/*
 * Runs a one-time, distance-driven tutorial. Each frame it compares the player character's
 * passDistance with rising thresholds, and the first time each is passed it sets a one-shot flag,
 * bumps completedSteps and may change the hand hint. The flags and counter are static, so all
 * instances share them. Passing the last threshold marks the level tutorial complete, so a later
 * Awake skips straight to six steps.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour 
{
    public static int completedSteps = 0;

    public GameObject Hand;
    private Animator animator;

    private static bool isSwipePresented;
    private static bool isEatPresented;
    private static bool isRamPresented;
    private static bool isJumpPresented;
    private static bool isDangerPresented;
    private static bool isTakePresented;

    void Awake()
    {
        animator = Hand.GetComponent<Animator>();

        // Disabling the component stops Update, so no hints play.
        if (TutorialManager.Instance.levelTutorialIsComplete)
        {
            completedSteps = 6;
            enabled = false;
        }
    }

    void Update()
    {
        if (Player.Contollers.character == null)
            return;

        // Each threshold is checked on its own, so jumping from 4 to 12 in one frame fires both
        // swipe and eat, adding 2.
        if (Player.Contollers.character.passDistance > 5 && !isSwipePresented)
        {
            Hand.SetActive(true);
            animator.Play("swipe");
            isSwipePresented = true;
            completedSteps++;
        }

        if (Player.Contollers.character.passDistance > 10 && !isEatPresented)
        {
            isEatPresented = true;
            completedSteps++;
        }	

        if (Player.Contollers.character.passDistance > 23 && !isRamPresented)
        {
            isRamPresented = true;
            completedSteps++;
        }

        if (Player.Contollers.character.passDistance > 28 && !isJumpPresented)
        {
            // The jump hint follows the player's jump-input setting.
            if (UserData.instance.jumpOnTap)
            {
                animator.Play("tap");
            }
            else
            {
                animator.Play("swipe_up");
            }
            isJumpPresented = true;
            completedSteps++;
        }

        if (Player.Contollers.character.passDistance > 33 && !isDangerPresented)
        {
            // The hand stays hidden from distance 33 onward.
            Hand.SetActive(false);
            isDangerPresented = true;
            completedSteps++;
        }

        if (Player.Contollers.character.passDistance > 39 && !isTakePresented)
        {
            isTakePresented = true;
            completedSteps++;
            TutorialManager.Instance.levelTutorialIsComplete = true;
        }

    }
}
