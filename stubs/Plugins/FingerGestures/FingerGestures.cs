// Stands in for the FingerGestures library: gestures and finger events, the recognizers (Tap, Drag, LongPress, Pinch,
// Twist, Swipe) and detectors (FingerDown, FingerUp, FingerMotion) as components with typed events, and the
// FingerGestures hub. No touch input exists: the host delivers a tap with FingerGestures.SimulateTap(target, position)
// and a drag with SimulateDrag(target, from, to), which, like the real library, raise each active component's event
// and send its message ("OnFingerDown", "OnFingerMove", "OnFingerUp", "OnTap", "OnDrag") to the component's own
// object and to the selected object.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every enabled component adds itself to the static enabledComponents list. SimulateTap and
/// SimulateDrag call Active again before each batch of events, so a component that a handler
/// disables or destroys mid-gesture gets none of the later events.
/// </summary>
public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class Gesture
{
    public Vector2 Position { get; internal set; }
    public GameObject Selection { get; internal set; }
}

public class TapGesture : Gesture
{
    public int Taps { get; internal set; }
}

public class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; internal set; }
}

public class DragGesture : ContinuousGesture { }
public class PinchGesture : ContinuousGesture { }
public class TwistGesture : ContinuousGesture { }
public class SwipeGesture : Gesture { }
public class LongPressGesture : Gesture { }

public class FingerEvent
{
    public Vector2 Position { get; internal set; }
    public GameObject Selection { get; internal set; }
}

public class FingerDownEvent : FingerEvent { }
public class FingerUpEvent : FingerEvent { }
public class FingerMotionEvent : FingerEvent { }

public delegate void GestureEventHandler<T>(T gesture) where T : Gesture;
public delegate void FingerEventHandler<T>(T eventData) where T : FingerEvent;

public abstract class FingerGestureComponent : MonoBehaviour
{
    public bool UseSendMessage = true;
    public bool SendMessageToSelection = true;

    internal static readonly List<FingerGestureComponent> enabledComponents = new List<FingerGestureComponent>();

    protected virtual void OnEnable() { if (!enabledComponents.Contains(this)) enabledComponents.Add(this); }
    protected virtual void OnDisable() { enabledComponents.Remove(this); }

    protected void Send(string message, object data, GameObject selection)
    {
        if (!UseSendMessage) return;
        gameObject.SendMessage(message, data, SendMessageOptions.DontRequireReceiver);
        if (SendMessageToSelection && selection != null && selection != gameObject)
            selection.SendMessage(message, data, SendMessageOptions.DontRequireReceiver);
    }
}

public abstract class GestureRecognizer : FingerGestureComponent { }

public abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture
{
    public event GestureEventHandler<T> OnGesture;
    protected abstract string MessageName { get; }

    internal void Raise(T gesture)
    {
        OnGesture?.Invoke(gesture);
        Send(MessageName, gesture, gesture.Selection);
    }
}

public class TapRecognizer : GestureRecognizerTS<TapGesture>
{
    /// <summary>
    /// Only recognizers with RequiredTaps of 1 ever fire in this stub, since SimulateTap makes a
    /// single tap, while the real recognizer counts repeated taps up to the number required.
    /// </summary>
    public int RequiredTaps = 1;
    protected override string MessageName { get { return "OnTap"; } }
}

public class DragRecognizer : GestureRecognizerTS<DragGesture> { protected override string MessageName { get { return "OnDrag"; } } }
public class LongPressRecognizer : GestureRecognizerTS<LongPressGesture> { protected override string MessageName { get { return "OnLongPress"; } } }
public class PinchRecognizer : GestureRecognizerTS<PinchGesture> { protected override string MessageName { get { return "OnPinch"; } } }
public class TwistRecognizer : GestureRecognizerTS<TwistGesture> { protected override string MessageName { get { return "OnTwist"; } } }
public class SwipeRecognizer : GestureRecognizerTS<SwipeGesture> { protected override string MessageName { get { return "OnSwipe"; } } }

public abstract class FingerEventDetector : FingerGestureComponent { }

public class FingerDownDetector : FingerEventDetector
{
    public event FingerEventHandler<FingerDownEvent> OnFingerDown;
    internal void Raise(FingerDownEvent e) { OnFingerDown?.Invoke(e); Send("OnFingerDown", e, e.Selection); }
}

public class FingerUpDetector : FingerEventDetector
{
    public event FingerEventHandler<FingerUpEvent> OnFingerUp;
    internal void Raise(FingerUpEvent e) { OnFingerUp?.Invoke(e); Send("OnFingerUp", e, e.Selection); }
}

public class FingerMotionDetector : FingerEventDetector
{
    public event FingerEventHandler<FingerMotionEvent> OnFingerMove;
    /// <summary>
    /// Never raised in this stub, while the real detector raises it when a touching finger stays
    /// still.
    /// </summary>
    public event FingerEventHandler<FingerMotionEvent> OnFingerStationary;
    internal void Raise(FingerMotionEvent e) { OnFingerMove?.Invoke(e); Send("OnFingerMove", e, e.Selection); }
}

public class FingerGestures : MonoBehaviour
{
    static readonly List<Vector2> touches = new List<Vector2>();

    public static IReadOnlyList<Vector2> Touches { get { return touches; } }

    public static void SimulateTap(GameObject target, Vector2 screenPosition)
    {
        touches.Add(screenPosition);
        foreach (var d in Active<FingerDownDetector>()) d.Raise(new FingerDownEvent { Position = screenPosition, Selection = target });
        touches.Remove(screenPosition);
        foreach (var d in Active<FingerUpDetector>()) d.Raise(new FingerUpEvent { Position = screenPosition, Selection = target });
        foreach (var r in Active<TapRecognizer>())
            if (r.RequiredTaps == 1) r.Raise(new TapGesture { Position = screenPosition, Selection = target, Taps = 1 });
    }

    // A drag from one screen point to another in steps of at most 10 pixels: finger down, drag started, moves with
    // the drag updated, finger up, drag ended.
    public static void SimulateDrag(GameObject target, Vector2 from, Vector2 to)
    {
        int steps = (int)((to - from).magnitude / 10f) + 1;
        touches.Add(from);
        foreach (var d in Active<FingerDownDetector>()) d.Raise(new FingerDownEvent { Position = from, Selection = target });
        foreach (var r in Active<DragRecognizer>()) r.Raise(new DragGesture { Position = from, Selection = target, Phase = ContinuousGesturePhase.Started });
        for (int i = 1; i <= steps; i++)
        {
            Vector2 p = from + (to - from) / (steps / (float)i);
            foreach (var d in Active<FingerMotionDetector>()) d.Raise(new FingerMotionEvent { Position = p, Selection = target });
            foreach (var r in Active<DragRecognizer>()) r.Raise(new DragGesture { Position = p, Selection = target, Phase = ContinuousGesturePhase.Updated });
        }
        touches.Remove(from);
        foreach (var d in Active<FingerUpDetector>()) d.Raise(new FingerUpEvent { Position = to, Selection = target });
        foreach (var r in Active<DragRecognizer>()) r.Raise(new DragGesture { Position = to, Selection = target, Phase = ContinuousGesturePhase.Ended });
    }

    static List<T> Active<T>() where T : FingerGestureComponent
    {
        FingerGestureComponent.enabledComponents.RemoveAll(c => c == null);
        return FingerGestureComponent.enabledComponents.Where(c => c.isActiveAndEnabled).OfType<T>().ToList();
    }
}
