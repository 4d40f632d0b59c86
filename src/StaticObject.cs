/*
 * Places an object in a GridManager cell and brings it back after use. While IsHandling is false,
 * each player move counts down from WaitMovesBetweenRespawns. Once the count reaches zero and the
 * object's cell is empty, it returns to that same cell.
 */
using UnityEngine;

public class StaticObject : GridObject
{
    bool _isHandling;
    public bool IsHandling
    {
        get { return _isHandling; }
        protected set { _isHandling = value; }
    }

    public enum ObjectType
    {
        Hut,
        Villagers,
        Cows,
        Horses
    }

    public ObjectType Type;
    public GameObject Visuals;

    SpriteRenderer _visuals;

    public int WaitMovesBetweenRespawns = 10;
    int _movesTillRespawn;

    void Awake()
    {
        _visuals = Visuals.GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        GridManager.Instance.PlayerInstance.OnPlayerMove += OnPlayerMove;
    }

    void OnDestroy()
    {
        GridManager.Instance.PlayerInstance.OnPlayerMove -= OnPlayerMove;
    }

    void OnPlayerMove()
    {
        if (!IsHandling)
        {
            _movesTillRespawn -= 1;
        }
    }

    void Update()
    {
        // _movesTillRespawn starts at 0, so an object whose cell is empty places itself there on
        // its first Update.
        if (_movesTillRespawn <= 0)
        {
            if (GridManager.Instance.Grid[PosX, PosY] == null)
            {
                // Respawn
                SetPosition(PosX, PosY);
            }
        }
    }

    public void HideVisualsAndLogic()
    {
		Visuals.SetActive(false);
        IsHandling = false;

    }

    public void SetPosition(int x, int y)
    {
        GridManager.Instance.Grid[PosX, PosY] = null;

		PosX = x;
		PosY = y;
        GridManager.Instance.Grid[PosX, PosY] = this;

		transform.position = new Vector3(PosX, PosY);
		// Lower rows draw in front: y 3 gives order 470, and y 2 gives 480.
		_visuals.sortingOrder = 500 - Mathf.FloorToInt(transform.position.y * 10);

        _movesTillRespawn = WaitMovesBetweenRespawns;
        IsHandling = true;
        Visuals.SetActive(true);
    }
}
