// Stand-in for UnityEngine.Events' UnityEvent and UnityAction (engine stand-in).
namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public class UnityEvent
	{
		UnityAction mListeners;
		public void AddListener(UnityAction call) { mListeners += call; }
		public void RemoveListener(UnityAction call) { mListeners -= call; }
		public void Invoke() { if (mListeners != null) mListeners(); }
	}

	/// <summary>
	/// These generic events store listeners but have no Invoke, unlike Unity's, so nothing here
	/// ever calls what is added.
	/// </summary>
	public abstract class UnityEvent<T0>
	{
		UnityAction<T0> mListeners;
		public void AddListener(UnityAction<T0> call) { mListeners += call; }
		public void RemoveListener(UnityAction<T0> call) { mListeners -= call; }
	}

	public abstract class UnityEvent<T0, T1>
	{
		UnityAction<T0, T1> mListeners;
		public void AddListener(UnityAction<T0, T1> call) { mListeners += call; }
		public void RemoveListener(UnityAction<T0, T1> call) { mListeners -= call; }
	}

	public abstract class UnityEvent<T0, T1, T2>
	{
		UnityAction<T0, T1, T2> mListeners;
		public void AddListener(UnityAction<T0, T1, T2> call) { mListeners += call; }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { mListeners -= call; }
	}

	public abstract class UnityEvent<T0, T1, T2, T3>
	{
		UnityAction<T0, T1, T2, T3> mListeners;
		public void AddListener(UnityAction<T0, T1, T2, T3> call) { mListeners += call; }
		public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { mListeners -= call; }
	}
}
