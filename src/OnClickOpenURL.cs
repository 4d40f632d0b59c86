/*
 * Makes a button open a configured URL in a new browser tab of the hosting web page, and keeps the
 * button's object hidden for a delay when it starts before showing it. The delayed show works as
 * in the scene-loading button. A click builds a JavaScript call from the escaped URL, then plays a
 * sound and logs an analytics event when those managers exist.
 */
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Button))]
public class OnClickOpenURL : MonoBehaviour 
{

	///--------------------------------------------------------------------

	public string URLToGoTo;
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
		_coroutine = null;
	}

	void OnButtonPressed()
	{
		// Backslashes are escaped first so the ones added for quotes and line breaks are not
		// doubled. For example, a"b becomes a\"b, which keeps the URL inside the JavaScript string
		// literal. A null URL becomes empty.
		string escapedUrl = (URLToGoTo ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r");
		// ExternalEval runs this text as JavaScript in the page that hosts the player.
		Application.ExternalEval(string.Format("window.open(\"{0}\",\"_blank\")", escapedUrl));
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.PlayButtonPress();
		}

		if (AnalyticsManager.Instance != null)
		{
			// The event records the URL as entered, not the escaped form.
			AnalyticsManager.Instance.SendCustomEvent("URLOpened", new Dictionary<string, object>
			{
				{"Url", URLToGoTo}
			});
		}
	}

	#endregion
}
