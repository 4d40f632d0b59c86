/*
 * Shows the player's points in a Text component and refreshes it whenever the player's point level
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Text))]
public class PointLevelUI : MonoBehaviour {

	///--------------------------------------------------------------------
	private Text _component;

	///--------------------------------------------------------------------

	#region MonoBehaviour Methods
	void Awake()
	{
		_component = GetComponent<Text>();
	}
	
	void Start()
	{
		// Subscribing in Start, after Awake calls, needs GridManager and its player to be ready by
		// then.
		GridManager.Instance.PlayerInstance.OnPointLevelChange += OnPointLevelChange;
	}
	#endregion

	///--------------------------------------------------------------------

	void OnPointLevelChange(Int32 points)
	{
		// The handler ignores its argument and shows the player's formatted text instead.
		_component.text = GridManager.Instance.PlayerInstance.PointsText;
	}
}
