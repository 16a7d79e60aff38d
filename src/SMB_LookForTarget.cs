/*
 * While the state runs, an enemy that has no target takes the player as its target once the player
 * comes within sightRange. It then fires the optional trigger.
 */
using UnityEngine;
using SolriVia;

public class SMB_LookForTarget : StateMachineBehaviour {
    public float sightRange = 10f;
    public string setTriggerOnFind;
    EnemyScript enemy;

    public override void OnStateEnter ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        this.enemy = animator.GetComponent <EnemyScript> ();
    }

    public override void OnStateUpdate ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        if (enemy && enemy.target == null 
            && Vector3.Distance (Player.instance.transform.position, animator.transform.position) < this.sightRange) {
            enemy.TargetPlayer (false);
            // An empty trigger name skips SetTrigger.
            if (this.setTriggerOnFind != string.Empty)
                animator.SetTrigger (this.setTriggerOnFind);
        }
    }
}
