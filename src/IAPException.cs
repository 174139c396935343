/*
 * Exception that carries only a message and adds no members of its own.
 */
using System;
using UnityEngine;
using UniRx;

public class IAPException : Exception {
	public IAPException(string message) : base(message) {}
}
