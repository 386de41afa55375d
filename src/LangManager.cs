using System;
using UnityEngine;

public class CountdownTimer
{
    protected DateTime _dt;
    protected long _last;

    public CountdownTimer(int countdown)
    {
        Countdown = countdown;
    }

    public CountdownTimer()
    {
        Countdown = 0;
    }

    public long Countdown
    {
        get
        {
            double countdown = Utils.Countdown(_dt);
            _last = (long)countdown;
            if (_last == 0 && countdown > 0)
            {
                _last = 1;
            }
            else if (_last < 0)
            {
                _last = 0;
            }
            return _last;             
        }
        set
        {
            _dt = Utils.ParseTimeFromNow(value);
            _last = value;
        }
    }

    public long LastCountdown
    {
        get
        {
            return _last;
        }
    }
}
public class DebugUtil
{
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void Assert(bool test, string assertString)
    {
#if UNITY_EDITOR
        if(!test)
        {
            DebugUtil.LogError("Assert Failed! AssertString:"+assertString);
        }
#endif
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void FixMaterialInEditor(GameObject go)
    {
#if UNITY_EDITOR
        //UGUI材质名过长无法传输，修正为简单名字
        UnityEngine.UI.MaskableGraphic graphic = go.GetComponent<UnityEngine.UI.MaskableGraphic>();

        if (graphic != null &&
            graphic.material != null)
        {
            if (!string.IsNullOrEmpty(graphic.material.name))
            {
                if (graphic.material.name.Length > 32 ||
                    graphic.material.name.IndexOfAny("!@#$%^&*();".ToCharArray()) != -1)
                {
                    graphic.material.name = "default_material_name";
                }
            }
            else
            {
                graphic.material.name = "default_material_name";
            }
        }
#endif
    }
    public static void Log(string str, params object[] args)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.Log(GetLogString(str, args));
#endif
    }
    public static void LogWarning(string str, params object[] args)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.LogWarning(GetLogString(str, args));
#endif
    }
    public static void LogError(string str, params object[] args)
    {
#if UNITY_EDITOR
        UnityEngine.Debug.LogError(GetLogString(str, args));
#endif
    }
    private static string GetLogString(string str, params object[] args)
    {
        string ret = DateTime.Now.ToString("HH:mm:ss.fff")+" ";
        ret += string.Format(str, args);
        return ret;
    }
    
}
