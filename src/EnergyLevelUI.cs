/*
 * Shows the player's energy as the fill of this object's Image, using the 0 to 1 value the player
 * reports on each change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class EnergyLevelUI : MonoBehaviour
{
    Image _component;

    void Awake()
    {
        _component = GetComponent<Image>();
    }

    void Start()
    {
        GridManager.Instance.PlayerInstance.OnPlayerEnergyChange += OnEnergyChange;
    }

    void OnEnergyChange(float fillAmount)
    {
        _component.fillAmount = fillAmount;
    }
}
