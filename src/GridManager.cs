/*
 * Owns the square grid of GridObjects and builds the play field. Awake allocates the MapDimension
 * by MapDimension array, spawns the player in the middle, and lays a checkerboard of floor tiles
 * with occasional decoration inside a border of side, top, bottom and corner tiles. Each frame,
 * while the game runs and no eaten game-over is pending, it lets every titan and then the player
 * carry out a requested move. HandleCollision sorts a colliding pair by type and dispatches to
 * handlers that eat, push back or feed, updating Grid, Enemies, animations and sounds.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GridManager : Singleton<GridManager>
{
    /// <summary>
    /// Must be set before Awake; the grid and the tile layout are sized from it, and cell indices
    /// run from 0 to MapDimension-1.
    /// </summary>
    public int MapDimension;
    /// <summary>
    /// Indexed [x, y] and holds at most one object per cell; MovableObject.SetPosition writes into
    /// it.
    /// </summary>
    public GridObject[,] Grid;
    /// <summary>
    /// Titans in play; eaten ones are removed, and Start registers each one at its current
    /// PosX/PosY.
    /// </summary>
    public List<EnemyObject> Enemies;

    public GameObject RedObject;
    public GameObject WhiteObject;
    public PlayerObject PlayerObject;
    public SpriteRenderer[] FluffTiles;
    public SpriteRenderer BottomTile;
    public SpriteRenderer SideTile;
    public SpriteRenderer BottomRightCornerTile;
    public SpriteRenderer BottomLeftCornerTile;
    public SpriteRenderer TopRightCornerTile;
    public SpriteRenderer TopLeftCornerTile;

    public PlayerObject PlayerInstance;
    public bool IsGameRunning { get; set; }

    /// <summary>
    /// Set once the player is eaten; while it is non-null, Update stops dispatching moves.
    /// </summary>
    CoroutineHandle? _gameOverEatenCoroutine;
    protected override void Awake()
    {
        base.Awake();
        IsGameRunning = false;
        Grid = new GridObject[MapDimension, MapDimension];
        // MapDimension 9 gives 4, the exact centre; an even size such as 8 also gives 4, the
        // upper-right of the four centre cells.
        int middle = Mathf.FloorToInt(MapDimension * 0.5f);

        PlayerInstance = Instantiate(PlayerObject, new Vector3(middle, middle), Quaternion.identity);
        // With animate false the player is placed at once and recorded in Grid.
        PlayerInstance.SetPosition(middle, middle, false);

        for (int y = 0; y < MapDimension; y++)
        {
            for (int x = 0; x < MapDimension; x++)
            {
                GameObject toInstantiate = RedObject;
                // Cells whose x and y share parity, such as (0,0) and (1,1), get the white tile.
                if (x % 2 == 0 && y % 2 == 0 || x % 2 == 1 && y % 2 == 1)//tiles' colour on checker board
                    toInstantiate = WhiteObject;
                // The position uses (y, x), but because both loops cover the whole square, each
                // cell still gets exactly one floor tile.
                Instantiate(toInstantiate, new Vector3(y, x), Quaternion.identity, transform);
                // The integer range 0 to 9 has one value below 1, so about one cell in ten also
                // gets a random decoration.
                if (Random.Range(0, 10) < 1)
                    Instantiate(FluffTiles[Random.Range(0, FluffTiles.Length)], new Vector3(y, x), Quaternion.identity, transform);
            }
        }
        // The corners sit one cell outside the grid, at -1 and MapDimension on each axis.
        Instantiate(TopLeftCornerTile, new Vector3(-1, MapDimension, 0), Quaternion.identity, transform);
        Instantiate(TopRightCornerTile, new Vector3(MapDimension, MapDimension, 0), Quaternion.identity, transform);
        Instantiate(BottomLeftCornerTile, new Vector3(-1, -1, 0), Quaternion.identity, transform);
        Instantiate(BottomRightCornerTile, new Vector3(MapDimension, -1, 0), Quaternion.identity, transform);

        for (int i = 0; i < MapDimension; i++)
        {
            // The left and right borders share one side sprite, flipped for the left; the top
            // reuses the bottom sprite flipped vertically.
            SpriteRenderer leftSide = Instantiate(SideTile, new Vector3(-1, i, 0), Quaternion.identity, transform);
            leftSide.flipX = true;
        }
        for (int i = 0; i < MapDimension; i++)
        {
            Instantiate(SideTile, new Vector3(MapDimension, i, 0), Quaternion.identity, transform);
        }
        for (int i = 0; i < MapDimension; i++)
        {
            Instantiate(BottomTile, new Vector3(i, -1, 0), Quaternion.identity, transform);
        }
        for (int i = 0; i < MapDimension; i++)
        {
            SpriteRenderer topSide = Instantiate(BottomTile, new Vector3(i, MapDimension, 0), Quaternion.identity, transform);
            topSide.flipY = true;
        }
    }
    private void Start()
    {
        // Start runs after Awake, so Grid exists; a SetPosition call without animation enters each
        // pre-placed titan into Grid.
        foreach (var enemy in Enemies)
        {
            enemy.SetPosition(enemy.PosX, enemy.PosY, false);
        }
    }
    private void Update()
    {
        if (!IsGameRunning || _gameOverEatenCoroutine != null)
            return;
        // Iterates over a copy because Enemies can shrink when titans are eaten; the null check
        // skips titans that have been destroyed.
        List<EnemyObject> enemiesCopy = new List<EnemyObject>(Enemies);
        foreach (var enemy in enemiesCopy)
        {
            if (enemy != null && enemy.RequestingMove)
                enemy.HandleMove();

        }
        // The player moves after all titans in the same frame.
        if (PlayerInstance != null && PlayerInstance.RequestingMove)
            PlayerInstance.HandleMove();
    }

    public void HandleCollision(GridObject thisObject, GridObject collidingObject)
    {
        // If either side is null there is nothing to resolve.
        if (thisObject == null || collidingObject == null)
            return;

        // For the player, titans are resolved by size; a rod feeds the player if energy is below
        // MaxEnergy and is otherwise just stepped on; any other static object counts as food.
        if (thisObject is PlayerObject)
        {
            PlayerObject player = (PlayerObject)thisObject;
            if (collidingObject is EnemyObject)// if its an enemy
                HandlePlayerToTitanCollision(player, (EnemyObject)collidingObject);
            if (collidingObject is StaticObject)// and also if its an staticObject
            {
                if (collidingObject is RodObject)
                {
                    RodObject rodObject = (RodObject)collidingObject;
                    if (player.EnergyLevel < player.MaxEnergy)
                        player.HandlePlayerOnRod(rodObject);
                    else
                        rodObject.StepOnRod();
                }
                else
                    HandlePlayerToFeedingCollision(player, (StaticObject)collidingObject);
            }
        }

        // For a titan, another titan or the player goes to the size-based handlers; a rod always
        // pushes the titan back and is stepped on; other static objects are eaten.
        if (thisObject is EnemyObject)
        {
            EnemyObject titanObject = (EnemyObject)thisObject;

            if (collidingObject is EnemyObject)
                HandleTitanToTitanCollision(titanObject, (EnemyObject)collidingObject);
            if (collidingObject is PlayerObject)
                HandlePlayerToTitanCollision((PlayerObject)collidingObject, titanObject);
            if (collidingObject is StaticObject)
            {
                if (collidingObject is RodObject)
                {
                    RodObject rodObject = (RodObject)collidingObject;
                    titanObject.SetToPushBack();
                    rodObject.StepOnRod();
                }
                else
                    HandleTitanToFeedingCollision(titanObject, (StaticObject)collidingObject);
            }
        }

        // After the titan-to-titan handler, both titans are sent back to their previous cells
        // through SetToPushBack.
        if (thisObject is EnemyObject && collidingObject is EnemyObject)
        {
            EnemyObject thisEnemy = thisObject.GetComponent<EnemyObject>();
            thisEnemy.SetToPushBack();
            EnemyObject collidingEnemy = collidingObject.GetComponent<EnemyObject>();
            collidingEnemy.SetToPushBack();
        }
    }


    void HandleTitanToTitanCollision(EnemyObject firstTitan, EnemyObject secondTitan)
    {
        // Only a titan at TITAN_GOD_LEVEL eats another, and the first is checked first, so it wins
        // if both are at that level; if neither is, nothing happens here.
        if (firstTitan.Size == TitanObject.TITAN_GOD_LEVEL)
        {
            //remove list the second
            //swap the objects' in the grid
            //eat
            Enemies.Remove(secondTitan);
            // The eater's own cell is rewritten and the eaten titan's cell cleared before the
            // eaten titan is destroyed.
            Grid[firstTitan.PosX,firstTitan.PosY] = firstTitan;
            Grid[secondTitan.PosX,secondTitan.PosY] = null;
            Instantiate(PlayerInstance.BloodVFX, new Vector3(secondTitan.PosX,secondTitan.PosY), transform.rotation, null);
            firstTitan.Animator.SetTrigger("Eat");

            Destroy(secondTitan.gameObject);
        }
        else if (secondTitan.Size == TitanObject.TITAN_GOD_LEVEL)
        {
            //remove list the first
            //the first just goes away in the grid
            Enemies.Remove(firstTitan);
            Grid[firstTitan.PosX,firstTitan.PosY] = null;
            Grid[secondTitan.PosX,secondTitan.PosY] = secondTitan;
            Instantiate(PlayerInstance.BloodVFX, new Vector3(firstTitan.PosX,firstTitan.PosY), transform.rotation, null);
            secondTitan.Animator.SetTrigger("Eat");

            Destroy(firstTitan.gameObject);
        }
    }

    void HandlePlayerToTitanCollision(PlayerObject playerObject, EnemyObject enemyObject)
    {
        // A strictly larger player eats the titan and grows by its Size, a strictly smaller one is
        // eaten, and equal sizes bounce.
        if (playerObject.Size > enemyObject.Size)
        {
            // remove titan from list, swap Grid
            // eat titan
            Enemies.Remove(enemyObject);
            Grid[enemyObject.PosX, enemyObject.PosY] = null;
            Grid[playerObject.PosX,playerObject.PosY] = playerObject;
            // The sound uses the size after growing, so PlayEat picks Eat[Size-1] for the new
            // size.
            playerObject.GrowAmount(enemyObject.Size);
            playerObject.Animator.SetTrigger("Eat");
            Destroy(enemyObject.gameObject);
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayEat(playerObject.Size);
        }
        else if (playerObject.Size < enemyObject.Size)
        {
	        // The handle is stored first, so Update stops dispatching moves from now on; the
	        // routine itself waits for the titan to stop.
	        _gameOverEatenCoroutine = Timing.RunCoroutine(GameOverEaten(enemyObject));
            Grid[playerObject.PosX,playerObject.PosY] = null;
            Grid[enemyObject.PosX,enemyObject.PosY] = enemyObject;

            enemyObject.Animator.SetTrigger("Eat");
			Destroy(playerObject.gameObject);
        }
        else
        {
            // On equal size the player returns to its previous cell, and a titan standing still is
            // placed again on its own cell, taking back the Grid entry.
            playerObject.SetToPushBack();
            if (!enemyObject.IsMoving)
                enemyObject.SetPosition(enemyObject.PosX, enemyObject.PosY);
        }
    }

	IEnumerator<float> GameOverEaten(EnemyObject enemyObject)
	{
		// Polls each frame until the titan's movement coroutine handle is gone.
		while (enemyObject.IsMoving)//wait for titan to stop moving to animate player's death
		{
			yield return Timing.WaitForOneFrame;
		}
		// Stops the game, shows the blocker and the eaten panel, fills every points text, reports
		// the analytic and plays the eaten death sound.
		IsGameRunning = false;
		UIManager.Instance.GameOverEaten.GetComponentInChildren<OnClickLoadScene>().PlayAnimation();
		UIManager.Instance.Blocker.SetActive(true);

		var pointsToShow = UIManager.Instance.PointsText;
		foreach (Text textComponent in pointsToShow)
		{
			textComponent.text = PlayerInstance.PointsText;
		}
        PlayerInstance.SendGameOverAnalytic(true);
		UIManager.Instance.GameOverEaten.SetActive(true);
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayDeath(true);
    }

    void HandleTitanToFeedingCollision(EnemyObject enemy, StaticObject staticObject)
    {
        // Food is eaten only while it reports IsHandling.
        if (staticObject.IsHandling)
        {
            enemy.Animator.SetTrigger("Eat");
            staticObject.HideVisualsAndLogic();
            Instantiate(PlayerInstance.BloodVFX, new Vector3(staticObject.PosX,staticObject.PosY), transform.rotation, null);
        }

    }

    void HandlePlayerToFeedingCollision(PlayerObject playerObject, StaticObject staticObject)
    {
       
        if (staticObject.IsHandling)
        {
            staticObject.HideVisualsAndLogic();
            playerObject.Animator.SetTrigger("Eat");
            // The player grows by the food's Type value.
            playerObject.GrowAmount(staticObject.Type);
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayEat(playerObject.Size);
        }
       
    }
}
