/*
 * Bundles a sender object, a method name and one untyped parameter.
 */
using UnityEngine;

public struct SWCallback
{
	public GameObject sender;

	public string method;

	public object parameter;
}
