// Stand-in for the NGUI UI kit: a button whose click runs the handler named on it, on its target.
using System;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose click handler is running (null otherwise).</summary>
	public static UIButton current;

	public bool isEnabled = true;
	public MonoBehaviour target;
	public string methodName;

	/// <summary>The finger's tap, as NGUI's onClick: nothing happens on a disabled button.</summary>
	public void Click()
	{
		if (!isEnabled) return;
		current = this;
		((Action)Delegate.CreateDelegate(typeof(Action), target, methodName))();
		current = null;
	}
}
