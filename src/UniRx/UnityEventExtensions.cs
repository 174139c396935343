/*
 * Extension methods turn UnityEvent instances of zero to four arguments into UniRx observables
 * through Observable.FromEvent. Each one passes three lambdas: one wraps the observer's callback
 * in a matching UnityAction, one adds that action as a listener, and one removes it. Subscribing
 * attaches a listener, and disposing the subscription detaches that same action.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        /// <summary>Convert UnityEvent to UniRx.IObservable.</summary>
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            // The zero-argument form emits Unit for each invocation, because the event has no
            // payload to carry.
            return Observable.FromEvent<UnityAction>(
                h => new UnityAction(h),
                h => unityEvent.AddListener(h),
                h => unityEvent.RemoveListener(h));
        }

        /// <summary>Convert UnityEvent to UniRx.IObservable.</summary>
        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            // The one-argument action is passed through as the element, with no tuple around it.
            return Observable.FromEvent<UnityAction<T>, T>(
                h => new UnityAction<T>(h),
                h => unityEvent.AddListener(h),
                h => unityEvent.RemoveListener(h));
        }

        /// <summary>Convert UnityEvent to UniRx.IObservable.</summary>
        public static IObservable<Tuple<T0, T1>> AsObservable<T0, T1>(this UnityEvent<T0, T1> unityEvent)
        {
            // Events with two or more arguments are packed into one Tuple per invocation, so the
            // stream still carries a single value; Tuple.Create(t0, t1) keeps both arguments in
            // order.
            return Observable.FromEvent<UnityAction<T0, T1>, Tuple<T0, T1>>(
                h => new UnityAction<T0, T1>((t0, t1) => h(Tuple.Create(t0, t1))),
                h => unityEvent.AddListener(h),
                h => unityEvent.RemoveListener(h));
        }

        /// <summary>Convert UnityEvent to UniRx.IObservable.</summary>
        public static IObservable<Tuple<T0, T1, T2>> AsObservable<T0, T1, T2>(this UnityEvent<T0, T1, T2> unityEvent)
        {
            return Observable.FromEvent<UnityAction<T0, T1, T2>, Tuple<T0, T1, T2>>(
                h => new UnityAction<T0, T1, T2>((t0, t1, t2) => h(Tuple.Create(t0, t1, t2))),
                h => unityEvent.AddListener(h),
                h => unityEvent.RemoveListener(h));
        }

        /// <summary>Convert UnityEvent to UniRx.IObservable.</summary>
        public static IObservable<Tuple<T0, T1, T2, T3>> AsObservable<T0, T1, T2, T3>(this UnityEvent<T0, T1, T2, T3> unityEvent)
        {
            return Observable.FromEvent<UnityAction<T0, T1, T2, T3>, Tuple<T0, T1, T2, T3>>(
                h => new UnityAction<T0, T1, T2, T3>((t0, t1, t2, t3) => h(Tuple.Create(t0, t1, t2, t3))),
                h => unityEvent.AddListener(h),
                h => unityEvent.RemoveListener(h));
        }
    }
}
