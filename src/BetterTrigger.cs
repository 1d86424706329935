/*
 * Clears the animator bool named propName when the attached state exits, so a bool set elsewhere
 * acts like a one-shot trigger.
 */
using UnityEngine;

public class BetterTrigger : StateMachineBehaviour
{
    public string propName; 

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(propName, false);
    }
}
