/*
 * Event list that holds each handler's target through a WeakReference, so subscribing does not
 * keep the target alive. Handlers are stored as a weak target plus a MethodInfo and invoked by
 * reflection with (sender, e). Add, Remove and the copy taken by Raise all lock the same list.
 * Entries whose instance target has been collected are dropped during Remove and after any Raise
 * that finds one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PriviZo.TransitionEffect
{

    public class WeakEvent<T> where T : class
    {
        /// <summary>
        /// Runs once per closed type T, so an unsuitable T fails at first use of
        /// WeakEvent&lt;T&gt;, with the ArgumentException wrapped in a TypeInitializationException.
        /// </summary>
        static WeakEvent()
        {
            if (!typeof(T).IsSubclassOf(typeof(Delegate)))
                throw new ArgumentException("T must be a delegate type");

            MethodInfo invoke = typeof(T).GetMethod("Invoke");

            if (invoke == null || invoke.GetParameters().Length != 2)
                throw new ArgumentException("T must be a delegate type taking 2 parameters");

            ParameterInfo senderInfo = invoke.GetParameters()[0];
            // Object here is System.Object, the only Object in scope in this file.
            if (senderInfo.ParameterType != typeof(Object))
                throw new ArgumentException("The first delegate parameter must be of type 'object'");

            ParameterInfo argsInfo = invoke.GetParameters()[1];
            if (!typeof(EventArgs).IsAssignableFrom(argsInfo.ParameterType))
                throw new ArgumentException("The second delegate parameter must be derived from type 'EventArgs'");

            if (invoke.ReturnType != typeof(void))
                throw new ArgumentException("The delegate return type must be void.");
        }




        private List<WeakDelegate> listWeakDelegates = new List<WeakDelegate>();

        /// <summary>
        /// A static handler has a null target; the IsStatic checks below keep such entries from
        /// being treated as collected.
        /// </summary>
        private class WeakDelegate
        {
            private WeakReference refrence;
            private MethodInfo method;

            public WeakReference Refrence
            {
                set { refrence = value; }
                get { return refrence; }
            }

            public MethodInfo Method
            {
                set { method = value; }
                get { return method; }
            }


            public WeakDelegate(object target, MethodInfo methodInfo)
            {
                refrence = new WeakReference(target);
                method = methodInfo;
            }
        }

        /// <summary>
        /// Adding the same handler twice stores two entries, so it is raised twice; any exception
        /// is swallowed.
        /// </summary>
        public void Add(T eventHandler)
        {
            if (eventHandler != null)
            {
                try
                {
                    Delegate del = (Delegate)(object)eventHandler;
                    lock (listWeakDelegates)
                    {
                        WeakDelegate wDel = new WeakDelegate(del.Target, del.Method);
                        listWeakDelegates.Add(wDel);
                    }
                }
                catch
                { }
            }
        }
        public void Remove(T eventHandler)
        {
            if (eventHandler != null)
            {
                try
                {
                    Delegate del = (Delegate)(object)eventHandler;
                    lock (listWeakDelegates)
                    {
                        // Walks backwards so RemoveAt does not shift entries still to be visited.
                        // Dead instance entries are dropped on the way, and the loop stops after
                        // removing one matching entry.
                        for (int i = listWeakDelegates.Count - 1; i >= 0; i--)
                        {
                            WeakDelegate wDel = listWeakDelegates[i];
                            object o = wDel.Refrence.Target;

                            if (o == null && !wDel.Method.IsStatic)
                                listWeakDelegates.RemoveAt(i);

                            if (o == del.Target && wDel.Method == del.Method)
                            {
                                listWeakDelegates.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Removes only entries whose instance target was collected; static handlers stay.
        /// </summary>
        private void ClearUp()
        {
            try
            {
                lock (listWeakDelegates)
                {
                    listWeakDelegates.RemoveAll(delegate (WeakDelegate weakDelegate)
                    {
                        return (weakDelegate.Refrence != null && !weakDelegate.Refrence.IsAlive && !weakDelegate.Method.IsStatic);
                    }
                    );
                }
            }
            catch
            { }
        }

        public void Raise(object sender, EventArgs e)
        {
            WeakDelegate[] itens;
            // Handlers run on a copy, so they may Add or Remove during the raise without changing
            // the list being iterated; handlers added meanwhile are first called on the next
            // Raise.
            lock (listWeakDelegates)
                itens = listWeakDelegates.ToArray();

            if (itens == null || itens.Length == 0)
                return;
            object[] objs = new object[] { sender, e };

            bool flag = false;
            for (int i = 0; i < itens.Length; i++)
            {
                WeakDelegate sd = itens[i];
                if (sd.Refrence != null)
                {
                    object obj = sd.Refrence.Target;
                    if (!(obj == null && !sd.Method.IsStatic))
                    {
                        try
                        {
                            // An exception from one handler is swallowed so the remaining handlers
                            // still run.
                            sd.Method.Invoke(obj, objs);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // A collected target only sets the flag here; cleanup runs once after the
                        // loop.
                        flag = true;
                    }
                }
            }
            if (flag)
            {
                ClearUp();
            }
        }
    }
}
