/*
 * Tests WeakEvent: Raise passes the sender and arguments to live handlers. Removed handlers are
 * not called, and handlers whose target was garbage collected are skipped and dropped from the
 * private listWeakDelegates list. Static handlers have no target, so they must survive that
 * pruning and still be removable. Action<int> makes the type's static initialiser throw an
 * ArgumentException, which surfaces as a TypeInitializationException.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using PriviZo.TransitionEffect;
using Xunit;

namespace TransitionEffect.Tests
{
    /// <summary>
    /// Weak events.
    /// </summary>
    public class WeakEventTests
    {
        class Listener
        {
            public object sender;
            public EventArgs args;
            public int calls;
            public void OnEvent(object s, EventArgs e) { sender = s; args = e; calls++; }
        }

        static int collectedCalls;
        class Collected
        {
            public void OnEvent(object s, EventArgs e) => collectedCalls++;
        }

        /// <summary>
        /// NoInlining keeps the Collected instance out of the calling test's frame. Then nothing
        /// but the weak entry refers to it, and GC.Collect can reclaim it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddCollectedListener(WeakEvent<EventHandler> evt) => evt.Add(new Collected().OnEvent);

        [Fact]
        public void RaiseCallsLiveHandlersOnly()
        {
            WeakEvent<EventHandler> evt = new WeakEvent<EventHandler>();
            Listener kept = new Listener(), removed = new Listener();
            evt.Add(kept.OnEvent);
            evt.Add(removed.OnEvent);
            AddCollectedListener(evt);
            evt.Remove(removed.OnEvent);
            GC.Collect();
            // Waiting for finalizers after the collection makes sure the Collected target is gone
            // before Raise runs.
            GC.WaitForPendingFinalizers();

            EventArgs args = new EventArgs();
            evt.Raise(this, args);

            Assert.Same(this, kept.sender);
            Assert.Same(args, kept.args);
            Assert.Equal(0, removed.calls);
            Assert.Equal(0, collectedCalls);
            IList handlers = (IList)typeof(WeakEvent<EventHandler>).GetField("listWeakDelegates", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(evt);
            // Only the kept handler is left in the list after Raise.
            Assert.Single(handlers);
        }

        static int staticCalls;
        static void OnStatic(object s, EventArgs e) => staticCalls++;

        [Fact]
        public void StaticHandlersAreNeitherPrunedNorRemovedTwice()
        {
            WeakEvent<EventHandler> evt = new WeakEvent<EventHandler>();
            Listener listener = new Listener();
            evt.Add(OnStatic);
            evt.Add(listener.OnEvent);
            evt.Remove(listener.OnEvent);
            AddCollectedListener(evt);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            staticCalls = 0;
            evt.Raise(this, EventArgs.Empty);
            evt.Raise(this, EventArgs.Empty);
            // Both raises reach the static handler, so it was not dropped along with the dead
            // entry.
            Assert.Equal(2, staticCalls);

            evt.Add(listener.OnEvent);
            evt.Remove(OnStatic);
            evt.Raise(this, EventArgs.Empty);
            // The count stays at 2 after OnStatic is removed, while the listener added again runs
            // once.
            Assert.Equal(2, staticCalls);
            Assert.Equal(1, listener.calls);
        }

        [Fact]
        public void ADelegateOfTheWrongFormIsRefused()
        {
            TypeInitializationException e = Assert.Throws<TypeInitializationException>(() => new WeakEvent<Action<int>>());
            Assert.IsType<ArgumentException>(e.InnerException);
        }
    }
}
