/*
 * Hides this object, then shows it again after DelayBeforeShowing seconds; each PlayAnimation call
 * restarts the wait.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class DelayedAnimation : MonoBehaviour
{
	CoroutineHandle? _coroutine;
	public float DelayBeforeShowing = 1.5f;


	public void PlayAnimation()
	{
		// Kills a pending wait so that two coroutines cannot toggle the object against each other.
		if (_coroutine != null)
			Timing.KillCoroutines(_coroutine.Value);
		
	    _coroutine = Timing.RunCoroutine(AutoShow());
	}

	IEnumerator<float> AutoShow()
	{
        gameObject.SetActive(false);

        yield return Timing.WaitForSeconds(DelayBeforeShowing);
        gameObject.SetActive(true);
		
		_coroutine = null;
	}
}
