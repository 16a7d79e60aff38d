using UnityEngine;
using Xunit;

/// <summary>The animator's state behaviours, driven by its state changes.</summary>
public class AnimatorBehaviourTests : GameTest
{
	/// <summary>
	/// Counts the "Ping" messages that SMB_SendMessage sends to the animator's object.
	/// </summary>
	class Receiver : MonoBehaviour
	{
		public int calls;

		void Ping()
		{
			calls++;
		}
	}

	[Fact]
	public void StateBehavioursActOnEnterUpdateAndExit()
	{
		Animator anim = Make<Animator>("Enemy");
		Receiver receiver = anim.gameObject.AddComponent<Receiver>();
		SMB_RandomizeInt randomInt = Engine.AddStateBehaviour<SMB_RandomizeInt>(anim, "Idle");
		randomInt.intParameter = "Variant";
		// With maxValue 1, the test expects 0 as the only result.
		randomInt.maxValue = 1;
		SMB_RandomizeFloat randomFloat = Engine.AddStateBehaviour<SMB_RandomizeFloat>(anim, "Idle");
		randomFloat.floatParam = "Blend";
		// A max of 0 pins the random float to 0, overwriting the 3 set below.
		randomFloat.maxValue = 0f;
		SMB_TriggerAfterTime timer = Engine.AddStateBehaviour<SMB_TriggerAfterTime>(anim, "Idle");
		timer.triggerToSet = "Attack";
		// The 0.5 s countdown leaves the trigger unset at 0.3 s and set by 0.6 s.
		timer.countdownTime = 0.5f;
		SMB_SendMessage message = Engine.AddStateBehaviour<SMB_SendMessage>(anim, "Attack");
		message.message = "Ping";
		message.onEnter = message.onExit = true;
		SMB_ResetTrigger reset = Engine.AddStateBehaviour<SMB_ResetTrigger>(anim, "Attack");
		reset.trigger = "Attack";
		// Resetting on enter clears the trigger that led into Attack, so it does not fire again.
		reset.onEnter = true;
		anim.SetFloat("Blend", 3f);

		anim.Play("Idle");
		Engine.RunFor(0.3f);
		Assert.Equal(0, anim.GetInteger("Variant"));
		Assert.Equal(0f, anim.GetFloat("Blend"));
		Assert.False(anim.IsTriggerSet("Attack"));
		Engine.RunFor(0.3f);
		Assert.True(anim.IsTriggerSet("Attack"));

		anim.Play("Attack");
		Engine.Run(1);
		Assert.False(anim.IsTriggerSet("Attack"));
		// onEnter gives the first Ping. onExit gives the second one, when play returns to Idle.
		Assert.Equal(1, receiver.calls);
		anim.Play("Idle");
		Engine.Run(1);
		Assert.Equal(2, receiver.calls);
	}
}
