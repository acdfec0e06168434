/*
 * Animator state hooks for the end of a descent. On entry, gravity turns on and the rigidbody
 * moves 0.2 units along world X. On exit, the descending flag clears and gravity stays on.
 */
using UnityEngine;

public class EndDescend : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.GetComponent<Rigidbody>().useGravity = true;
        animator.GetComponent<Rigidbody>().position += Vector3.right * 0.2f;
    }
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<PlayerController>().isDescending = false;
        animator.GetComponent<Rigidbody>().useGravity = true;
    }
}
