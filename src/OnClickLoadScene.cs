/*
 * Makes a button load a named scene when clicked, and keeps the button's object hidden for a delay
 * when it starts before showing it again. Awake wires the click handler and starts the delayed
 * show. The click handler also plays a button sound and sends an analytics event naming the scene,
 * each only when its manager instance exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MovementEffects;
using System.Collections.Generic;

[RequireComponent(typeof(Button))]
public class OnClickLoadScene : MonoBehaviour {

	///--------------------------------------------------------------------

	public string SceneToGoTo;
	private CoroutineHandle? _coroutine;
	public float DelayBeforeShowing = 1.5f;

	///--------------------------------------------------------------------

	#region MonoBehaviour Methods

	private void Awake()
	{
		GetComponent<Button>().onClick.AddListener(OnButtonPressed);
		PlayAnimation();
	}	

	#endregion

	///--------------------------------------------------------------------

	#region Main Methods

	public void PlayAnimation()
	{
		// Any show that is still pending is cancelled first, so two coroutines never toggle the
		// object at once.
		if (_coroutine != null)
		{
			Timing.KillCoroutines(_coroutine.Value);
		}
		
		_coroutine = Timing.RunCoroutine(AutoShow());
	}

	/// <summary>
	/// Auto-show the object after a certain amount of time, without animations.
	/// </summary>
	IEnumerator<float> AutoShow()
	{
		gameObject.SetActive(false);
		yield return Timing.WaitForSeconds(DelayBeforeShowing);
		gameObject.SetActive(true);
		// Clearing the handle on completion means a later restart skips the kill.
		_coroutine = null;
	}

	void OnButtonPressed()
	{
		SceneManager.LoadScene(SceneToGoTo);

		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.PlayButtonPress();
		}

		if (AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.SendCustomEvent("SceneTransitionTo", new Dictionary<string, object>
			{
				{"Scene", SceneToGoTo}
			});
		}
	}

	#endregion
}
