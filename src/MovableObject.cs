/*
 * Moves grid objects one cell at a time in four directions. HandleMove turns Direction into the
 * neighbouring cell and, if that cell is on the map, calls SetPosition. SetPosition records the
 * previous cell, moves the object's entry in GridManager.Grid, and either snaps the transform or
 * starts the MoveSmoothly coroutine. SetToPushBack uses the recorded previous cell to undo a step.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovableObject : GridObject
{
    public enum MoveDirection
    {
        None, Up, Down, Left, Right
    }

    public float WALK_TIME_ANIMATION = 0.2f;
    public MoveDirection Direction;
    protected CoroutineHandle? _movementCoroutine;
    public bool RequestingMove { get; protected set; }
    /// <summary>
    /// True while a movement coroutine handle is stored; starting a new move kills the one that is
    /// running.
    /// </summary>
    public bool IsMoving { get { return _movementCoroutine != null; } }
    public bool ShouldHandleCollision { get; protected set; }
    public Vector2 PreviousPosition { get; protected set; }

    public override void HandleMove()
    {
        base.HandleMove();
        // Set before the direction checks, so None or an off-map step still leaves it true.
        ShouldHandleCollision = true;
        var nextDestination = new Vector2(PosX, PosY);
        switch (Direction)
        {
            case MoveDirection.None:
                return;
            case MoveDirection.Up:
                nextDestination.y++;
                break;
            case MoveDirection.Down:
                nextDestination.y--;
                break;
            case MoveDirection.Right:
                nextDestination.x++;
                break;
            case MoveDirection.Left:
                nextDestination.x--;
                break;
        }
        // An off-map step is dropped and Direction stays as it was.
        if (nextDestination.x < 0 || nextDestination.x >= GridManager.Instance.MapDimension
       || nextDestination.y < 0 || nextDestination.y >= GridManager.Instance.MapDimension)
            return;

        SetPosition((int)nextDestination.x, (int)nextDestination.y);
    }

    public void SetToPushBack(int x = -1, int y = -1)
    {
        ShouldHandleCollision = false;
        // With no arguments it returns to PreviousPosition, which SetPosition then overwrites with
        // the current cell, so a second push-back comes back here.
        if (x == -1 && y == -1)
            SetPosition((int)PreviousPosition.x, (int)PreviousPosition.y);
        else
            SetPosition(x, y);
    }

    public virtual void SetPosition(int x, int y, bool animate = true)
    {
        PreviousPosition = new Vector2(PosX, PosY);
        // The target cell's occupant is read before the write and passed to MoveSmoothly.
        var otherObject = GridManager.Instance.Grid[x, y];

        // The old cell is cleared only if it still points at this object, so an object that has
        // already taken the cell keeps it.
        if (GridManager.Instance.Grid[PosX, PosY] == this)
            GridManager.Instance.Grid[PosX, PosY] = null;
        PosX = x;
        PosY = y;
        GridManager.Instance.Grid[PosX, PosY] = this;

        if (animate)
        {
            if (IsMoving)
                Timing.KillCoroutines(_movementCoroutine.Value);
            _movementCoroutine = Timing.RunCoroutine(MoveSmoothly(otherObject));
        }
        else
            transform.position = new Vector3(PosX, PosY);
    }

    protected virtual IEnumerator<float> MoveSmoothly(GridObject otherObject)
    {
        yield return Timing.WaitForOneFrame;
    }
}
