/*
 * Spawns CountToSpawn random copies from Sprites at this object's position. Over one second it
 * moves each copy toward its own random point within 0.75 units, eased by AnimationCurve.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleController : MonoBehaviour
{
    public SpriteRenderer[] Sprites;
    public int CountToSpawn;
    public AnimationCurve AnimationCurve;

    SpriteRenderer[] _spritesInAction;
    Vector3[] _spritesDestination;

    void Start()
    {
        _spritesInAction = new SpriteRenderer[CountToSpawn];
        _spritesDestination = new Vector3[CountToSpawn];

        Timing.RunCoroutine(ParticleEffect());
    }

    private IEnumerator<float> ParticleEffect()
    {
        float timer = 0;
        float alpha = 0;

        for (int i = 0; i < CountToSpawn; i++)
        {
			_spritesInAction[i] = Instantiate(Sprites[Random.Range(0, Sprites.Length)], transform.position, transform.rotation);
			_spritesDestination[i] = transform.position + Random.insideUnitSphere * 0.75f;
        }

        // Clamp01 makes alpha land exactly on 1 once the timer passes one second, which ends the
        // loop. At half a second, each sprite sits at AnimationCurve.Evaluate(0.5) of its path.
        while (alpha != 1)
        {
            timer += Time.deltaTime;
            alpha = Mathf.Clamp01(timer / 1);

            for (int i = 0; i < CountToSpawn; i++)
            {
                _spritesInAction[i].transform.position = Vector3.Lerp(transform.position, _spritesDestination[i], AnimationCurve.Evaluate(alpha));
            }

			yield return Timing.WaitForOneFrame;
        }
    }
}
