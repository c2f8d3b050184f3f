// Stand-in for UnityEngine.Events: a UnityEvent calls the calls that a scene or prefab wired (persistent calls,
// kept by Instantiate with their targets in the clone), then the listeners added at run time.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events {
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase {
		List<KeyValuePair<Object, MethodInfo>> persistent = new List<KeyValuePair<Object, MethodInfo>>();

		// What the editor writes: a public method (with no parameter, or one that takes the event's argument) or a
		// property's setter, of the target.
		public void AddPersistentListener(Object target, string methodName) {
			MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, new System.Type[0])
				?? target.GetType().GetProperty(methodName)?.GetSetMethod()
				?? target.GetType().GetMethods().First(x => x.Name == methodName && x.GetParameters().Length == 1);
			persistent.Add(new KeyValuePair<Object, MethodInfo>(target, m));
		}

		internal UnityEventBase Remapped(Dictionary<Object, Object> map) {
			UnityEventBase copy = (UnityEventBase)System.Activator.CreateInstance(GetType());
			copy.persistent = persistent.Select(p => new KeyValuePair<Object, MethodInfo>(map.TryGetValue(p.Key, out Object c) ? c : p.Key, p.Value)).ToList();
			return copy;
		}

		protected void InvokePersistent(object arg) {
			foreach (var p in persistent.ToList()) {
				if (p.Key == null) continue;
				try {
					p.Value.Invoke(p.Key, p.Value.GetParameters().Length == 1 ? new[] { arg } : null);
				} catch (TargetInvocationException e) {
					Debug.LogError(e.InnerException);
				}
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase {
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void Invoke(T0 arg0) {
			InvokePersistent(arg0);
			foreach (UnityAction<T0> call in listeners.ToList()) call(arg0);
		}
	}
}
