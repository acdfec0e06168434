/*
 * Animator state hooks for the end of a climb. While this state runs, the player's rigidbody
 * ignores gravity and is flagged as climbing. On exit it shifts 0.5 units toward negative world X
 * and both settings revert.
 */
using UnityEngine;

public class EndClimb : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.GetComponent<Rigidbody>().useGravity = false;
        animator.GetComponent<PlayerController>().isClimbing = true;
    }
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.GetComponent<Rigidbody>().position += Vector3.right * -0.5f;
        animator.GetComponent<Rigidbody>().useGravity = true;
        animator.GetComponent<PlayerController>().isClimbing = false;
    }    
}
