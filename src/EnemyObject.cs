/*
 * Runs the AI for enemy titans. After each wait it picks a Direction and raises RequestingMove,
 * and GridManager later calls HandleMove to carry out the step. When the titan is bigger than the
 * player and the player is within two cells on both axes, it heads toward the player. Otherwise it
 * tries random directions and rerolls those that leave the map, hit a player at least its own
 * size, or hit another titan while neither is at TITAN_GOD_LEVEL.
 */
using UnityEngine;

public class EnemyObject : TitanObject
{
    /// <summary>
    /// Base wait in seconds, multiplied by Size when the next delay is computed.
    /// </summary>
    public float WAIT_BETWEEN_ACTIONS = 1.25f;
    private float _nextActionDelay = 0f;
    private float _timer = 0f;

    protected override void Update()
    {
        base.Update();

        // No new decision is made while a requested move is still waiting for GridManager or is
        // still being animated.
        if (RequestingMove || IsMoving)
            return;

        _timer += Time.deltaTime;
        // The delay starts at 0, so any positive elapsed time gives Infinity, clamped to 1, and
        // the first decision comes on the first frame.
        float percentTime = Mathf.Clamp01(_timer / _nextActionDelay);
        if (percentTime == 1)
        {
            SetNextDestination();
            RequestingMove = true;

            // With the default 1.25 and Size 2, the delay is 2.5 plus a random 0.125 to 0.3125, so
            // bigger titans act more slowly.
            _nextActionDelay = WAIT_BETWEEN_ACTIONS * Size + Random.Range(WAIT_BETWEEN_ACTIONS * 0.10f, WAIT_BETWEEN_ACTIONS * 0.25f);
            _timer = 0f;
        }
    }

    void SetNextDestination(int attemptCounter = 0)
    {
        // After 25 rerolls the titan logs and stands still this turn, which bounds the recursion.
        if (attemptCounter == 25) {
            Debug.Log("AI ERRO");
            Direction = MoveDirection.None;
            return;
        }
        // Chasing happens only when this titan is strictly larger than the player; it scans the
        // 5x5 block around itself, clipped to the map.
        if (Size > GridManager.Instance.PlayerInstance.Size)
            for (var x = -2; x < 3; x++)
            {
                if (PosX + x >= 0 && PosX + x < GridManager.Instance.MapDimension)
                    for (int y = -2; y < 3; y++)
                    {
                        if (PosY + y >= 0 && PosY + y < GridManager.Instance.MapDimension )
                        {
                            if (x != 0 || y != 0)
                                if (GridManager.Instance.Grid[PosX + x, PosY + y] is PlayerObject )
                                {
                                    // A straight offset maps to one direction, and a diagonal
                                    // picks one of the two axes toward the player at random, so
                                    // offset (2,-1) gives Right or Down.
                                    if (x < 0 && y == 0)
                                        Direction = MoveDirection.Left;
                                    else if (x > 0 && y == 0)
                                        Direction = MoveDirection.Right;
                                    else if (x == 0 && y < 0)
                                        Direction = MoveDirection.Down;
                                    else if (x == 0 && y > 0)
                                        Direction = MoveDirection.Up;
                                    else
                                    {
                                        int dir = Random.Range(0, 2);
                                        if (x > 0 && y > 0)
                                            Direction = dir == 0 ? MoveDirection.Right : MoveDirection.Up;
                                        else if (x < 0 && y < 0)
                                            Direction = dir == 0 ? MoveDirection.Left : MoveDirection.Down;
                                        else if (x < 0 && y > 0)
                                            Direction = dir == 0 ? MoveDirection.Left : MoveDirection.Up;
                                        else if (x > 0 && y < 0)
                                            Direction = dir == 0 ? MoveDirection.Right : MoveDirection.Down;
                                    }
                                    // A chase direction is returned without the bounds and
                                    // occupancy checks below.
                                    return;
                                }
                        }
                    }
            }
        // The range covers all five enum values including None, so a titan may choose to stand
        // still, and None returns at once.
        var nextDir = Random.Range(0, System.Enum.GetValues(typeof(MoveDirection)).Length);
        Direction = (MoveDirection)nextDir;
        if (Direction == MoveDirection.None)
            return;
        // we must check if where it will go is valid
        Vector2 nextPosition = new Vector2(PosX, PosY);
        switch (Direction)
        {
            case MoveDirection.Up:
                nextPosition.y += 1;
                break;
            case MoveDirection.Down:
                nextPosition.y -= 1;
                break;
            case MoveDirection.Right:
                nextPosition.x += 1;
                break;
            case MoveDirection.Left:
                nextPosition.x -= 1;
                break;
        }
        // if valid go forward
        if (nextPosition.x == GridManager.Instance.MapDimension || nextPosition.x == -1 || nextPosition.y == -1 || nextPosition.y == GridManager.Instance.MapDimension)
        {
            SetNextDestination(attemptCounter + 1);
            return;
        }
        GridObject nextThingToCheck;
        nextThingToCheck = GridManager.Instance.Grid[(int)nextPosition.x, (int)nextPosition.y];
        // if the next grid position is the player  and your size is less than the player
        if ((nextThingToCheck is PlayerObject && ((PlayerObject)nextThingToCheck).Size >= Size ))
        {
            SetNextDestination(attemptCounter + 1);
            return;
        }
        // if the next grid position is a titan and your size is less than the next titan
        if ((nextThingToCheck is EnemyObject && ((EnemyObject)nextThingToCheck).Size < TITAN_GOD_LEVEL && Size < TITAN_GOD_LEVEL))
        {
            SetNextDestination(attemptCounter + 1);
            return;
        }
    }

    public override void HandleMove()
    {
        // Clears the request before moving so Update can schedule the next decision once the move
        // ends.
        RequestingMove = false;
        base.HandleMove();
        // Only horizontal moves change facing; Up, Down and None keep the last flip.
        if (Direction == MoveDirection.Left)
            _visuals.flipX = true;
        else if (Direction == MoveDirection.Right)
            _visuals.flipX = false;
    }
}
