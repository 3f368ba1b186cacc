// Part of the stand-in for the Unity engine: animation components. Nothing is animated; they keep
// what is set on them, and every state reads as played to its end (normalized time 1), so code
// that waits for an animation to finish goes on.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public RuntimeAnimatorController()
		{
		}
	}

	public struct AnimatorStateInfo
	{
		private readonly string name_;
		private readonly float speed_;

		internal AnimatorStateInfo(string name, float speed)
		{
			name_ = name;
			speed_ = speed;
		}

		public float normalizedTime { get { return 1f; } }
		public float length { get { return 0f; } }
		public float speed { get { return speed_; } }
		public bool loop { get { return false; } }

		// The state is named after the last trigger set on the animator (or state played by name).
		public bool IsName(string name)
		{
			return name_ != null && name_ == name;
		}
	}

	public class Animator : Behaviour
	{
		private readonly List<string> triggers_ = new List<string>();
		private string state_;

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		// Triggers set and not yet consumed by a state change (none are consumed here).
		public IList<string> triggers { get { return triggers_; } }

		public void SetTrigger(string name)
		{
			if (!triggers_.Contains(name))
				triggers_.Add(name);
			state_ = name;
			Engine.RaiseAnimationEvents(this, name);
		}

		public void ResetTrigger(string name)
		{
			triggers_.Remove(name);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			state_ = stateName;
			Engine.RaiseAnimationEvents(this, stateName);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
		}

		public void Stop()
		{
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(state_, speed);
		}
	}

	public class Animation : Behaviour
	{
		public string clip { get; private set; }
		public bool isPlaying { get { return false; } }

		public bool Play()
		{
			return true;
		}

		public bool Play(string animation)
		{
			clip = animation;
			return true;
		}

		public void Stop()
		{
		}
	}
}
