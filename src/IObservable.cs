/*
 * An interface for a value that can be read and watched through callbacks.
 */
using System;
using UnityEngine.Assertions;

public interface IObservable<T>
{
	T				Get				();
	void 			addObserver		( Action<T> act );
	void 			removeObserver	( Action<T> act );
}
