/*
 * Runs a Unity yield instruction as a coroutine and exposes it as an observable that emits the
 * instruction once after it finishes, then completes.
 */
using System;
using System.Collections;
using UnityEngine;

public static class ObservableYield
{
    public static UniRx.IObservable<YieldInstruction> FromYieldInstruction(Func<YieldInstruction> instruction)
    {
        // The factory is called inside the lambda, so each coroutine start gets a new instruction.
        return UniRx.Observable.FromCoroutine<YieldInstruction>(observer => WrapYieldInstruction(instruction(), observer));
    }

    static IEnumerator WrapYieldInstruction(YieldInstruction instruction, UniRx.IObserver<YieldInstruction> observer)
    {
        yield return instruction;

        observer.OnNext(instruction);
        observer.OnCompleted();
    }
}
