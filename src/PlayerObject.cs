/*
 * Drives the player titan. Update turns held WASD or arrow keys into move requests, which the
 * movement base class carries out through HandleMove, and every fourth request costs energy scaled
 * by Size. GrowAmount adds growth, points and an energy cost, and past fixed thresholds ChangeSize
 * grows the player to sizes 2 and 3. Standing on a rod starts a coroutine in which F or Space
 * presses restore energy. Reaching zero energy starts GameOverEnergy, which shows the game-over UI
 * and sends analytics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class PlayerObject : TitanObject
{
    public event Action<float> OnPlayerEnergyChange;
    public event Action<int> OnPointLevelChange;
    public event Action OnPlayerMove;

    public int Points
    {
        get { return _points; }
        private set
        {
            // Every change, including the += in the growth methods, raises OnPointLevelChange with
            // the new total.
            _points = value; OnPointLevelChange(_points);
        }
    }


    public string PointsText
    {
        get
        {
            // Spells the score digit by digit with a space after each, so 120 becomes "1 2 0 "
            // with a trailing space.
            var split = Points.ToString().ToCharArray();

            var txt = new StringBuilder();

            foreach (var character in split)
            {
                txt.AppendFormat("{0} ", character);
            }

            return txt.ToString();
        }
    }


    public Vector3 CameraOffsetMultipier = new Vector3(0, -0.5f, -10);
    public Vector3[] SizeOffsetForVisuals;
    public AnimatorOverrideController[] SizeAOC;

    public int GrowthLevel;


    public int MaxEnergy = 20;
    public int AdditionalMaxEnergyPerSize = 10;
    public int EnergyLevel;
    public int[] SizeMovementPerEnergy;


    public GameObject BloodVFX;
    public CoroutineHandle? RodCoroutine;


    /// <summary>
    /// Update sets this on an F or Space press during a rod event, and RodQuickTimeEvent consumes
    /// it, so each press gives at most one energy.
    /// </summary>
    bool _QTEPressed;
    int _points;
    int _movementCounter;
    RodObject _rodInteracting;
    CoroutineHandle? _energyGameOverCoroutine;

    int _analyticsTotalMoves;
    int _analyticsRodEnergyGain;
    int _analyticsVillagersEaten;
    int _analyticsCowsEaten;
    int _analyticsHorsesEaten;
    int _analyticsGiants1Eaten;
    int _analyticsGiants2Eaten;

    protected override void Awake()
    {
        base.Awake();

        // Size is set before Awake and must be 1 or more, since it indexes SizeOffsetForVisuals
        // and SizeAOC.
        _visuals.transform.localPosition = SizeOffsetForVisuals[Size - 1];
        Animator.runtimeAnimatorController = SizeAOC[Size - 1];
        EnergyLevel = MaxEnergy;
    }

    protected override void Update()
    {
        base.Update();

        // No input is read while a move is pending or running, or once the energy game over has
        // started.
        if (RequestingMove || IsMoving || _energyGameOverCoroutine != null)
            return;

        // Only one direction is taken per frame, checked in the order up, left, down, right.
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
			RequestingMove = true;
            Direction = MoveDirection.Up; _movementCounter += 1;
        }
        else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
			RequestingMove = true;
            Direction = MoveDirection.Left; _movementCounter += 1;
        }
        else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
			RequestingMove = true;
            Direction = MoveDirection.Down; _movementCounter += 1;
        }
        else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
			RequestingMove = true;
            Direction = MoveDirection.Right; _movementCounter += 1;
        }

        // Counts requests rather than finished moves. With SizeMovementPerEnergy {1, 2, 3}, a Size
        // 2 player loses 2 energy on every fourth request.
        if (_movementCounter == 4)
        {
            _movementCounter = 0;
            SubtractEnergy(SizeMovementPerEnergy[Size - 1]);
        }

        if (RequestingMove)
        {
            // Moving while on a rod cancels the prayer event, breaks the rod and clears its UI,
            // the same cleanup RodQuickTimeEvent does when energy is full.
            if (RodCoroutine != null)
            {
                Timing.KillCoroutines(RodCoroutine.Value);
                RodCoroutine = null;
                Animator.SetBool("Sit", false);
                _rodInteracting.BreakRod();
                UIManager.Instance.PrayQTE.SetActive(false);
                UIManager.Instance.FillBarAnimator.SetBool("Flash", false);
            }
        }

        if (RodCoroutine != null)
        {
            if (Input.GetKeyDown(KeyCode.F) || (Input.GetKeyDown(KeyCode.Space)))
            {
                _QTEPressed = true;
            }
        }
    }

    public void LateUpdate()
    {
        // Runs after all Update calls, so the camera follows the position reached this frame.
        Camera.main.transform.position = this.transform.position + CameraOffsetMultipier;
    }

    public override void HandleMove()
    {
        RequestingMove = false;

        base.HandleMove();

        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayMove(Size);

        _analyticsTotalMoves += 1;

        // Direction is still read after the base move to flip the sprite, then reset to None.
        if (Direction == MoveDirection.Left)
            _visuals.flipX = true;
        else if (Direction == MoveDirection.Right)
            _visuals.flipX = false;

        // Static objects subscribe to this event to count down their respawn.
        OnPlayerMove();

        Direction = MoveDirection.None;
    }

    void ChangeSize(int newLevel)
    {
        _movementCounter = 0;

        // MaxEnergy rises before the bonus, so the clamp in IncreaseEnergy uses the new cap. For
        // example, a max of 20 becomes 30 on reaching Size 2, and then 7 energy is added.
        MaxEnergy += AdditionalMaxEnergyPerSize;

        if (newLevel == 2)
        {
            IncreaseEnergy(7);
            Points += 100;
        }
        else if (newLevel == 3)
        {
            IncreaseEnergy(10);
            Points += 200;
        }

        // Size is set after the bonus and picks the new visual offset and animator override, so
        // both arrays need three entries.
        Size = newLevel;
        _visuals.transform.localPosition = SizeOffsetForVisuals[newLevel - 1];

        Animator.runtimeAnimatorController = SizeAOC[newLevel - 1];
    }

    public void GrowAmount(int titanStage)
    {
        Instantiate(BloodVFX,
                new Vector3(PosX, PosY),
                transform.rotation);

        if (titanStage == 1)
        {
            GrowthLevel += 4;
            Points += 200;
            SubtractEnergy(2);
            _analyticsGiants1Eaten += 1;
        }
        else if (titanStage == 2)
        {
            GrowthLevel += 5;
            Points += 300;
            SubtractEnergy(3);
            _analyticsGiants2Eaten += 1;
        }

        // Greater than
        if (GrowthLevel > 30 && Size == 1)
            ChangeSize(2);

        // This check runs after the Size 2 step, so one meal can take a Size 1 player straight to
        // Size 3 if GrowthLevel already exceeds 50. Otherwise 28 plus a stage 1 titan's 4 gives
        // 32, which only reaches Size 2.
        if (GrowthLevel > 50 && Size == 2)
            ChangeSize(3);
    }

    public void GrowAmount(StaticObject.ObjectType type)
    {
        Instantiate(BloodVFX,
            new Vector3(PosX, PosY),
            transform.rotation);

        // Huts add no growth but still give 10 points and cost 1 energy.
        switch (type)
        {
            case StaticObject.ObjectType.Cows:
                GrowthLevel += 2;
                _analyticsCowsEaten += 1;
                break;
            case StaticObject.ObjectType.Horses:
                GrowthLevel += 3;
                _analyticsHorsesEaten += 1;
                break;
            case StaticObject.ObjectType.Villagers:
                GrowthLevel += 1;
                _analyticsVillagersEaten += 1;
                break;
        }

        Points += 10;
        SubtractEnergy(1);

        // Greater than
        if (GrowthLevel > 30 && Size == 1)
            ChangeSize(2);

        if (GrowthLevel > 50 && Size == 2)
            ChangeSize(3);
    }


    public void HandlePlayerOnRod(RodObject interactingWithRod)
    {
        // The stored handle lets Update detect the rod event and cancel it.
        RodCoroutine = Timing.RunCoroutine(RodQuickTimeEvent());
        _rodInteracting = interactingWithRod;
    }

    IEnumerator<float> RodQuickTimeEvent()
    {
        Animator.SetBool("Sit", true);
        UIManager.Instance.PrayQTE.SetActive(true);
        UIManager.Instance.FillBarAnimator.SetBool("Flash", true);

        // Each frame uses at most one press, adding 1 energy and 5 points, so going from 12 to 20
        // energy takes eight presses.
        while (EnergyLevel < MaxEnergy)
        {
            if (_QTEPressed)
            {
                _QTEPressed = false;

                UIManager.Instance.SendSpark(transform.position);

                _analyticsRodEnergyGain += 1;
                IncreaseEnergy(1);

                Points += 5;
                if (AudioManager.Instance != null)
                    AudioManager.Instance.PlayChurch();
            }

            yield return Timing.WaitForOneFrame;
        }

        _rodInteracting.BreakRod();

        UIManager.Instance.PrayQTE.SetActive(false);
        UIManager.Instance.FillBarAnimator.SetBool("Flash", false);
        Animator.SetBool("Sit", false);
        RodCoroutine = null;
    }


    public void SubtractEnergy(int energyChange)
    {
        // Energy is not clamped here, so it can drop below zero until GameOverEnergy sets it to 0;
        // with MaxEnergy 20, the bar flashes at 5 or less.
        EnergyLevel -= energyChange;
        ReportEnergyChange();

        if (EnergyLevel <= MaxEnergy * 0.25f)
        {
            UIManager.Instance.FillBarAnimator.SetBool("Flash", true);
        }

        // The null check stops repeated hits at zero from starting a second game-over coroutine.
        if (EnergyLevel <= 0 && _energyGameOverCoroutine == null)
        {
            _energyGameOverCoroutine = Timing.RunCoroutine(GameOverEnergy());
        }
    }

    IEnumerator<float> GameOverEnergy()
    {
        // Wait for movement
        while (IsMoving || RequestingMove)
            yield return Timing.WaitForOneFrame;


        // The handle is never cleared after this, so Update ignores input for the rest of the
        // game.
        EnergyLevel = 0;
        ReportEnergyChange();

        GridManager.Instance.IsGameRunning = false;

        var pointsTextBoxes = UIManager.Instance.PointsText;

        foreach (var text in pointsTextBoxes)
        {
            text.text = PointsText;
        }

        UIManager.Instance.GameOverEnergy.GetComponentInChildren<OnClickLoadScene>().PlayAnimation();

        UIManager.Instance.Blocker.SetActive(true);
        UIManager.Instance.GameOverEnergy.SetActive(true);

        SendGameOverAnalytic(false);
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayDeath(false);
    }

    public void SendGameOverAnalytic(bool eaten)
    {
        if (AnalyticsManager.Instance == null)
            return;
        
        // GameOverEnergy passes false for eaten.
        AnalyticsManager.Instance.SendCustomEvent("GameOver", new Dictionary<string, object>
        {
            {"Points", _points},
            {"RodEnergyGained", _analyticsRodEnergyGain},
            {"Moves", _analyticsTotalMoves},
            {"Eaten", eaten},
            {"PlayerSize", Size},

            {"Villagers", _analyticsVillagersEaten},
            {"Cows", _analyticsCowsEaten},
            {"Horses", _analyticsHorsesEaten},
            {"GiantsLvl1", _analyticsGiants1Eaten},
            {"GiantsLvl2", _analyticsGiants2Eaten}
        });
    }

    void ReportEnergyChange()
    {
        // InverseLerp yields a value from 0 to 1, so 15 of 30 energy reports 0.5.
        var normalized = Mathf.InverseLerp(0, MaxEnergy, EnergyLevel);
        OnPlayerEnergyChange(normalized);
    }

    public void IncreaseEnergy(int energyChange)
    {
        EnergyLevel = Mathf.Clamp(EnergyLevel + energyChange, 0, MaxEnergy);
        ReportEnergyChange();
    }
}
