/*
 * Routes touch events from detector and recognizer components on the same GameObject through a
 * stack of InputState handlers. defaultStateStack is a linked list with a DummyState at the
 * bottom. PushState adds handlers at the front, while PopState only flags them, and flagged
 * handlers are purged on the next dispatch. doGesture offers an event to each handler front to
 * back until one returns null, which stops it, or returns another stack, which receives the event
 * before dispatch stops. The handler that stops a tap, swipe, finger-down or started continuous
 * gesture becomes lastState, which is ticked each frame and, if it captures, alone receives drags
 * and finger motion.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using System.Linq;

public class InputSystem : MonoBehaviour {
    private InputState lastState_;
    private static InputSystem instance_;
    /// <summary>
    /// Set by OnPinch and OnTwist and cleared in Update once no touches remain; while true, taps,
    /// swipes, holds, drags and raw finger events are dropped.
    /// </summary>
    private bool hackMultiTouch = false;
    /// <summary>
    /// Cached once in Start; if no EventSystem exists then, the selected-UI checks are skipped for
    /// this component's lifetime.
    /// </summary>
    private EventSystem _currentEventSystem;
    public InputState lastState
    {
        get { return lastState_; }
        private set { lastState_ = value; }
    }

    /// <summary>
    /// Root handler stack; handlers also return this exact instance to mean pass the event to the
    /// next state.
    /// </summary>
    public StateStack defaultStateStack { get; private set; }

    /// <summary>
    /// If no GameObject named InputSystem exists, instance_ stays null, Instance returns null and
    /// the lookup is retried on each access.
    /// </summary>
    static void createInstance()
    {
        if (GameObject.Find("InputSystem") == null) return;
        instance_ = GameObject.Find("InputSystem").GetComponent<InputSystem>();
    }

    public static InputSystem Instance
    {
        get
        {           
            if (instance_ == null) createInstance();
            return instance_;
        }
    }

    /// <summary>
    /// The stack is created here, so PushState depends on Awake having run; detectors or
    /// recognizers missing from this GameObject are simply not hooked.
    /// </summary>
    private void Awake()
    {        
        defaultStateStack = new StateStack();
        FingerDownDetector down_detector = this.GetComponent<FingerDownDetector>();
        if(down_detector != null) down_detector.OnFingerDown += OnFingerDown;
        FingerMotionDetector motion_detector = this.GetComponent<FingerMotionDetector>();
        if(motion_detector != null)
        {
            motion_detector.OnFingerStationary += OnFingerStationary;
            motion_detector.OnFingerMove += OnFingerMove;
        }
        FingerUpDetector up_detector = this.GetComponent<FingerUpDetector>();
        if (up_detector != null) up_detector.OnFingerUp += OnFingerUp;
        LongPressRecognizer longpress_recognizer = this.GetComponent<LongPressRecognizer>();
        if (longpress_recognizer != null) longpress_recognizer.OnGesture += OnHold;
        DragRecognizer drag_recognizer = this.GetComponent<DragRecognizer>();
        if (drag_recognizer != null) drag_recognizer.OnGesture += OnDrag;
        PinchRecognizer pinch_recognizer = this.GetComponent<PinchRecognizer>();
        if (pinch_recognizer != null) pinch_recognizer.OnGesture += OnPinch;
        TwistRecognizer twist_recognizer = this.GetComponent<TwistRecognizer>();
        if (twist_recognizer != null) twist_recognizer.OnGesture += OnTwist;
        SwipeRecognizer swipe_recognizer = this.GetComponent<SwipeRecognizer>();
        if (swipe_recognizer != null) swipe_recognizer.OnGesture += OnSwipe;
        TapRecognizer[] tap_recognizers = this.GetComponents<TapRecognizer>();
        if (tap_recognizers != null)
        {
            foreach (TapRecognizer tr in tap_recognizers)
            {
                // Only recognizers requiring exactly one tap feed OnTap; those with other tap
                // counts are not hooked here.
                if(tr.RequiredTaps == 1) tr.OnGesture += OnTap;
            }
        }
    }

    private void Start()
    {
        _currentEventSystem = EventSystem.current;
    }

    private void Update()
    {
        // Suppression lasts until every finger has lifted, not merely until the pinch or twist
        // ends.
        if(hackMultiTouch && FingerGestures.Touches.Count == 0)
        {
            hackMultiTouch = false;
        }
        if(lastState != null && !lastState.deprecated)
        lastState.Update();

    }

    /// <summary>
    /// Sends the event to one state only, bypassing stack order; a null or defaultStateStack result
    /// ends dispatch, while any other stack gets the event through doGesture.
    /// </summary>
    void doSingleGesture<T>(T gesture, InputState state, Func<InputState, T, StateStack> fn)
    {
        if (state == null) return;
        if (state.deprecated) return;
        StateStack s = fn(state, gesture);
        if (s == null) return;
        if(s != defaultStateStack)
            doGesture<T>(gesture, s, fn);        
    }

    /// <summary>
    /// Returns the state that ended dispatch, or null if all passed. Example: for stack [A, B,
    /// Dummy], A returns defaultStateStack so B is tried; B returns its customStack, the event runs
    /// through that stack, and B is returned.
    /// </summary>
    InputState doGesture<T>(T gesture, StateStack stack, Func<InputState,T, StateStack> fn)
    {        
        // The loop below also skips deprecated entries, so a popped handler never receives the
        // event.
        LinkedListExtensions.RemoveAll(stack.value, (x => x.deprecated));
        foreach (InputState l in stack.value)
        {
            if (l.deprecated) continue;
            StateStack s = fn(l, gesture);
            if (s == null)
            {
                // now s == null and l is the top most state in stack inputting err tap detection, so this tap is ignored
                return l;
            }
            // Returning the stack being walked counts as passing on; the nested call's result is
            // discarded and the outer state is reported.
            if (s != null && s != defaultStateStack && s != stack)
            {
                doGesture(gesture, s, fn);
                return l;
            }
        }
        return null;
    }


    private void OnTap(TapGesture gesture)
    {
        if (hackMultiTouch) return;
        if (_currentEventSystem != null && _currentEventSystem.currentSelectedGameObject != null) return;
        // Taps never go to a capturing lastState first; whichever state ends the tap replaces
        // lastState.
        lastState = doGesture(gesture, defaultStateStack, (s, g) => { return s.OnTap(g); });        
    }

    private void OnDrag(DragGesture gesture)
    {
        if(hackMultiTouch) return;
        // A capturing lastState takes the drag ahead of the selected-UI check and without walking
        // the stack.
        if (lastState != null && lastState.capture())
        {
            doSingleGesture(gesture, lastState, (s, g) => { return s.OnDrag(g); });
            return;
        }        
        if (_currentEventSystem != null &&  _currentEventSystem.currentSelectedGameObject != null) return;
        InputState s = doGesture(gesture, defaultStateStack, (state, g) => { return state.OnDrag(g); });    
        // Only the Started phase picks lastState, so later phases reach that same state alone if
        // it captures, or else walk the stack again.
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            lastState = s;
        }
    }

    private void OnPinch(PinchGesture gesture)
    {
        // Set before the UI check, so a pinch over selected UI still blocks single-touch handling.
        hackMultiTouch = true;
        if (_currentEventSystem != null && _currentEventSystem.currentSelectedGameObject != null) return;
        InputState s = doGesture(gesture, defaultStateStack, (state, g) => { return state.OnPinch(g); });
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            lastState = s;
        }
    }

    private void OnTwist(TwistGesture gesture)
    {
        // Same ordering as OnPinch: a twist suppresses single-touch input even when UI is
        // selected.
        hackMultiTouch = true;
        if (_currentEventSystem != null && _currentEventSystem.currentSelectedGameObject != null) return;
        InputState s = doGesture(gesture, defaultStateStack, (state, g) => { return state.OnTwist(g); });
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            lastState = s;
        }
    }

    private void OnSwipe(SwipeGesture gesture)
    {
        if(hackMultiTouch) return;
        if (_currentEventSystem != null && _currentEventSystem.currentSelectedGameObject != null) return;
        lastState = doGesture(gesture, defaultStateStack, (s, g) => { return s.OnSwipe(g); });
    }

    private void OnHold(LongPressGesture gesture)
    {
        if (hackMultiTouch) return;
        if (_currentEventSystem != null && _currentEventSystem.currentSelectedGameObject != null) return;
        // A hold is dispatched but never changes lastState.
        doGesture(gesture, defaultStateStack, (state, g) => { return state.OnHold(g); });
    }

    private void OnFingerDown(FingerDownEvent evt)
    {
        if (hackMultiTouch) return;
        if (_currentEventSystem != null && _currentEventSystem.currentSelectedGameObject != null) return;
        // The state that ends a finger-down becomes the receiver of later captured stationary,
        // move and up events.
        lastState = doGesture(evt, defaultStateStack, (s, e) => { return s.OnRawInput(InputType.DOWN, e); });
    }

    private void OnFingerStationary(FingerMotionEvent evt)
    {
        if(hackMultiTouch) return;
        if(lastState != null && lastState.capture())
        {
            doSingleGesture(evt, lastState, (s, e) => { return s.OnRawInput(InputType.STATIONAY, e); });
            return;
        }
        if (_currentEventSystem != null && _currentEventSystem.currentSelectedGameObject != null) return;
        // Uncaptured motion walks the whole stack without changing lastState.
        doGesture(evt, defaultStateStack, (s, e) => { return s.OnRawInput(InputType.STATIONAY, e); });
    }

    private void OnFingerMove(FingerMotionEvent evt)
    {
        if (hackMultiTouch) return;
        if (lastState != null && lastState.capture())
        {
            doSingleGesture(evt, lastState, (s, e) => { return s.OnRawInput(InputType.MOVE, e); });
            return;
        }
        if (_currentEventSystem != null && _currentEventSystem.currentSelectedGameObject != null) return;
        doGesture(evt, defaultStateStack, (s, e) => { return s.OnRawInput(InputType.MOVE, e); });
    }

    private void OnFingerUp(FingerUpEvent evt)
    {
        if (hackMultiTouch) return;
        if (lastState != null && lastState.capture())
        {
            doSingleGesture(evt, lastState, (s, e) => { return s.OnRawInput(InputType.UP, e); });
            return;
        }
        if (_currentEventSystem != null && _currentEventSystem.currentSelectedGameObject != null) return;
        doGesture(evt, defaultStateStack, (s, e) => { return s.OnRawInput(InputType.UP, e); });
    }

    public bool PushState(InputState state)
    {
        // Newest state goes first so it sees events before older ones; duplicates are not checked.
        defaultStateStack.value.AddFirst(state);
        return true;
    }

    public bool PopState(InputState state)
    {
        // An out-of-order pop only logs a warning; the state is still flagged wherever it sits.
        if(defaultStateStack.value.First.Value != state) Debug.LogWarning("Push/Pop input state in wrong order! State to pop out: " + state+" State in stack: "+defaultStateStack.value.First.Value);
        // Only flags the state; its node stays in the list until the next doGesture on this stack
        // purges it.
        state.Deprecate();        
        return true;
    }


    public InputState Disable()
    {
        // The DummyState placed on top ends every event at itself; the returned state is the token
        // to hand to Enable.
        if(defaultStateStack.value.AddFirst(new DummyState()) == null) return null;
        return defaultStateStack.value.First();
    }

    public bool Enable(InputState state)
    {
        return PopState(state);
    }

    /// <summary>
    /// Each stack is seeded with a DummyState, so an event offered to a stack with no handlers
    /// stops there.
    /// </summary>
    public class StateStack
    {
        public LinkedList<InputState> value { get; private set; }

        public StateStack()
        {
            value = new LinkedList<InputState>();
            value.AddFirst(new DummyState());
        }
    }

    /// <summary>
    /// CAMERA, DEPLOY and UNIT_CTRL share values with LEVEL1 to LEVEL3, so each compares equal to
    /// its counterpart.
    /// </summary>
    public enum Priority
    {
        LEVEL1 = 1,
         LEVEL2 = 2,
         LEVEL3 = 3,
         LEVEL4 = 4,
        CAMERA = 1,
        DEPLOY = 2,
        UNIT_CTRL = 3
    }

    public enum GestureType
    {
        TAP = 0,
        DRAG = 1,
        PINCH = 2,
        TWIST = 3,
        DOUBLETAP = 4,
    }

    public enum GestureStage
    {
        Started = 1,
        Updated = 2,
        Ended = 3,
    }

    public enum InputType
    {
        DOWN = 0,
        STATIONAY = 1,
        MOVE = 2,
        UP = 3,
    }
    /// <summary>
    /// Each On method returns defaultStateStack to pass the event on, null to consume it, or
    /// another stack to forward it there; the base passes everything on.
    /// </summary>
    public abstract class InputState
    {
        /// <summary>
        /// Set only by Deprecate and never cleared; dispatch skips and purges deprecated states.
        /// </summary>
        public bool deprecated { get; private set; }

        protected InputState() { }

        public virtual InputSystem.StateStack OnTap(TapGesture g)
        {
            return InputSystem.Instance.defaultStateStack;
        }

        public virtual InputSystem.StateStack OnDoubleTap(TapGesture g)
        {
            return InputSystem.Instance.defaultStateStack;
        }

        public virtual InputSystem.StateStack OnDrag(DragGesture g)
        {
            return InputSystem.Instance.defaultStateStack;
        }

        public virtual InputSystem.StateStack OnPinch(PinchGesture g)
        {
            return InputSystem.Instance.defaultStateStack;
        }

        public virtual InputSystem.StateStack OnTwist(TwistGesture g)
        {
            return InputSystem.Instance.defaultStateStack;
        }

        public virtual InputSystem.StateStack OnSwipe(SwipeGesture g)
        {
            return InputSystem.Instance.defaultStateStack;
        }

        public virtual InputSystem.StateStack OnHold(LongPressGesture g)
        {
            return InputSystem.Instance.defaultStateStack;
        }

        public virtual InputSystem.StateStack OnRawInput(InputType t, FingerEvent e)
        {
            return InputSystem.Instance.defaultStateStack;
        }

        public virtual void Update(){ }
        
        public void Deprecate() { deprecated = true; }

        /// <summary>
        /// When true and this state is lastState, drags and finger motion go only to it, before the
        /// selected-UI check.
        /// </summary>
        public virtual bool capture() { return false; }
    }

    /// <summary>
    /// Consumes every event without acting; serves as the floor of each stack and as the blocker
    /// pushed by Disable.
    /// </summary>
    public class DummyState : InputState
    {
        public DummyState() { }
        public override InputSystem.StateStack OnTap(TapGesture g)
        {
            return null;
        }

        public override InputSystem.StateStack OnDoubleTap(TapGesture g)
        {
            return null;
        }

        public override InputSystem.StateStack OnDrag(DragGesture g)
        {
            return null;
        }

        public override InputSystem.StateStack OnPinch(PinchGesture g)
        {
            return null;
        }

        public override InputSystem.StateStack OnTwist(TwistGesture g)
        {
            return null;
        }

        public override InputSystem.StateStack OnSwipe(SwipeGesture g)
        {
            return null;
        }

        public override InputSystem.StateStack OnHold(LongPressGesture g)
        {
            return null;
        }

        public override InputSystem.StateStack OnRawInput(InputType t, FingerEvent e)
        {
            return null;
        }
    }

    /// <summary>
    /// Forwards every event into its own customStack, whose states then receive input; with nothing
    /// added, that stack's DummyState consumes it and dispatch in the outer stack stops here.
    /// </summary>
    public abstract class CustomizedInputState : InputState
    {
        protected InputSystem.StateStack customStack;

        protected CustomizedInputState()
        {
            customStack = new InputSystem.StateStack();
        }
        public override InputSystem.StateStack OnTap(TapGesture g)
        {
            return customStack;
        }

        public override InputSystem.StateStack OnDoubleTap(TapGesture g)
        {
            return customStack;
        }

        public override InputSystem.StateStack OnDrag(DragGesture g)
        {
            return customStack;
        }

        public override InputSystem.StateStack OnPinch(PinchGesture g)
        {
            return customStack;
        }

        public override InputSystem.StateStack OnTwist(TwistGesture g)
        {
            return customStack;
        }

        public override InputSystem.StateStack OnSwipe(SwipeGesture g)
        {
            return customStack;
        }

        public override InputSystem.StateStack OnHold(LongPressGesture g)
        {
            return customStack;
        }

        public override InputSystem.StateStack OnRawInput(InputType t, FingerEvent e)
        {
            return customStack;
        }

        public override void Update()
        {

        }
    }

}
