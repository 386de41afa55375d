// Stands in for iTween: MoveTo along a "path" (Catmull-Rom through the points, as iTween does) and ValueTo
// (float, or int when "from" and "to" are both int), run over frames by an iTween component added to the target.
// Keys are case-insensitive; "onupdate" and "oncomplete" are sent with SendMessage to "onupdatetarget" /
// "oncompletetarget" (default: the target). Eases: "linear", "easeOutSine", default "easeOutExpo".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    [NonSerialized] Hashtable args;
    [NonSerialized] string type;
    [NonSerialized] float time, runningTime, percentage;
    [NonSerialized] bool started;
    [NonSerialized] Vector3[] path;

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        foreach (var other in target.GetComponents<iTween>())
            if (other.type == "move") { other.args = null; Destroy(other); }
        Launch(target, args, "move");
    }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

    static void Launch(GameObject target, Hashtable args, string type)
    {
        var clean = new Hashtable(args.Count);
        foreach (DictionaryEntry e in args) clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
        var tween = target.AddComponent<iTween>();
        tween.args = clean;
        tween.type = type;
        // Only "time" is read here; iTween keys such as "delay", "speed" and "looptype" have no
        // effect, unlike iTween.
        tween.time = clean.ContainsKey("time") ? Convert.ToSingle(clean["time"]) : 1f;
    }

    void Update()
    {
        if (args == null) return;
        if (!started) { started = true; if (type == "move") BuildPath(); }
        if (percentage < 1f)
        {
            Apply(Ease(percentage));
            runningTime += Time.deltaTime;
            percentage = time > 0 ? runningTime / time : 1f;
            return;
        }
        Apply(1f);
        var a = args;
        args = null;
        Destroy(this);
        // "oncompleteparams" is never read here, so the message carries null, whereas iTween sends
        // that value with the oncomplete message.
        CallBack(a, "oncomplete", null);
    }

    void Apply(float t)
    {
        if (type == "move") { transform.position = Interp(Mathf.Clamp(t, 0f, 1f)); return; }
        object from = args["from"], to = args["to"];
        if (from is int && to is int)
            CallBack(args, "onupdate", (int)Math.Round((int)from + ((int)to - (int)from) * (double)t));
        else
        {
            float f = Convert.ToSingle(from);
            CallBack(args, "onupdate", f + (Convert.ToSingle(to) - f) * t);
        }
    }

    void CallBack(Hashtable a, string key, object value)
    {
        string message = a[key] as string;
        if (string.IsNullOrEmpty(message)) return;
        var target = a[key + "target"] as GameObject;
        if (target == null) target = gameObject;
        if (target != null) target.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
    }

    float Ease(float t)
    {
        switch ((args["easetype"] as string ?? "").ToLowerInvariant())
        {
            case "linear": return t;
            case "easeoutsine": return Mathf.Sin(t * Mathf.PI / 2f);
            default: return 1f - Mathf.Pow(2f, -10f * t);
        }
    }

    void BuildPath()
    {
        var supplied = (Vector3[])args["path"];
        bool plotStart = transform.position != supplied[0];
        int offset = plotStart ? 2 : 1;
        path = new Vector3[supplied.Length + offset + 1];
        if (plotStart) path[1] = transform.position;
        Array.Copy(supplied, 0, path, offset, supplied.Length);
        int n = path.Length;
        path[0] = path[1] + (path[1] - path[2]);
        path[n - 1] = path[n - 2] + (path[n - 2] - path[n - 3]);
    }

    Vector3 Interp(float t)
    {
        int sections = path.Length - 3;
        int current = Math.Min((int)Math.Floor(t * sections), sections - 1);
        float u = t * sections - current;
        Vector3 a = path[current], b = path[current + 1], c = path[current + 2], d = path[current + 3];
        return ((d - a + (b - c) * 3f) * (u * u * u) + (a * 2f - b * 5f + c * 4f - d) * (u * u) + (c - a) * u + b * 2f) * 0.5f;
    }
}
