/*
 * Base for titans, the player included. Awake finds the Animator and child sprite. MoveSmoothly
 * first lets GridManager handle the collision with the other object, then slides the titan toward
 * the PosX and PosY already stored.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class TitanObject : MovableObject
{
    public static int TITAN_GOD_LEVEL = 4;

    protected SpriteRenderer _visuals;
    public Animator Animator;

    public int Size;

    protected virtual void Awake()
    {
        Animator = GetComponent<Animator>();
        _visuals = GetComponentInChildren<SpriteRenderer>();
    }

    protected virtual void Update()
    {
   
    }

	public override void SetPosition (int x, int y, bool animate = true)
	{
		// cannot use sorting order here since transform is not ready yet
		base.SetPosition(x, y, animate);
	}

    protected override IEnumerator<float> MoveSmoothly(GridObject otherObject)
    {
        float timer = 0;

        float alpha = 0;
        Vector3 start = Vector3.zero, destination = Vector3.zero;

        // Unity compares a destroyed object as equal to null, so these checks stop the move once
        // this titan is destroyed.
        if (this != null && this.gameObject != null && transform != null)
        {
            start = transform.position;
            destination = new Vector3(PosX, PosY);

            GridManager.Instance.HandleCollision(this, otherObject);
        }


        while (this != null && this.gameObject != null && transform != null)
        {
            timer += Time.deltaTime;
            // Duration scales with Size, so a Size 3 titan takes three times WALK_TIME_ANIMATION
            // per cell.
            var duration = WALK_TIME_ANIMATION * Size;
            alpha = Mathf.Clamp01(timer / duration);

            transform.position = Vector3.Lerp(start, destination, alpha);

            _visuals.sortingOrder = 500 - Mathf.FloorToInt(transform.position.y * 10);
            // The player draws one step above any object in the same row.
            if (this is PlayerObject)
                _visuals.sortingOrder += 1;

            yield return Timing.WaitForOneFrame;


            // After arriving, a 0.05 second pause passes before _movementCoroutine is cleared and
            // the move counts as finished.
            if (alpha == 1)
            {
                yield return Timing.WaitForSeconds(0.05f);

                _movementCoroutine = null;
                break;
            }    
        }

        yield break;
    }
}
