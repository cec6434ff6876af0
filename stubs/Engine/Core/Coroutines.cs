// Stand-in for the Unity engine: the things a coroutine can wait for.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// A running coroutine; a routine that yields it waits until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;
	}

	// Waits the given seconds of scaled time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Resumes after LateUpdate of the frame.
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// Waits while keepWaiting is true (checked once a frame).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// Waits until isDone; the service that makes it sets isDone.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
