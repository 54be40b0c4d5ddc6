// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listeners are copied by Instantiate, as Unity copies the inspector's.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        /// <summary>
        /// AddListener fills this serialized list, so clones keep runtime listeners; Unity copies
        /// only persistent ones.
        /// </summary>
        [SerializeField] private List<TAction> calls = new List<TAction>();

        public void AddListener(TAction call) { calls.Add(call); }
        public void RemoveListener(TAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        protected TAction[] Calls { get { return calls.ToArray(); } }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var call in Calls) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var call in Calls) call(arg0); }
    }
}
