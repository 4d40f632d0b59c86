/*
 * Leaves a RemainsPrefab copy when broken and removes itself; stepping on it clears IsHandling,
 * which starts its respawn countdown.
 */
using UnityEngine;

public class RodObject : StaticObject
{
    public GameObject RemainsPrefab;

    public void BreakRod()
    {
        Instantiate(RemainsPrefab, transform.position, transform.rotation);
        Destroy(gameObject);
    }

    public void StepOnRod()
    {
        IsHandling = false;
    }
}
