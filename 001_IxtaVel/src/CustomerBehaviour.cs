/*
 * Drives one restaurant customer through a per-frame state machine: it waits for its character to
 * load, queues at the entrance, walks in through a door, and then hands control to subclass hooks
 * that choose posing, seating, eating, point pop-ups and leaving. Unity's Update counts down the
 * pop-up timer and then ticks the nested FSM, which runs the current state's Update and applies
 * any transition that state requested in the same frame. Most states are shared singletons, so
 * per-customer data lives on the behaviour itself (_time, _tracker, Door, SeatInfo). PathTracker
 * supplies the position and heading for every walk. The current Door is opened before each pass
 * through it and closed after.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class CustomerBehaviour : MonoBehaviour {
    protected FSM<CustomerBehaviour> fsm;
    /// <summary>
    /// Cached in Start and still 0 before then; PopText and PopTextSp fall back to it when given no
    /// time.
    /// </summary>
    protected float defaultPopTime;
    /// <summary>
    /// Holds the current state and a requested one. Setting State only records the request, and the
    /// swap (Exit old, Enter new) happens inside Update, so a state can ask for a change from its
    /// own Update without being exited mid-call.
    /// </summary>
    protected class FSM<T> {
        private T context;
        private IState<T> state;
        private IState<T> newState;
        private bool canChange = true;

        public FSM(T context) {
            this.context = context;
            state = Null;
        }

        /// <summary>
        /// Shared do-nothing state that a new FSM starts in, so the first requested state is
        /// entered through an ordinary Exit/Enter swap.
        /// </summary>
        public static readonly IState<T> Null = new NullState();
        public class NullState : IState<T> {
            public virtual void Enter(T cb) { }
            public virtual void Update(T cb) { }
            public virtual void Exit(T cb) { }
        }

        public IState<T> State {
            get { return state; }
            // A null value is ignored, which is how hooks that return null keep the current state
            // running; any other value waits in newState until ChangeState applies it.
            set {
                if (!canChange) DebugUtil.LogError("Can't change state.");
                if (value != null) newState = value;
            }
        }

        private bool StateChanged {
            get { return state != newState; }
        }

        private void ChangeState() {
            if (!StateChanged) {
                DebugUtil.LogError("state not changed.");
                return;
            }

            // canChange is false only around the Exit/Enter pair, so a request made from those
            // callbacks is logged, but it is still stored and applied by Update's loop.
            canChange = false;

            state.Exit(context);
            state = newState;
            state.Enter(context);

            canChange = true;
        }

        /// <summary>
        /// First applies a change requested from outside, such as Awake or Eat. Then it updates the
        /// current state, and while that Update requests a new state, it swaps and updates the new
        /// one at once. Example: WaitLoadingState sees the character ready and requests OnReady's
        /// state, which is entered and updated in the same frame.
        /// </summary>
        public void Update() {
            if(StateChanged) ChangeState();
            for (;;) {
                state.Update(context);
                if (state == newState) break;
                ChangeState();
            }
        }
    }

    protected interface IState<T> {
        void Enter(T cb);
        void Update(T cb);
        void Exit(T cb);
    }

    /// <summary>
    /// Base for all customer states; inheriting NullState gives every callback an empty default.
    /// </summary>
    protected class CustomerState : FSM<CustomerBehaviour>.NullState { }
    /// <summary>
    /// Idle state set once the customer has finished walking out.
    /// </summary>
    protected static readonly CustomerState NullState = new CustomerState();

    /// <summary>
    /// First state after Awake: it polls the character each frame until it reports ready, then the
    /// subclass picks the next state through OnReady.
    /// </summary>
    private class WaitLoadingState : CustomerState {
        #region singleton
        public WaitLoadingState() { }
        private static readonly WaitLoadingState instance = new WaitLoadingState();
        public static WaitLoadingState Instance { get { return instance; } }
        #endregion

        public override void Update(CustomerBehaviour c) {
            if (c._character.IsReady()) {
                c.fsm.State = c.OnReady();
                return;
            }
        }

        public override void Exit(CustomerBehaviour c) {
            c._character.SetFace(Character.Face.Normal);
        }
    }

    /// <summary>
    /// Path being walked; it is replaced on entering each walking state and advanced by WalkTo.
    /// </summary>
    protected PathTracker _tracker;
    /// <summary>
    /// Countdown shared by PoseState and WaitGoOutByNoSeatState, reduced by
    /// RestaurantManager.DeltaTime each update.
    /// </summary>
    protected float _time;
    /// <summary>
    /// Time left before the current pop-up is removed; a value of 0 or below means no automatic
    /// removal.
    /// </summary>
    protected float _pop_time;
    private Vector3 _dir;
    private Vector3 _to;
    /// <summary>
    /// When set, Update skips both the pop-up timer and the state machine.
    /// </summary>
    private bool _freeze;

    /// <summary>
    /// If this returns null, the setter ignores it and the customer keeps polling in
    /// WaitLoadingState.
    /// </summary>
    protected abstract CustomerState OnReady();

    protected Character _character;
    protected SoundPlayer sound;

    protected class WaitComingState : CustomerState {
        #region singleton
        public WaitComingState() { }
        private static readonly WaitComingState instance = new WaitComingState();
        public static WaitComingState Instance { get { return instance; } }
        #endregion

        public override void Enter(CustomerBehaviour c) {
            // Puts the customer on the door cell, facing along the path inward and standing,
            // before it may enter.
            c._tracker = new PathTracker(c.ComeInPath);
            c.transform.localPosition = c._tracker.StartPosition;
            c.transform.localRotation = Quaternion.LookRotation(c._tracker.TargetDirection, Vector3.up);



            c._character.PlayAnim(Character.Anim.Stay);
        }

        public override void Update(CustomerBehaviour c) {
            RestaurantWork rw = RestaurantWork.Instance;
            // IsStayingEntrance acts as a single entrance slot: only a customer that finds it
            // false claims it and moves on, and the others keep waiting here each frame.
            // WaitGoOutByNoSeatState.Exit clears it again.
            if (!rw.IsStayingEntrance) {
                rw.IsStayingEntrance = true;
                c.fsm.State = WaitOpenState.Instance;
                return;
            }
        }
    }

    private class WaitOpenState : CustomerState {
        #region singleton
        public WaitOpenState() { }
        private static readonly WaitOpenState instance = new WaitOpenState();
        public static WaitOpenState Instance { get { return instance; } }
        #endregion

        public override void Enter(CustomerBehaviour c) {
            // Idols get an arrival sound; when no SoundPlayer was found, the sound is skipped.
            if (c.IsIdol && c.sound != null)
            {
                if (c.IsIdol)
                {
                    c.sound.PlaySe("SE_JIN_COME_IDOL");

                }
            }

            c.OpenDoor();
        }

        public override void Update(CustomerBehaviour c) {
            var door = c.Door as MapSystem.IDoor;
            if(!door.Opened) DebugUtil.LogError("Door closed.");
            // Walking in starts only after the door's opening animation has ended.
            if (!door.IsAnimationPlaying) {
                c.fsm.State = ComeInState.Instance;
                return;
            }
        }
    }

    private class ComeInState : CustomerState {
        #region singleton
        public ComeInState() { }
        private static readonly ComeInState instance = new ComeInState();
        public static ComeInState Instance { get { return instance; } }
        #endregion

        public override void Enter(CustomerBehaviour c) {
            c._character.PlayAnim(Character.Anim.Walk);
        }

        public override void Update(CustomerBehaviour c) {
            // WalkTo returns true at the inner end of ComeInPath; the door is then closed and the
            // subclass picks the next state, PoseState by default.
            if (c.WalkTo(RestaurantManager.DeltaTime)) {
                c.CloseDoor();
                c.fsm.State = c.OnComeInFinished();
                return;
            }
        }

        public override void Exit(CustomerBehaviour c) {
            // The name label is shown after entering and hidden again in GoOutState.
            c._character.PopNameVisibility = true;
        }
    }

    protected virtual CustomerState OnComeInFinished() {
        return PoseState.Instance;
    }

    protected class PoseState : CustomerState {
        #region singleton
        public PoseState() { }
        private static readonly PoseState instance = new PoseState();
        public static PoseState Instance { get { return instance; } }
        #endregion

        public override void Enter(CustomerBehaviour c) {
            // InitializePosing starts the pose and returns its length; the base version logs an
            // error and returns 0, which ends posing on the first Update.
            c._time = c.InitializePosing();
        }

        public override void Update(CustomerBehaviour c) {
            c._time -= RestaurantManager.DeltaTime;
            if (c._time <= 0.0f) {
                // The base hook returns null, which the FSM ignores, so without an override the
                // customer stays here and the hook is called again every frame.
                c.fsm.State = c.OnPoseFinished();
                return;
            }
        }
    }

    protected virtual CustomerState OnPoseFinished() {
        return null;
    }

    /// <summary>
    /// Used when no seat is free: shock face and effect for a 1.5 countdown, then the customer
    /// leaves with a trudging walk.
    /// </summary>
    protected class WaitGoOutByNoSeatState : CustomerState {
        #region singleton
        public WaitGoOutByNoSeatState() { }
        private static readonly WaitGoOutByNoSeatState instance = new WaitGoOutByNoSeatState();
        public static WaitGoOutByNoSeatState Instance { get { return instance; } }
        #endregion

        /// <summary>
        /// One Trudge-animated GoOutState shared by all customers, separate from
        /// GoOutState.Instance, which uses Anim.None.
        /// </summary>
        private static readonly GoOutState goOutState = new GoOutState(Character.Anim.Trudge);

        public override void Enter(CustomerBehaviour c) {
            c._character.SetFace(Character.Face.Shocked);
            c._character.CrossFadeAnim(Character.Anim.Stay);

            CharacterEffectFactory.CreateEffect(c._character.gameObject, CharacterEffect.Type.Shock);

            c._time = 1.5f;

            c.OnWaitGoOutByNoSeatStart();
        }

        public override void Update(CustomerBehaviour c) {
			c._time -= RestaurantManager.DeltaTime;
            if (c._time <= 0.0f) {
                c.fsm.State = goOutState;
                return;
            }
        }

        public override void Exit(CustomerBehaviour c) {
            // Frees the entrance slot claimed in WaitComingState so the next customer can come in.
            RestaurantWork.Instance.IsStayingEntrance = false;
            c.OnWaitGoOutByNoSeatFinished();
        }
    }

    protected virtual void OnWaitGoOutByNoSeatStart() { }
    protected virtual void OnWaitGoOutByNoSeatFinished() { }

    /// <summary>
    /// Built per customer with its own path; passing the character's current facing lets
    /// PathTracker blend the first turn.
    /// </summary>
    protected class WalkToSeatState : CustomerState {
        private IEnumerable<Vector3> path;
        public WalkToSeatState(IEnumerable<Vector3> path) {
            this.path = path;
        }

        public override void Enter(CustomerBehaviour c) {
            c._tracker = new PathTracker(path, c._character.transform.forward);

            c._character.CrossFadeAnim(Character.Anim.Walk, 0.15f);
            c._character.SetFace(Character.Face.Normal);

            c.OnWalkToSeatStart();
        }

        public override void Update(CustomerBehaviour c) {
            if (c.WalkTo(RestaurantManager.DeltaTime)) {
                // IsSitting is set before the hook so that Exit, which runs when the hook's state
                // takes over, snaps the customer onto the chair and plays the sit animation.
                c.IsSitting = true;
                c.fsm.State = c.OnWalkToSeatFinisied();
                return;
            }
        }

        public override void Exit(CustomerBehaviour c) {
            if (c.IsSitting) {
                c.SetTransformAsSitting(true);
                c._character.PlayAnim(Character.Anim.Sit);
            }
        }
    }

    protected MapSystem.Furniture Door { get; set; }

    protected virtual void OnWalkToSeatStart() {}
    protected virtual CustomerState OnWalkToSeatFinisied() {
        DebugUtil.LogError("shouldn't be here.");
        return null;
    }

    protected virtual void OnStandUp() { }

    protected class WalkToDoorState : CustomerState {
        private Character.Anim returnPathAnim;
        public WalkToDoorState(Character.Anim returnPathAnim) {
            this.returnPathAnim = returnPathAnim;
        }
        public override void Enter(CustomerBehaviour c) {
            c.OnStandUp();
            c.IsSitting = false;
            // CreateWayBackFromSeat also rebinds Door to the exit of a randomly chosen path, and
            // GoOutState then builds its door path from that Door.
            c._tracker = new PathTracker(c.CreateWayBackFromSeat(), c._character.transform.forward);

            c._character.PlayAnim(returnPathAnim);
        }

        public override void Update(CustomerBehaviour c) {
            if (c.WalkTo(RestaurantManager.DeltaTime)) {
                c.fsm.State = GoOutState.Instance;
                return;
            }
        }

        public override void Exit(CustomerBehaviour c) {
            // Removes the anger effect, if any, once the customer reaches the door.
            CharacterEffectFactory.DestroyEffect(c.gameObject, CharacterEffect.Type.Anger);
        }
    }

    /// <summary>
    /// A new instance is made for each Eat call through CreateEatState, so timer and dontEat belong
    /// to one meal. The callbacks are sealed, so subclasses customise the meal through OnEnter,
    /// OnUpdate and TimeScale.
    /// </summary>
    protected class EatState : CustomerState {
        private Restaurant.RecipeInfo recipeInfo;
        protected float timer;
        protected float endTime;

        public EatState(Restaurant.RecipeInfo recipeInfo, float time) {
            if (recipeInfo.id == 0) DebugUtil.LogError("recipeInfo.id == 0");
            this.recipeInfo = recipeInfo;
            endTime = time;
            NormalizedAnimationStartTime = 0f;
        }

        /// <summary>
        /// Lets a meal start part-way through its animation; 0 starts from the beginning.
        /// </summary>
        public float NormalizedAnimationStartTime { private get; set; }

        protected virtual void OnEnter(CustomerBehaviour c) { }
        protected virtual void OnUpdate(CustomerBehaviour c) { }
        protected virtual float TimeScale { get { return 1f; } }

        bool dontEat;
        public sealed override void Enter(CustomerBehaviour c) {
            // During clearance the meal is skipped: the customer just sits and Update returns at
            // once, so the timer never runs and only an outside state change moves the customer
            // on.
            if (RestaurantManager.Instance.FloorMaster.ClearanceFlag)
            {
                dontEat = true;
                c.DestroyPopText();
                c._character.SetFace(Character.Face.Normal);
                c._character.PlayAnim(Character.Anim.Sit);
                return;
            }

            c.OnEatStart(recipeInfo);
            c.PlayEatAnimation(recipeInfo);
            c._character.NormalizedAnimationTime = NormalizedAnimationStartTime;
            c._character.SetFace(Character.Face.Normal);
            c.DestroyPopText();
            OnEnter(c);
        }

        public sealed override void Update(CustomerBehaviour c) {
            if (dontEat) return;
            
            // Example: with endTime 12, TimeScale 1 and DeltaTime 0.5, the meal ends after 24
            // updates; a TimeScale of 2 halves that to 12.
            float dt = TimeScale * RestaurantManager.DeltaTime;
            timer += dt;
            if (timer >= endTime) {
                c.fsm.State = c.OnEatFinished();
                return;
            }
            OnUpdate(c);
        }

        public sealed override void Exit(CustomerBehaviour c) {
			c._character.CrossFadeAnim(Character.Anim.Sit);
			// IsAte is set on every exit, including the exit from a meal skipped for clearance.
			c.IsAte = true;
        }
    }

    protected virtual void OnEatStart(Restaurant.RecipeInfo recipeInfo) { }

    /// <summary>
    /// Timed wait in the same pattern as EatState: m_fTimer rises by TimeScale * DeltaTime until it
    /// reaches m_fEndTime, then OnWaitGainPointFinished picks the next state, and null keeps
    /// waiting.
    /// </summary>
    protected class WaitGainPointState : CustomerState {
        
        protected float m_fTimer;
        protected float m_fEndTime;


        public WaitGainPointState(float fEndTime) {
            m_fEndTime = fEndTime;
            m_fTimer = 0.0f;
        }

        protected virtual void OnEnter(CustomerBehaviour c) { }

        protected virtual void OnUpdate(CustomerBehaviour c) { }

        protected virtual float TimeScale { get { return 1f; } }



        public sealed override void Enter(CustomerBehaviour c) {

            OnEnter(c);
        }

        public sealed override void Update(CustomerBehaviour c) {
            
            float dt = TimeScale * RestaurantManager.DeltaTime;
            m_fTimer += dt;

            if (m_fTimer >= m_fEndTime) {
                c.fsm.State = c.OnWaitGainPointFinished();
                return;
            }

            OnUpdate(c);
        }

        public sealed override void Exit(CustomerBehaviour c) {
        }
    }

    protected class GoOutState : CustomerState {
        #region singleton
        public GoOutState() : this(Character.Anim.None) { }
        private static readonly GoOutState instance = new GoOutState();
        public static GoOutState Instance { get { return instance; } }
        #endregion

        public GoOutState(Character.Anim anim) {
            this.anim = anim;
        }

        private Character.Anim anim;

        public override void Enter(CustomerBehaviour c) {
            // Walks ComeInPath backwards, from the inner cell out to the door cell, for whichever
            // Door is current.
            c._tracker = new PathTracker(c.ComeInPath.Reverse(), c._character.transform.forward);

            c.OpenDoor();

            c._character.CrossFadeAnim(anim, 0.15f);

            // Removes every character effect and pop-up and hides the name before the walk out.
            CharacterEffectFactory.DestroyEffect(c.gameObject);
            c._character.PopNameVisibility = false;
            c.DestroyPop();

            c.OnGoOutStart();
        }
        
        public override void Update(CustomerBehaviour c) {
            if(c.WalkTo(RestaurantManager.DeltaTime))
            {
                // Requests the idle state, then calls OnFinished. The FSM applies the switch only
                // after this Update returns, so Exit closes the door after OnFinished has run.
                c.fsm.State = NullState;
                c.OnFinished();
                return;
            }

        
        }

        public override void Exit(CustomerBehaviour c) {
            c.CloseDoor();
        }
    }

    protected virtual void OnGoOutStart() {}
    protected virtual void OnFinished() { }

    protected virtual CustomerState OnEatFinished() {
        return null;
    }

    protected virtual CustomerState OnWaitGainPointFinished() {
        return null;
    }

    private void Awake() {
        fsm = new FSM<CustomerBehaviour>(this);
        _character = GetComponent<Character>();
        // Only queued here; the state is entered on the first Update.
        fsm.State = WaitLoadingState.Instance;
        IsSitting = false;
		IsAte = false;
        _pop_time = 0f;

    }

	public virtual void Start() {
        sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();

        // Cached display time for pop-ups that are given no time of their own.
        defaultPopTime = RestaurantWork.Instance.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_MESSAGE_DISPLAY_TIME);
	}
    /// <summary>
    /// Reads the parameter again on every access, unlike the cached defaultPopTime.
    /// </summary>
    protected static float DefaultPopTime { get { return RestaurantWork.Instance.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_MESSAGE_DISPLAY_TIME); } }

    void Update() {
        // Pausing or freezing stops both the pop-up countdown and the states, so a pop-up stays up
        // until play resumes.
        if (RestaurantManager.IsPaused || _freeze) return;
        // A timer of 0, as set by the icon pops, never counts down, so those pop-ups stay until
        // DestroyPop is called.
        if(_pop_time > 0.0f) {
            _pop_time -= RestaurantManager.DeltaTime;
            if(_pop_time <= 0.0f) {
                _character.DestroyPop();
            }
        }
        fsm.Update();
	}
    
    protected virtual float InitializePosing() {
        DebugUtil.LogError("shouldn't be here.");
        return 0;
    }

    /// <summary>
    /// Advances the tracker by WalkSpeed * delta_time, copies its position and heading to the
    /// transform, and returns whether the path end was reached; callers switch state on true.
    /// Example: WalkSpeed 2 and delta_time 0.1 move 0.2 units.
    /// </summary>
    protected bool WalkTo(float delta_time) {
        float move_speed = delta_time * _character.WalkSpeed;
        _tracker.Move(move_speed);
        transform.localPosition = _tracker.Position;
        transform.localRotation = Quaternion.LookRotation(_tracker.Direction, Vector3.up);
        return _tracker.IsEnd;
    }

    /// <summary>
    /// Two-point path from the door cell to the nearest cell with non-negative coordinates. Map X
    /// goes to world z and Y to world x, plus 0.5 to reach cell centres. Example: a door at X = -1,
    /// Y = 3 gives (3.5, 0, -0.5) to (3.5, 0, 0.5), one step inward.
    /// </summary>
    private Vector3[] ComeInPath {
        get { return new[]{new Vector3(Door.Y + 0.5f, 0, Door.X + 0.5f),
                           new Vector3(Mathf.Max(0, Door.Y) + 0.5f, 0, Mathf.Max(0, Door.X) + 0.5f)}; }
    }

    protected virtual bool IsBonus { get { return false; } }

    protected Restaurant.SeatInfo SeatInfo { get; set; }
    protected Restaurant.PathInfo PathInfo { get; set; }
    
    /// <summary>
    /// Picks one of the seat's paths at random, makes its door current, and returns the path
    /// reversed so it runs from seat to door.
    /// </summary>
    protected IEnumerable<Vector3> CreateWayBackFromSeat() {
        PathInfo = SeatInfo.PathInfos.RandomElement();
        Door = PathInfo.Door;
        return PathInfo.Path.Reverse();
    }

    void OpenDoor() {
        var door = Door as MapSystem.IDoor;
        door.Open();
    }

    void CloseDoor() {
        var door = Door as MapSystem.IDoor;
        door.Close();
    }

    public bool IsIdol{
		get { return _character.IsIdol(); }
	}

	public int IdolID{
		get { return _character.GetIdolId(); }
	}

    public bool IsFriend
    {
        get { return _character.IsFriend(); }
    }
    
    public bool IsPlayer
    {
        get { return (_character.IsPlayer() || _character.IsHeroine()); }
	}

	public uint PlayerID{
		get { return _character.GetPlayerId(); }
	}

    public bool IsCharacterReady
    {
        get { return _character.IsReady(); }
    }

    bool isSitting = false;
    public bool IsSitting {
        get { return isSitting; }
        // Also hides the round shadow while sitting and shows it otherwise.
        protected set {
            isSitting = value;
            _character.RoundShadowVisible = !value;
        }
    }
	public bool IsAte { get; set; }

	private Vector3 GetSittingPosition(MapSystem.FurnitureCell furnitureCell) {
        float x, y, w;
        // 左上を原点とし、右方向をX軸、下方向をZ軸とする座標系でセルの座標を取得
        MapSystem.IntVector2 result = furnitureCell.Position;
        // 原点を左下に移動させる
        x = result.y + 0.5f;
        // Height comes from the chair furniture's ChairHeight.
        y = furnitureCell.Parent.Data.ChairHeight;
        w = furnitureCell.Position.x + 0.5f;
		return new Vector3(x, y, w);
    }

    protected void SetTransformAsSitting(bool makeChairReact)
    {
        var chairCell = SeatInfo.ChairCell;
        transform.localPosition = GetSittingPosition(chairCell);
        // Faces the table: the grid offset from chair to table is swapped into world axes, as in
        // ComeInPath. Example: chair (2,3) and table (3,3) give offset (1,0) and look direction
        // (0,0,1).
        var diff = SeatInfo.TableCell.Position - chairCell.Position;
        transform.localRotation = Quaternion.LookRotation(new Vector3(diff.y, 0, diff.x));
        if (makeChairReact) chairCell.Parent.OnSit();
    }

    public virtual void FinishVisiting(Vector3 dir) {
        DebugUtil.LogError("shouldn't be here.");
    }

    /// <summary>
    /// Seats the customer directly with no walk and without the chair's OnSit reaction.
    /// </summary>
    protected void PlaceSitting(Restaurant.SeatInfo seatInfo) {
        SeatInfo = seatInfo;
        SetTransformAsSitting(false);
		IsSitting = true;
    }

    private static Character.Anim GetEatAnimation(Restaurant.RecipeInfo recipeInfo) {
        switch (recipeInfo.genre) {
            case Restaurant.RECIPE_GENRE.GENRE_DRINK:
                return Character.Anim.Drink;
            default:
                return Character.Anim.Eat;
        }
    }
    
    protected void PlayEatAnimation(Restaurant.RecipeInfo recipeInfo) {
		_character.CrossFadeAnim(GetEatAnimation(recipeInfo));

		// Wrong choice or tiredness takes precedence over right choice. Rates are stored
		// multiplied by 10000, so 8000 gives speed 0.8; when none of the three holds, the speed is
		// left as it was.
		if (IsWrongChoice || IsTired ) 
		{
			var likeSpeed = RestaurantWork.Instance.getNPCParamSimple( IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_NPC_DISLIKE_MOTION_RATE );	
			var speed = (float)likeSpeed / 10000.0f; 
			_character.SetAnimationSpeed( speed );
		}
		else if(IsRightChoice)
		{
			var likeSpeed = RestaurantWork.Instance.getNPCParamSimple( IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_NPC_LIKE_MOTION_RATE );	
			var speed = (float)likeSpeed / 10000.0f; 
			_character.SetAnimationSpeed( speed );
		}
    }

	protected virtual bool IsRightChoice{
		get { return false; }
	}

	protected virtual bool IsWrongChoice{
		get { return false; }
	}

	protected virtual bool IsTired{
		get { return false; }
	}

    protected virtual float GetEatTimeScale(Restaurant.RecipeInfo recipeInfo) {
        return 1f;
    }

    /// <summary>
    /// Base time plus a random share of worldmax, then scaled per recipe. Example: base 10,
    /// worldmax 4, Random.value 0.5 and scale 1 give 12.
    /// </summary>
    protected float GetDefaultEatTime(Restaurant.RecipeInfo recipeInfo) {
		int worldmax;
		float eat_time = RestaurantWork.Instance.getNPCParamData(IxtaVel.NPC_PARAM_KIND.NPK_NPC_EAT_TIME, out worldmax);
		eat_time += UnityEngine.Random.value * worldmax;

		eat_time *= GetEatTimeScale(recipeInfo);
		return eat_time;
    }
    
    /// <summary>
    /// Subclasses may return an EatState subtype; the one-argument overload supplies the default
    /// time.
    /// </summary>
    protected virtual EatState CreateEatState(Restaurant.RecipeInfo recipeInfo, float time) {
        return new EatState(recipeInfo, time);
    }
    protected EatState CreateEatState(Restaurant.RecipeInfo recipeInfo) {
        return CreateEatState(recipeInfo, GetDefaultEatTime(recipeInfo)); 
    }

    /// <summary>
    /// Replaces whatever state is running; the swap happens on the next FSM update.
    /// </summary>
    public void Eat(Restaurant.RecipeInfo recipeInfo) {
        fsm.State = CreateEatState(recipeInfo);
    }


    /// <summary>
    /// Empty text returns false and leaves the pop-up alone. A popTime of 0 falls back to
    /// defaultPopTime, which is itself 0 before Start.
    /// </summary>
    protected bool PopText(string words, float popTime = 0f) {
        if (string.IsNullOrEmpty(words)) return false;
        _character.PopText(words);
        _pop_time = popTime != 0.0f ? popTime : defaultPopTime;
        return true;
    }
    /// <summary>
    /// Unlike PopText, popTime is used as given, so 0 keeps the pop-up up.
    /// </summary>
    protected bool PopTextSp(string words, float popTime) {
        if (string.IsNullOrEmpty(words)) return false;
        _character.PopTextSp(words);
        _pop_time = popTime;
        return true;
    }
    protected bool PopTextSp(string words) {
        return PopTextSp(words, defaultPopTime);
    }
    public void PopTextWithFace(string words, Character.Face face) {
        this.PopText(words);
        _character.SetFace(face);
    }
    protected bool PopGainThemeCookingEventPoint(uint uPoint, float fPopMoveDistance = 1f, float fPopWaitTime = 2f, float fPopMoveTime = 0.5f )
    {
        _character.PopGainThemeCookingEventPoint(uPoint, fPopMoveDistance, fPopWaitTime, fPopMoveTime);
        // The pop-up is removed once both its wait and move phases have passed, 2 + 0.5 = 2.5 with
        // the defaults.
        _pop_time = fPopWaitTime + fPopMoveTime;
        return true;
    }
    protected bool PopGainThemeCookingIdolPoint(float fBeforePos, float fAfterPos, float fGaugeMoveBeforeTime = 0.5f, float fGaugeMovingTime = 1f, float fGaugeMoveAfterTime = 0.5f)
    {
        _character.PopGainThemeCookingIdolPoint(fBeforePos, fAfterPos, fGaugeMoveBeforeTime, fGaugeMovingTime, fGaugeMoveAfterTime);
        // Lasts for the sum of the three gauge phases, 2 with the defaults.
        _pop_time = fGaugeMoveBeforeTime + fGaugeMovingTime + fGaugeMoveAfterTime;
        return true;
    }


    /// <summary>
    /// Icons set the timer to 0, so they stay until DestroyPop is called, for example by
    /// GoOutState.
    /// </summary>
    protected void PopEventIcon() {
        _character.PopIcon(Character.Icon.HeartPink);
        _pop_time = 0f;
    }

    protected void PopSkinshipIcon() {
        _character.PopIcon(Character.Icon.HeartSkinship);
        _pop_time = 0f;
    }

    protected void PopBonusIcon() {
        _character.PopIcon(Character.Icon.Box);
        _pop_time = 0f;
    }

    public void DestroyPop() {
        _character.DestroyPop();
    }

    public void DestroyPopText() {
        _character.DestroyPopText();
    }

    /// <summary>
    /// Freeze and Activate switch whether Update runs anything.
    /// </summary>
    public void Freeze() {
        _freeze = true;
    }

    public void Activate() {
        _freeze = false;
    }
}
