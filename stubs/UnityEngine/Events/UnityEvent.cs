// Part of the stand-in for the Unity engine: events with listeners added from code (the editor's
// persistent listeners do not exist here). Invoke calls the listeners in the order they were added.
// As in the engine, a copy made by Instantiate starts without the listeners added from code: they
// are kept outside the event object, by its identity.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public abstract class UnityEventBase
	{
		private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> listeners_ = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

		private List<Delegate> Listeners()
		{
			return listeners_.GetValue(this, e => new List<Delegate>());
		}

		protected void AddCall(Delegate call)
		{
			if (call != null)
				Listeners().Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			List<Delegate> l = Listeners();
			int i = l.LastIndexOf(call);
			if (i >= 0)
				l.RemoveAt(i);
		}

		// A copy, so a listener may add or remove listeners while the event runs.
		protected Delegate[] Calls()
		{
			return Listeners().ToArray();
		}

		public void RemoveAllListeners()
		{
			Listeners().Clear();
		}

		public int GetPersistentEventCount()
		{
			return 0;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent()
		{
		}

		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			foreach (Delegate d in Calls())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Calls())
				((UnityAction<T0>)d)(arg0);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in Calls())
				((UnityAction<T0, T1>)d)(arg0, arg1);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (Delegate d in Calls())
				((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
		}
	}
}
