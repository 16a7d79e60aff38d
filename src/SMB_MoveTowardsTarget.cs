/*
 * Drives the animator's NavMeshAgent toward the enemy's current target on every update of the
 * state. Entering the state resumes the agent, and exiting sets the destination to the agent's own
 * position and stops it.
 */
using UnityEngine;
using SolriVia;

// The state updates its status to tell the character to move towards the target
public class SMB_MoveTowardsTarget : StateMachineBehaviour {
    public EnemyScript enemy;
    NavMeshAgent nav;

    public override void OnStateEnter ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        this.enemy = animator.GetComponent <EnemyScript> ();
        this.nav = animator.GetComponent <NavMeshAgent> ();
        nav.Resume ();
    }


    public override void OnStateUpdate ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        // enemy.target must stay set for as long as the state runs.
        nav.SetDestination (enemy.target.pos);
    }

    public override void OnStateExit ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        nav.SetDestination (nav.transform.position);
        nav.Stop ();
    }
}
