// Stand-in for small UnityEngine enums: KeyCode, SystemLanguage, RuntimePlatform, Space, SendMessageOptions, HideFlags.
// Numbers are Unity's, since the game stores some of them as ints.
using System;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }

    public enum Space { World = 0, Self = 1 }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    [Flags]
    public enum HideFlags { None = 0 }
}
