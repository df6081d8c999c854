/*
 * Manages one player made of a net and two ships. Awake creates them around the player's position,
 * and the player's enable, disable and destroy callbacks pass on to them. Each FixedUpdate
 * collects the hurting entities the ships report, raises the net-destroying event for each
 * contact, and turns their summed per-second damage into health loss, sound and a broken combo.
 * Update switches to whichever usable input control reports activation, and times out the combo.
 * Health, combo and the level and total scores live here, and the HealthPercent setter raises
 * EventDied when health first reaches zero.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    // player
    [SerializeField]
    private PlayerNet playerNetPrefab;
    [SerializeField]
    private PlayerShip playerShipPrefab;
    [SerializeField]
    private bool debugInvincible;
    [SerializeField]
    private PlayerControlBase defaultController;
    /// <summary>
    /// Read in array order by GetHealthWarningIndex: the first level at or above the current health
    /// is the active warning. With {0.25, 0.5}, a health of 0.4 maps to index 1 and a health of 0.2
    /// maps to index 0.
    /// </summary>
    [SerializeField]
    private float[] healthWarningLevels;
    [SerializeField]
    private bool respawnAtCenter = false;

    // connection settings targets
    [SerializeField]
    private float minShipDistance = 1;
    [SerializeField]
    private float maxShipDistance = 14;
    [SerializeField]
    private float startShipDistance = 7;

    [SerializeField]
    private float shipDistanceChangeDefaultOpenSpeed = 20;
    [SerializeField]
    private float shipDistanceChangeDefaultCloseSpeed = 20;
    [SerializeField]
    private float shipDistanceChangeAutoCloseSpeed = 40;
    [SerializeField]
    private bool shipDistanceChangeAutoClose = true;
    
    [SerializeField]
    private float maxSpeed = 0.28f;
    /// <summary>
    /// Used by CurrentMaxSpeed to slow the ships as the target distance between them grows.
    /// </summary>
    [SerializeField]
    private float shipMaxSpeedPerDistanceDivider = 0.5f;
    /// <summary>
    /// Scales the summed per-second damage of touching entities before it is taken off
    /// HealthPercent, which runs from 0 to 1.
    /// </summary>
    [SerializeField]
    private float damageMultiplier = 0.1f;

    [SerializeField]
    private Blinker damageBlinker = new Blinker(0.08f, 0.08f, false);
    [SerializeField]
    private float comboOverTime = 2;

    [SerializeField]
    private float spawnMovementDelay = 1.5f;

    [SerializeField]
    private float offsetZ = -5;

    private SfxManager sfxManager;
    private GuiManager guiManager;
    private GameSettings gameSettings;

    // collision/damage/player things
    private bool wasTakingDamageLastFrame = false;

    private PlayerControlBase[] allPlayerControls;
    private PlayerControlBase[] availablePlayerControls;
    private float _healthPercent;

    /// <summary>
    /// Cleared and refilled every FixedUpdate. Being a set, an entity touching both ships adds its
    /// damage only once, even though the net-destroying event fires for each ship it touches.
    /// </summary>
    private HashSet<ICollidableIngameEntity> collidingEntitiesSetTemp;

    private Countdown comboOverCountdown;
    private int _currentCombo;

    private PlayerShip[] playerShips;

    #region Events

    public delegate void PlayerDamageDelegate(Player player, float damage);
    public delegate void PlayerNetDestroyedDelegate(Player player, PlayerShip ship, Vector2 position, IIngameEntity offendingEntity);
    public delegate void PlayerDelegate(Player player);

    /// <summary>
    /// Fires when the player takes damage.
    /// </summary>
    public event PlayerDamageDelegate EventTakesDamage;
    /// <summary>
    /// Fires when the net has touched something destroying too much life to continue this round.
    /// </summary>
    public event PlayerNetDestroyedDelegate EventTouchesNetDestroyingEntity;
    /// <summary>
    /// Fires when the player died because his life count reached zero.
    /// </summary>
    public event PlayerDelegate EventDied;

    #endregion

    public PlayerShip[] PlayerShips
    {
        get { return playerShips; }
        private set { playerShips = value; }
    }
    // object references
    public PlayerNet Net { get; private set; }
    // score information
    public int ScoreTotal { get; private set; }
    /// <summary>
    /// ScoreLevel is these gross level points minus the death malus, so it goes negative when the
    /// malus is larger.
    /// </summary>
    private int currentLevelScoreWithoutMalus;
    private int currentLevelDeathMalus;
    public int ScoreLevel { get { return currentLevelScoreWithoutMalus - currentLevelDeathMalus; } }

    // distance/connection distance between ship and net
    private float targetShipDistance = 0;
    private float actualShipDistance = 0;

    /// <summary>
    /// Renew resets it, and while it has time left SpawnMovementCountdownActive blocks movement and
    /// distance changes.
    /// </summary>
    private Countdown spawnMovementDelayCountdown;

    // code start

    public bool RotationAllowed
    {
        get { return !Paused && !TimeIsUp; }
    }

    public bool MovementAllowed
    {
        // Rotation only needs the game to be unpaused with time left; movement also waits for the
        // level-start freeze and the spawn countdown to end.
        get { return !LevelIsBeginningFreeze && !SpawnMovementCountdownActive && !Paused && !TimeIsUp; }
    }

    public bool DistanceChangeAllowed
    {
        get { return !LevelIsBeginningFreeze && !SpawnMovementCountdownActive && !Paused && !TimeIsUp && !DistanceBlockingMenuOpen; }
    }

    public bool AutoClosing
    {
        // True only while a net object exists that is not yet created and auto-close is switched
        // on.
        get { return Net != null && !Net.Created && shipDistanceChangeAutoClose; }
    }

    public bool SpawnMovementCountdownActive
    {
        get { return spawnMovementDelayCountdown.TimeLeft > 0; }
    }

    public bool LevelIsBeginningFreeze
    {
        get;
        set;
    }

    public bool LevelIsEnding
    {
        get;
        set;
    }

    public bool Paused
    {
        get;
        set;
    }

    public bool TimeIsUp
    {
        get;
        set;
    }

    public bool DistanceBlockingMenuOpen
    {
        get;
        set;
    }

    public bool HasActiveControl
    {
        get;
        private set;
    }
    
    public bool IsBackdrop
    {
        get;
        private set;
    }

    public int LifesLeft
    {
        get;
        set;
    }

    public bool CanTakeDamage
    {
        get;
        set;
    }

    public Vector2 TotalScoreGUIPosition
    {
        get;
        private set;
    }

    /// <summary>
    /// The Z offset of the player position.
    /// </summary>
    public float OffsetZ
    {
        get { return offsetZ; }
    }
    /// <summary>
    /// The player's place in the game.
    /// </summary>
    public Vector3 Offset
    {
        get { return Vector3.forward * offsetZ; }
    }
    
    private void Awake()
    {
        // Moves the player onto its own Z layer; Offset is applied to the net and the ships as
        // well.
        transform.position += Offset;
        // Keeps the starting spread within the configured limits, because Awake and Renew both
        // place the ships from it.
        startShipDistance = Mathf.Clamp(startShipDistance, minShipDistance, maxShipDistance);
        // Invincibility for debugging only survives in debug builds.
        if (!Debug.isDebugBuild) {
            debugInvincible = false;
        }

        sfxManager = SfxManager.Instance;
        guiManager = GuiManager.Instance;
        gameSettings = GameSettings.Instance;

        Net = UnityHelper.InstantiateGameObject(playerNetPrefab);
        Net.Player = this;
        Net.transform.position = Offset;

        // Places the ships half the start distance below and above the player on y. A start
        // distance of 7 puts them at y −3.5 and +3.5.
        Vector3 sideOffset = new Vector3(0, -startShipDistance / 2);
        PlayerShips = new PlayerShip[2] {
            CreatePlayerShip(sideOffset),
            CreatePlayerShip(-sideOffset)
        };

        allPlayerControls = GetComponents<PlayerControlBase>();
        // Backdrop controls and unusable ones are left out here; MakeBackdrop swaps this pool for
        // the backdrop ones.
        availablePlayerControls = allPlayerControls.Where((control) => (!control.Backdrop && control.Useable)).ToArray();
        foreach (PlayerControlBase control in allPlayerControls)
        {
            // Only the default controller starts enabled, and HasActiveControl stays false until a
            // control from the available pool activates.
            control.enabled = control == defaultController;
        }
        HasActiveControl = false;

        _healthPercent = 1;

        collidingEntitiesSetTemp = new HashSet<ICollidableIngameEntity>();

        comboOverCountdown = new Countdown(comboOverTime);
        spawnMovementDelayCountdown = new Countdown(spawnMovementDelay);
    }

    public void Start()
    {
        // Set in Start rather than Awake, after the singleton settings exist.
        LifesLeft = GameSettings.Instance.PlayerExtraLifes;
    }

    /// <summary>
    /// A new run has been started, put the player to back to center and reset everything.
    /// </summary>
    public void Renew()
    {
        // Without respawnAtCenter the player keeps its current spot, and the ships are re-placed
        // around it.
        if (respawnAtCenter) {
            transform.position = Offset;
        }
        // Going through the setter clamps the value, and because it is nonzero, EventDied cannot
        // fire here.
        HealthPercent = 1;
        Vector2 sideOffset = new Vector2(0, -startShipDistance / 2);
        PlayerShips[0].transform.position = transform.position + (Vector3) sideOffset;
        PlayerShips[1].transform.position = transform.position - (Vector3) sideOffset;
        currentLevelScoreWithoutMalus = 0;
        // Renew resets the gross level points and the spawn countdown, but it leaves the death
        // malus and the total score alone.
        spawnMovementDelayCountdown.Reset();
    }

    private void OnEnable()
    {
        if (Net != null) {
            Net.gameObject.SetActive(true);
        }
        foreach (PlayerShip someShip in PlayerShips)
        {
            if (someShip != null)
            {
                someShip.gameObject.SetActive(true);
            }
        }
    }

    private void OnDisable()
    {
        if (Net != null) {
            Net.gameObject.SetActive(false);
        }
        foreach (PlayerShip someShip in PlayerShips)
        {
            if (someShip != null)
            {
                someShip.gameObject.SetActive(false);
            }
        }
        // Stops the continuous damage sound and clears the combo, which is also pushed to both
        // ships.
        sfxManager.PlayerTakingDamage = false;
        CurrentCombo = 0;
    }

    private void OnDestroy()
    {
        if (Net != null) {
            Destroy(Net.gameObject);
        }
        foreach (PlayerShip someShip in PlayerShips)
        {
            if (someShip != null)
            {
                Destroy(someShip.gameObject);
            }
        }
    }

    private void FixedUpdate()
    {
        // The spawn delay only ticks in fixed steps, and only while time is left.
        if (spawnMovementDelayCountdown.TimeLeft > 0)
        {
            spawnMovementDelayCountdown.Update();
        }

        // prepare update
        collidingEntitiesSetTemp.Clear();

        // handle entities touching nets
        if (!IsInvincible)
        {
            foreach (PlayerShip ship in PlayerShips)
            {
                foreach (ICollidableIngameEntity touchingEntity in ship.UnresolvedCollidedHurtingEntities)
                {
                    collidingEntitiesSetTemp.Add(touchingEntity);
                    if (EventTouchesNetDestroyingEntity != null)
                    {
                        EventTouchesNetDestroyingEntity(this, ship, ship.transform.position, touchingEntity);
                    }
                }
            }
        }
        // Both ships' collisions are marked resolved every step, invincible or not, once their
        // lists have been read above.
        foreach (PlayerShip ship in PlayerShips)
        {
            ship.CollisionsResolved();
        }

        // handle damaging
        float totalNetDamaging = collidingEntitiesSetTemp.Where((entity) => (entity != null)).Sum((entity) => entity.DamageToPlayerPerSecond);

        // The damage sound and the combo break still happen when gameSettings forbids health loss;
        // only the TakeDamage call is skipped.
        bool takingDamage = totalNetDamaging > 0;
        sfxManager.PlayerTakingDamage = takingDamage;
        if (takingDamage)
        {
            if (gameSettings.PlayerCanTakeDamage)
            {
                // TakeDamage scales by Time.deltaTime, which is the fixed step inside FixedUpdate.
                // A total of 5 per second with multiplier 0.1 and a 0.02 step removes 0.01 health
                // per step, so full health lasts 100 steps (2 seconds).
                TakeDamage(totalNetDamaging * damageMultiplier, transform.position);
            }
            // The hit sound plays only when a run of damaging steps begins, not on every step of
            // it.
            if (!wasTakingDamageLastFrame)
            {
                sfxManager.PlayPlayerTookDamage(transform.position.x);
            }

            // Any damage ends a running combo and shows the broken-combo message.
            if (CurrentCombo > 0)
            {
                CurrentCombo = 0;
                guiManager.ShowComboBroken((Vector2) transform.position);
            }
        }
        wasTakingDamageLastFrame = takingDamage;
    }

    private void Update()
    {
        CheckDeactivatedControls();
        // Renderers are hidden every frame while in backdrop mode, so children added later are
        // hidden too.
        if (IsBackdrop)
        {
            foreach (Renderer rendererChild in GetComponentsInChildren<Renderer>()) {
                rendererChild.enabled = false;
            }
        }

        // The combo ends with a message and a sound once its countdown runs out; ProlongCombo
        // restarts that countdown.
        if (CurrentCombo > 0 && comboOverCountdown.Update())
        {
            // DELEGATE: Combo over
            CurrentCombo = 0;
            guiManager.ShowComboOver(transform.position);
            sfxManager.PlayerPlayerComboTimedOut(transform.position.x);
        }

        // Ticks the damage blinker every frame; DamageBlinkerOn exposes its state.
        damageBlinker.Update(null);
    }

    /// <summary>
    /// Polls each usable, disabled control in the available pool, and the first whose
    /// CheckActivation returns true becomes the only enabled control. It returns straight away, so
    /// later controls are not polled that frame, which matters for controls whose CheckActivation
    /// stores state.
    /// </summary>
    private void CheckDeactivatedControls()
    {
        foreach (PlayerControlBase control in availablePlayerControls)
        {
            if (control.Useable && !control.enabled)
            {
                if (control.CheckActivation())
                {
                    SetNewControl(control);
                    return;
                }
            }
        }
    }

    private void SetNewControl(PlayerControlBase newControl)
    {
        foreach (PlayerControlBase control in allPlayerControls)
        {
            control.enabled = control == newControl;
        }
        // Passing null would disable every control and clear HasActiveControl.
        HasActiveControl = newControl != null;
    }

    private void TakeDamage(float amount, Vector2 position)
    {
        // The index before the damage is kept so that crossing a warning threshold can be detected
        // afterwards.
        int lastHealthWarningIndex = GetHealthWarningIndex(HealthPercent);
        // The setter clamps the result to 0..1 and raises EventDied on reaching 0. That happens
        // before EventTakesDamage below.
        HealthPercent -= amount * Time.deltaTime;
        if (EventTakesDamage != null)
        {
            EventTakesDamage(this, amount);
        }
        // An exact comparison is reliable here because the setter clamps any negative result to 0.
        if (HealthPercent == 0)
        {
            // player is dead
            guiManager.ShowDeathMessage(position, LevelManager.Instance.EffectiveScoreMalusPerDeath);
        } else
        {
            // check if health warning threshold is reached
            int nextHealthWarningIndex = GetHealthWarningIndex(HealthPercent);
            // Health only drops here, so once an index is valid the new one cannot go back to −1,
            // and the array access stays in range.
            if (lastHealthWarningIndex != nextHealthWarningIndex)
            {
                guiManager.ShowHealthWarning(healthWarningLevels[nextHealthWarningIndex], position);
            }
        }
    }

    /// <summary>
    /// Returns (healthPercent -> healthWarningsIndex).
    /// </summary>
    /// <returns>
    /// The health warning index.
    /// </returns>
    /// <param name='healthPercent'>
    /// Health percent.
    /// </param>
    private int GetHealthWarningIndex(float healthPercent)
    {
        // Returns −1 when health is above every level or the array is empty.
        for (int i = 0; i < healthWarningLevels.Length; i++)
        {
            if (healthPercent <= healthWarningLevels[i])
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Creates a new player ship with custom offset.
    /// </summary>
    /// <returns>
    /// The player ship.
    /// </returns>
    /// <param name='offset'>
    /// Ship's offset to the player net.
    /// </param>
    private PlayerShip CreatePlayerShip(Vector2 offset)
    {
        PlayerShip ship = UnityHelper.InstantiateGameObject(playerShipPrefab, transform.position + (Vector3) offset, Quaternion.identity);
        // Hands the ship a back-reference to this player.
        ship.Initialize(this);
        return ship;
    }

    /// <summary>
    /// Updates the distance between the two ships by calculating the distance of both ships to the player and adding the two.
    /// </summary>
    public void UpdateShipDistance()
    {
        // The target is twice the distance of the farther ship from the player; the actual value
        // is the sum of both distances. Ships 3 and 4 away give a target of 8 and an actual
        // distance of 7.
        float distanceShip1 = Vector2.Distance(transform.position, PlayerShips[0].transform.position);
        float distanceShip2 = Vector2.Distance(transform.position, PlayerShips[1].transform.position);
        targetShipDistance = Mathf.Max(distanceShip1, distanceShip2) * 2;
        actualShipDistance = distanceShip1 + distanceShip2;
    }

    /// <summary>
    /// The target distance between the player ships.
    /// </summary>
    public float TargetShipDistance
    {
        get { return targetShipDistance; }
    }

    /// <summary>
    /// The actual distance between the player ships.
    /// </summary>
    public float ActualShipDistance
    {
        get { return actualShipDistance; }
    }

    /// <summary>
    /// Are the ships closed at the target distance?
    /// </summary>
    public bool ShipsClosed
    {
        get { return DoShipsTouch(TargetShipDistance); }
    }

    /// <summary>
    /// Are the ships touching (in close mode)?
    /// </summary>
    /// <returns>
    /// The ships touch.
    /// </returns>
    /// <param name='distance'>
    /// Distance to check for ship collision with.
    /// </param>
    public bool DoShipsTouch(float distance)
    {
        // Adds a 0.001 tolerance so that float drift just above the minimum still counts as
        // touching.
        return distance <= minShipDistance + 0.001f; // converge decimla problems
    }

    /// <summary>
    /// The maximum ship travel speed.
    /// </summary>
    public float MaxSpeed
    {
        get { return maxSpeed; }
    }

    /// <summary>
    /// The minimum ship distance.
    /// </summary>
    public float MinShipDistance
    {
        get { return minShipDistance; }
    }

    /// <summary>
    /// The maximum ship distance (at maximum the ships completely detached from the player).
    /// </summary>
    public float MaxShipDistance
    {
        get { return maxShipDistance; }
    }

    /// <summary>
    /// Max player ship travel speed, after taking net length into consideration
    /// </summary>
    public float CurrentMaxSpeed
    {
        // A divisor below 1 is clamped, so short distances keep full speed. With maxSpeed 0.28,
        // divider 0.5 and target 7, the divisor is 14 and the speed is 0.02; any target up to 0.5
        // gives 0.28.
        get { return MaxSpeed / Mathf.Max(TargetShipDistance / shipMaxSpeedPerDistanceDivider, 1); }
    }

    /// <summary>
    /// The speed at which the ships close automatically.
    /// </summary>
    public float ShipDistanceChangeAutoCloseSpeed
    {
        get { return shipDistanceChangeAutoCloseSpeed; }
    }

    /// <summary>
    /// Retrieves the actual change speed.
    /// </summary>
    /// <returns>
    /// The change speed.
    /// </returns>
    /// <param name='direction'>
    /// Direction (between -1 to 1).
    /// </param>
    public float GetChangeSpeed(float direction)
    {
        // The sign is kept, and closing uses its own speed: −0.5 × 20 gives −10, while 0.5 × 20
        // gives +10.
        if (direction < 0) {
            return direction * shipDistanceChangeDefaultCloseSpeed;
        }
        return direction * shipDistanceChangeDefaultOpenSpeed;
    }

    /// <summary>
    /// Gains points for the player.
    /// </summary>
    /// <param name='points'>
    /// Points to gain.
    /// </param>
    public void GainPoints(int points)
    {
        currentLevelScoreWithoutMalus += points;
    }
    
    public void AddDeathMalus(int lostPoints)
    {
        currentLevelDeathMalus += lostPoints;
    }

    /// <summary>
    /// Transfers score the player has amassed in the current level to the total score.
    /// </summary>
    public void TransferScoreLevelToTotal()
    {
        // The malus is subtracted as the level score moves into the total, then both level
        // counters are cleared.
        ScoreTotal += ScoreLevel;
        currentLevelScoreWithoutMalus = 0;
        currentLevelDeathMalus = 0;
    }

    public bool IsInvincible
    {
        // Backdrop players and players in a level that is ending ignore all hurting contacts.
        get { return debugInvincible || IsBackdrop || LevelIsEnding; }
    }

    public float ShipRadius
    {
        // Reads the radius of the first ship only.
        get { return PlayerShips[0].Radius; }
    }

    public float HealthPercent
    {
        get { return _healthPercent; }
        set {
            // Values are clamped, and unchanged values are ignored, so EventDied fires only on the
            // change to 0 and not on repeated zero assignments.
            value = Mathf.Clamp01(value);
            if (_healthPercent == value)
            {
                return;
            }
            _healthPercent = value;
            if (_healthPercent == 0)
            {
                // onDeath, GUI should not have a lingering combo
                ClearComboWithoutMessage();
                // DELEGATE: Player died
                if (EventDied != null)
                {
                    EventDied(this);
                }
            }
        }
    }

    public void MakeBackdrop()
    {
        IsBackdrop = true;

        // A max distance of 0 holds the ships together, and their renderers are hidden.
        maxShipDistance = 0;
        foreach (PlayerShip someShip in PlayerShips)
        {
            foreach (Renderer rendererChild in someShip.GetComponentsInChildren<Renderer>()) {
                rendererChild.enabled = false;
            }
        }
        // After this the Net reference compares equal to null under Unity's object equality, so
        // the null checks in OnEnable, OnDisable and OnDestroy skip it.
        Destroy(Net.gameObject);
        foreach (PlayerControlBase control in allPlayerControls)
        {
            control.enabled = false;
        }
        // Every control is disabled, and the pool now holds only the usable backdrop controls, so
        // CheckDeactivatedControls can activate one of them.
        availablePlayerControls = allPlayerControls.Where((control) => (control.Backdrop && control.Useable)).ToArray();
    }

    public void ProlongCombo(int entityCount)
    {
        CurrentCombo += entityCount;
        // Each call adds to the combo and restarts its timeout.
        comboOverCountdown.Reset();
    }
    
    /// <summary>
    /// Clears the combo without any GUI messages.
    /// </summary>
    public void ClearComboWithoutMessage()
    {
        CurrentCombo = 0;
    }

    public float DamageMultiplier
    {
        get { return damageMultiplier; }
    }
    
    public void ClearScore()
    {
        ScoreTotal = 0;
        currentLevelScoreWithoutMalus = 0;
        currentLevelDeathMalus = 0;
    }

    public int CurrentCombo
    {
        get {
            return _currentCombo;
        }
        private set {
            _currentCombo = value;
            // Every assignment is mirrored onto each ship, so PlayerShips must already exist.
            foreach (PlayerShip playerShip in PlayerShips) {
                playerShip.CurrentCombo = _currentCombo;
            }
        }
    }

    public bool DirectionSwapped
    {
        get;
        set;
    }

    public bool DamageBlinkerOn
    {
        get { return damageBlinker.On; }
    }

    public void SetTotalScoreScreenPosition(UnityEngine.Vector2 screenPosition)
    {
        // Flips y from Unity's bottom-origin screen coordinates to a top-origin GUI position.
        screenPosition.y = Screen.height - screenPosition.y;
        TotalScoreGUIPosition = screenPosition;
    }


    public void SetTotalScoreWorldPosition(UnityEngine.Vector2 worldPosition)
    {
        // Uses Camera.main; the world z is dropped because the input is a Vector2.
        SetTotalScoreScreenPosition(Camera.main.WorldToScreenPoint(worldPosition));
    }

    public void Teleport(Vector2 worldPosition)
    {
        // Only the XY displacement is used, and the player and the ships move by the same amount,
        // so their layout relative to each other is kept.
        Vector3 shipDisplacement = (Vector3) worldPosition - transform.position;
        shipDisplacement.z = 0;

        foreach (var ship in playerShips) {
            ship.transform.position += shipDisplacement;
            ship.ResetPosition();
        }

        transform.position += shipDisplacement;
    }
}
