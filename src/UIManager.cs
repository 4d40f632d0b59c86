/*
 * Drives the game's on-screen UI. At startup it hides the prayer prompt and both game-over panels
 * and shows the how-to-play panel under a blocker. Clicking that panel's button removes both and
 * starts the game. It also spawns lightning sprites near a world point and moves each one to a
 * fixed screen destination before destroying it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine.UI;

public class UIManager : Singleton<UIManager>
{
	///--------------------------------------------------------------------

	public Animator FillBarAnimator;
	public GameObject PrayQTE;
	public GameObject HowToPlay;
	public Button HowToPlayButton;

	public GameObject BoltParent;
	public RectTransform LightningDestination;
	public Image[] LightningSprites;
	public AnimationCurve LightningCurve;
	public Single LightningBoltDuration = 0.7f;
	
	public GameObject GameOverEaten;
	public GameObject GameOverEnergy;

	public Text[] PointsText;
	public GameObject Blocker;

	///--------------------------------------------------------------------
	
	#region MonoBehaviour Methods
	protected override void Awake()
	{
		base.Awake();

		PrayQTE.SetActive(false);
		GameOverEaten.SetActive(false);
		GameOverEnergy.SetActive(false);
		HowToPlay.SetActive(true);
		Blocker.SetActive(true);

		HowToPlayButton.GetComponent<DelayedAnimation>().PlayAnimation();
		HowToPlayButton.onClick.AddListener(OnHowToPlayClicked);
	}
	#endregion

	///--------------------------------------------------------------------

	void OnHowToPlayClicked()
	{
		HowToPlay.SetActive(false);
		Blocker.SetActive(false);
		// Play starts here, after the panel and blocker are hidden.
		GridManager.Instance.IsGameRunning = true;
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.PlayButtonPress();
		}
	}

	public void SendSpark(Vector3 inworldPosition)
	{
		// Jitters the start point by up to 0.4 world units so sparks from one spot don't stack.
		inworldPosition += UnityEngine.Random.insideUnitSphere * 0.4f;
		Vector3 screenPos = Camera.main.WorldToScreenPoint(inworldPosition);
		// The integer Range excludes its upper bound, so any sprite index is valid.
		Image myBolt = Instantiate(LightningSprites[UnityEngine.Random.Range(0, LightningSprites.Length)], screenPos, Quaternion.identity, BoltParent.transform);

		Timing.RunCoroutine(LightningBolt(myBolt));
		
	}

	IEnumerator<float> LightningBolt(Image bolt)
	{
		float myTime = 0.0f;
		float completion = 0.0f;

		Vector3 startPosition = bolt.transform.position;

		// Exact comparison works because Clamp01 returns exactly 1 once myTime reaches the
		// duration. With 0.7 s at 60 fps, the loop ends after about 42 frames.
		while (completion != 1.0f)
		{
			myTime += Time.deltaTime;
			
			completion = Mathf.Clamp01(myTime/LightningBoltDuration);
			
			// The curve eases the linear progress. The destination is read each frame, so a moving
			// target is followed.
			bolt.transform.position = Vector3.Lerp(startPosition, LightningDestination.transform.position, LightningCurve.Evaluate(completion));
			
			yield return Timing.WaitForOneFrame;
		}
		Destroy(bolt.gameObject);
	}
}
