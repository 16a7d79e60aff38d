// Stand-in for Unity's UnityEngine.Animator: parameters, layers and current states kept, state time advanced and StateMachineBehaviours called; no clips, no pose.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Plays no clips. Parameters are stored and read back; Play and CrossFade set a layer's current state (at once,
	/// with a clip of one second); each frame the states' time advances, the StateMachineBehaviours attached to them
	/// are called, and OnAnimatorMove and OnAnimatorIK go to the object's scripts.
	/// </summary>
	public class Animator : Behaviour
	{
		/// <summary>A layer: the name GetLayerIndex gave it, its weight, its current state and the state its behaviours last entered.</summary>
		internal sealed class Layer
		{
			internal string name;
			internal float weight;
			internal State current, entered;
		}

		/// <summary>One stay in a state; playing the same state again from a given time is a new stay.</summary>
		internal sealed class State
		{
			internal string name;
			internal float normalizedTime;
		}

		static uint[] crcTable;

		internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		internal readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		internal readonly HashSet<string> triggers = new HashSet<string>();
		internal readonly List<Layer> layers = new List<Layer> { new Layer { name = "Base Layer", weight = 1f } };
		internal readonly Dictionary<string, List<StateMachineBehaviour>> stateBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();
		internal readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
		internal readonly Dictionary<AvatarIKGoal, float> ikWeights = new Dictionary<AvatarIKGoal, float>();
		[NonSerialized] internal Vector3 lookAtPosition;
		[NonSerialized] internal float lookAtWeight;

		public float speed { get; set; } = 1f;

		public bool applyRootMotion { get; set; }

		/// <summary>True once the animator's object is live and the animator has woken.</summary>
		public bool isInitialized
		{
			get { return awoken && !destroyed && owner.isLive; }
		}

		/// <summary>Root motion of the last frame: none, as no clips play.</summary>
		public Vector3 deltaPosition
		{
			get { return Vector3.zero; }
		}

		public Quaternion deltaRotation
		{
			get { return Quaternion.identity; }
		}

		/// <summary>The object's own position (no avatar root).</summary>
		public Vector3 rootPosition
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>Unity's hash of a state or parameter name: the CRC32 of its UTF-8 bytes.</summary>
		public static int StringToHash(string name)
		{
			if (crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint i = 0; i < 256; i++)
				{
					uint c = i;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[i] = c;
				}
				crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)~crc;
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public void SetInteger(string name, int value)
		{
			ints[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		/// <summary>Moves the parameter towards the value, closing about two thirds of the gap over dampTime (first-order damping).</summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(name);
			floats[name] = dampTime > 0f ? current + (value - current) * deltaTime / (dampTime + deltaTime) : value;
		}

		public float GetFloat(string name)
		{
			float value;
			return floats.TryGetValue(name, out value) ? value : 0f;
		}

		/// <summary>Sets the trigger; with no controller to consume it, it stays set until ResetTrigger.</summary>
		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			triggers.Remove(name);
		}

		internal bool GetBool(string name)
		{
			bool value;
			return bools.TryGetValue(name, out value) && value;
		}

		internal int GetInteger(string name)
		{
			int value;
			return ints.TryGetValue(name, out value) ? value : 0;
		}

		internal bool IsTriggerSet(string name)
		{
			return triggers.Contains(name);
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		/// <summary>
		/// Makes the state current on the layer (layer -1 is the base layer) at once; its behaviours hear of it in the
		/// next animator step. Without a time, playing the current state again changes nothing.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			Layer l = LayerAt(Math.Max(0, layer));
			if (l.name != null && stateName.StartsWith(l.name + ".", StringComparison.Ordinal))
				stateName = stateName.Substring(l.name.Length + 1);
			bool fromStart = float.IsNegativeInfinity(normalizedTime);
			if (fromStart && l.current != null && l.current.name == stateName)
				return;
			l.current = new State { name = stateName, normalizedTime = fromStart ? 0f : normalizedTime };
		}

		/// <summary>Switches to the state at once, as Play does: there is no blending.</summary>
		public void CrossFade(string stateName, float transitionDuration)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		/// <summary>Does nothing: there is no recording to play back.</summary>
		public void StopPlayback()
		{
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (layerIndex < 0 || layerIndex >= layers.Count || layers[layerIndex].current == null)
				return new AnimatorStateInfo();
			return Info(layers[layerIndex], layers[layerIndex].current);
		}

		/// <summary>No clips: one entry named after the current state, or none before any Play.</summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (layerIndex < 0 || layerIndex >= layers.Count || layers[layerIndex].current == null)
				return new AnimatorClipInfo[0];
			return new[] { new AnimatorClipInfo(layers[layerIndex].current.name) };
		}

		/// <summary>"Base Layer" is 0; other names get 1, 2, ... in the order they are first asked for.</summary>
		public int GetLayerIndex(string layerName)
		{
			int index = layers.FindIndex(l => l.name == layerName);
			if (index >= 0)
				return index;
			index = layers.FindIndex(1, l => l.name == null);
			if (index < 0)
				index = layers.IndexOf(LayerAt(layers.Count));
			layers[index].name = layerName;
			return index;
		}

		public float GetLayerWeight(int layerIndex)
		{
			return layerIndex >= 0 ? LayerAt(layerIndex).weight : 0f;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			if (layerIndex >= 0)
				LayerAt(layerIndex).weight = weight;
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
		{
			ikPositions[goal] = goalPosition;
		}

		public void SetIKPositionWeight(AvatarIKGoal goal, float value)
		{
			ikWeights[goal] = value;
		}

		public void SetLookAtPosition(Vector3 lookAtPosition)
		{
			this.lookAtPosition = lookAtPosition;
		}

		public void SetLookAtWeight(float weight)
		{
			lookAtWeight = weight;
		}

		/// <summary>Attaches a new behaviour of the type to the named state ("State" or "Layer.State"), as a controller holds it.</summary>
		internal T AddBehaviour<T>(string stateName) where T : StateMachineBehaviour
		{
			T behaviour = (T)Activator.CreateInstance(typeof(T), true);
			behaviour.name = typeof(T).Name;
			List<StateMachineBehaviour> list;
			if (!stateBehaviours.TryGetValue(stateName, out list))
				stateBehaviours[stateName] = list = new List<StateMachineBehaviour>();
			list.Add(behaviour);
			return behaviour;
		}

		/// <summary>Steps every enabled animator on a live object; called each frame after Update.</summary>
		internal static void StepAnimators()
		{
			float deltaTime = Time.deltaTime;
			foreach (GameObject go in Engine.LiveObjects())
				foreach (Component c in go.components.ToArray())
				{
					Animator animator = c as Animator;
					if (animator != null && animator.enabled && animator.isInitialized)
						animator.Step(deltaTime);
				}
		}

		/// <summary>Exits and enters changed states, advances time, updates the current states, then sends the animator messages.</summary>
		void Step(float deltaTime)
		{
			for (int i = 0; i < layers.Count; i++)
			{
				Layer l = layers[i];
				if (l.entered == l.current)
					continue;
				State leaving = l.entered, entering = l.current;
				l.entered = entering;
				if (leaving != null)
					foreach (StateMachineBehaviour b in Behaviours(l, leaving))
						Call(() => b.OnStateExit(this, Info(l, leaving), i));
				foreach (StateMachineBehaviour b in Behaviours(l, entering))
					Call(() => b.OnStateEnter(this, Info(l, entering), i));
			}
			foreach (Layer l in layers)
				if (l.current != null)
					l.current.normalizedTime += deltaTime * speed;
			for (int i = 0; i < layers.Count; i++)
			{
				Layer l = layers[i];
				State state = l.current;
				if (state != null && state == l.entered)
					foreach (StateMachineBehaviour b in Behaviours(l, state))
						Call(() => b.OnStateUpdate(this, Info(l, state), i));
			}
			if (!isInitialized)
				return;
			Messages.Send(owner, "OnAnimatorMove", null);
			Messages.Send(owner, "OnAnimatorIK", 0);
		}

		Layer LayerAt(int index)
		{
			while (layers.Count <= index)
				layers.Add(new Layer());
			return layers[index];
		}

		static AnimatorStateInfo Info(Layer layer, State state)
		{
			return new AnimatorStateInfo(state.name, layer.name, state.normalizedTime);
		}

		List<StateMachineBehaviour> Behaviours(Layer layer, State state)
		{
			List<StateMachineBehaviour> found = new List<StateMachineBehaviour>(), list;
			if (stateBehaviours.TryGetValue(state.name, out list))
				found.AddRange(list);
			if (layer.name != null && stateBehaviours.TryGetValue(layer.name + "." + state.name, out list))
				found.AddRange(list);
			found.RemoveAll(b => b == null);
			return found;
		}

		/// <summary>Calls a behaviour; an exception is reported and the step goes on, as Unity logs it.</summary>
		static void Call(Action callback)
		{
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Engine.ReportException(e);
			}
		}
	}
}
