// Stand-in for the engine (UnityEngine.MonoBehaviour): no engine here. Coroutines started with
// StartCoroutine are kept in a list that the host steps once per frame with StepCoroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour
	{
		private static readonly List<Stack<IEnumerator>> coroutines_ = new List<Stack<IEnumerator>>();

		/// <summary>
		/// Runs the coroutine up to its first yield now, as the engine does, and keeps it for the
		/// following frames. Any yielded value means "next frame"; a yielded IEnumerator runs as a
		/// sub-coroutine and the caller continues when it ends.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Stack<IEnumerator> stack = new Stack<IEnumerator>();
			stack.Push(routine);
			if (Step(stack))
			{
				coroutines_.Add(stack);
			}
		}

		/// <summary>Host-facing: advances every running coroutine by one frame.</summary>
		public static void StepCoroutines()
		{
			List<Stack<IEnumerator>> running = new List<Stack<IEnumerator>>(coroutines_);
			foreach (Stack<IEnumerator> stack in running)
			{
				if (!Step(stack))
				{
					coroutines_.Remove(stack);
				}
			}
		}

		// One frame of a coroutine; false when it has ended.
		private static bool Step(Stack<IEnumerator> stack)
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				return true;
			}
			return false;
		}
	}
}
