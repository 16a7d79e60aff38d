// Stand-in for Unity's UnityEngine.StateMachineBehaviour: a script on an animator state, called by the Animator as its states change.
namespace UnityEngine
{
	/// <summary>
	/// Attached to a state (Engine.AddStateBehaviour); the Animator calls OnStateEnter when the state becomes current,
	/// OnStateUpdate each frame while it is, and OnStateExit when another state replaces it. Sub-state machines are not
	/// modelled, so OnStateMachineEnter and OnStateMachineExit are never called.
	/// </summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{
		}

		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{
		}
	}
}
