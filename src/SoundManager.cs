/*
 * Plays background music on one dedicated AudioSource and sound effects on a growable pool of
 * AudioSources, all created as children of this object by Init, which must run before anything
 * plays. A play request looks up the audio key in the audio table and loads the clip through
 * ResourceManager. PlaySoundWorkClip then picks a source and renames it to the audio key, and
 * later stop, pause and fade requests find sources by that name. On/off switches for music and
 * effects persist in local storage, and Update drives one fade at a time on a single shared target
 * source.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SoundManager : SingletonPersistent<SoundManager>
{
    /// <summary>
    /// Receives the audio key once a non-looping clip's length has elapsed.
    /// </summary>
    public delegate void AudioCallback(string audioKey);

    private static readonly string KEY_MUSIC_SWITCH_BG = "key_music_switch_bg";
    private static readonly string KEY_MUSIC_SWITCH_EFFECT = "key_music_switch_effect";

    /// <summary>
    /// Effect sources created up front; the pool grows past this when all are busy.
    /// </summary>
    private const int INIT_BUFFER_EFFECT = 10;

    private AudioSource m_BgAudioSource;
    private List<AudioSource> m_EffectAudioSource = new List<AudioSource>();
    /// <summary>
    /// Single target shared by fade-in and fade-out; starting either one replaces it.
    /// </summary>
    private AudioSource m_FadeTargetSource;

    /// <summary>
    /// A nonzero duration marks a fade as running; Update sets it back to 0 when the fade ends.
    /// </summary>
    public float m_BgFadeInDuration;
    public float m_BgFadeOutDuration;
    /// <summary>
    /// Last requested music key, kept even while music is off so that turning music back on can
    /// replay it.
    /// </summary>
    private string m_BackgroundMusic;

    private float m_BgFadeInTimer;
    private float m_BgFadeOutTimer;

    private bool canPlayMusic = true; //可否播放背景声音
    private bool canPlaySound = true; //可否播放音效

    /// <summary>
    /// 控制背景声音的开关
    /// </summary>
    public bool CanPlayMusic
    {
        get {return canPlayMusic;}
        set
        {
            canPlayMusic = value;
            // Persisted as 1 or 0. Turning music on restarts the remembered track in a loop;
            // turning it off stops the background source.
            LocalStorage.SetInt(KEY_MUSIC_SWITCH_BG, canPlayMusic ? 1 : 0);
            
            if(!canPlayMusic)
                StopMusic(true);
            else if(!string.IsNullOrEmpty(m_BackgroundMusic))
                PlayBackgroundMusic(m_BackgroundMusic, true);
        }
    }

    /// <summary>
    /// 控制音效的开关
    /// </summary>
    public bool CanPlaySound
    {
        get { return canPlaySound; }
        set
        {
            canPlaySound = value;
            LocalStorage.SetInt(KEY_MUSIC_SWITCH_EFFECT, canPlaySound ? 1 : 0);

            // Stops every effect source, since no action key is passed.
            if(!canPlaySound)
                StopMusic(false);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        
    }

    void Start()
    {
    }

    public void Init()
    {
        m_BgAudioSource = Create("BG");
        for (int i = 0; i < INIT_BUFFER_EFFECT; i++)
        {
            m_EffectAudioSource.Add(Create("Effect_" + i));
        }
        
        // Switches default to on when nothing is stored. The fields are set directly, so loading
        // them neither stops nor replays anything.
        canPlayMusic = LocalStorage.GetInt(KEY_MUSIC_SWITCH_BG, 1) > 0;
        canPlaySound = LocalStorage.GetInt(KEY_MUSIC_SWITCH_EFFECT, 1) > 0;
    }

    /// <summary>
    /// 创建AudioSource
    /// </summary>
    private AudioSource Create(string objName)
    {
        GameObject obj = new GameObject(objName);
        GameObject_Hierarchy.ChangeParent(obj, gameObject);
        
        AudioSource source = obj.AddComponent<AudioSource>();
        // Sources start only when PlaySoundWorkClip plays them, never on creation.
        source.playOnAwake = false;
        source.volume = 1f;

        return source;
    }
    public void PlayBackgroundMusic(EnumAudioKey soundEnum, bool loop = false, bool forceStopOther = false)
    {
        PlayBackgroundMusic(soundEnum.ToString(), loop, forceStopOther);
    }

    public void PlayBackgroundMusic(string audioKey, bool loop = false, bool forceStopOther = false)
    {
        // The key is stored before the switch check, so a track requested while music is off
        // starts when CanPlayMusic is set to true.
        m_BackgroundMusic = audioKey;
        if(!CanPlayMusic)
            return;
        
        PlaySound(audioKey, true, loop, forceStopOther, true);
    }

    public void PlayEffectMusic(EnumAudioKey audioKey, bool loop = false, bool forceStopOther = false, AudioCallback finishCallback = null, float fadeInTime = 0, bool isAsync = true)
    {
        PlayEffectMusic(audioKey.ToString(), loop, forceStopOther, finishCallback, fadeInTime, isAsync);
    }

    public void PlayEffectMusic(string audioKey, bool loop = false, bool forceStopOther = false,
        AudioCallback finishCallback = null, float fadeInTime = 0, bool isAsync = true)
    {
        if(!CanPlaySound)
            return;
        
        PlaySound(audioKey, false, loop, forceStopOther, true, finishCallback, fadeInTime, isAsync);
    }

    public void SetMusicMute(bool isBackground, bool mute)
    {
        if (isBackground)
        {
            m_BgAudioSource.mute = mute;
        }
        else
        {
            for (int i = 0; i < m_EffectAudioSource.Count; i++)
            {
                m_EffectAudioSource[i].mute = mute;
            }
        }
    }

    private void SetMusicState(bool isBackground, bool pause, string actionKey = null)
    {
        if (isBackground)
        {
            if (pause)
                m_BgAudioSource.Pause();
            else
                m_BgAudioSource.UnPause();
        }
        else
        {
            for (int i = 0; i < m_EffectAudioSource.Count; i++)
            {
                AudioSource source = m_EffectAudioSource[i];
                // An empty key affects all effect sources; otherwise only sources whose name, set
                // to the audio key when played, matches.
                if (string.IsNullOrEmpty(actionKey) || actionKey == source.name)
                {
                    if (pause)
                        source.Pause();
                    else
                        source.UnPause();
                }
            }
        }
    }

    public void StopAllEffects()
    {
        for (int i = 0; i < m_EffectAudioSource.Count; i++)
        {
            AudioSource source = m_EffectAudioSource[i];
            source.Stop();
        }
    }

    public void StopMusic(bool isBackground = true, string actionKey = null)
    {
        if (isBackground)
        {
            m_BgAudioSource.Stop();
        }
        else
        {
            for (int i = 0; i < m_EffectAudioSource.Count; i++)
            {
                if (string.IsNullOrEmpty(actionKey) || m_EffectAudioSource[i].name == actionKey)
                    m_EffectAudioSource[i].Stop();
            }
        }
    }

    public void SetFadeOut(string audioKey, float fadeOutTime)
    {
        // Ignored while a fade-out is running. The target is the background source when the key is
        // the current music, else the last effect source whose name matches; with no match the
        // timer runs without changing any volume.
        if (m_BgFadeOutDuration > 0)
            return;

        m_BgFadeOutDuration = fadeOutTime;
        m_BgFadeOutTimer = 0;
        m_FadeTargetSource = null;
        if (audioKey == m_BackgroundMusic)
        {
            m_FadeTargetSource = m_BgAudioSource;
        }
        else
        {
            for (int i = 0; i < m_EffectAudioSource.Count; i++)
            {
                AudioSource source = m_EffectAudioSource[i];
                if (source.name == audioKey)
                {
                    m_FadeTargetSource = source;
                }
            }
        }
    }

    public void SetFadeIn(string audioKey, float fadeInTime)
    {
        // Same rules as SetFadeOut but for fade-ins; because both share m_FadeTargetSource, this
        // also replaces a running fade-out's target.
        if (m_BgFadeInDuration > 0)
            return;

        m_BgFadeInDuration = fadeInTime;
        m_BgFadeInTimer = 0;
        m_FadeTargetSource = null;
        if (audioKey == m_BackgroundMusic)
        {
            m_FadeTargetSource = m_BgAudioSource;
        }
        else
        {
            for (int i = 0; i < m_EffectAudioSource.Count; i++)
            {
                AudioSource source = m_EffectAudioSource[i];
                if (source.name == audioKey)
                {
                    m_FadeTargetSource = source;
                }
            }
        }
    }

    private class SoundWorkClip
    {
        public AudioClip audioClip;
        public bool isLoop;
        public bool forceStopOthers;
        public string audioKey;
    }

    private bool PlaySoundWorkClip(bool isBackground, SoundWorkClip workClip, bool add2WorkList = false)
    {
        AudioSource handler = null;
        if (isBackground)
        {
            handler = m_BgAudioSource;
            handler.Stop();
            handler.clip = workClip.audioClip;
            handler.loop = workClip.isLoop;
            handler.Play();
            handler.volume = 1;
            handler.name = workClip.audioKey;
        }
        else
        {
            // Takes the first idle effect source. Example: with ten sources all playing, a request
            // without forceStopOthers creates Effect_10 and grows the pool to eleven, while one
            // with forceStopOthers restarts source 0 with the new clip.
            for (int i = 0; i < m_EffectAudioSource.Count; i++)
            {
                if (false == m_EffectAudioSource[i].isPlaying)
                {
                    handler = m_EffectAudioSource[i];
                    break;
                }
            }

            if (handler == null)
            {
                if (workClip.forceStopOthers)
                {
                    handler = m_EffectAudioSource[0];
                }
                else
                {
                    handler = Create("Effect_" + m_EffectAudioSource.Count);
                    m_EffectAudioSource.Add(handler);
                }
            }
        }
            
        if (handler != null)
        {
            handler.Stop();
            handler.clip = workClip.audioClip;
            handler.loop = workClip.isLoop;
            handler.Play();
            handler.volume = 1;
            // Renaming the source to the audio key is what lets StopMusic, SetMusicState and the
            // fades find it later.
            handler.name = workClip.audioKey;

            return true;
        }
        return false;
    }

    private void PlaySound(string audioKey, bool isBackground, bool loop = false,
        bool forceStopOther = false, bool add2WorkList = false,
        AudioCallback finishCallback = null, float fadeInTime = 0, bool isAsync = true)
    {
        // An unknown key is logged and dropped, and no finish callback fires.
        TableAudio audio = TableManager.GetAudio(item => item.audioKey == audioKey);
        if (audio == null)
        {
            Debug.LogError("Error: audio key NOT found. key = " + audioKey);
            return;
        }

        ResourceManager.LoadAudio(audio, (clip => {
            // A failed load plays nothing and skips the finish callback and the fade.
            if (clip != null)
            {
                SoundWorkClip workClip = new SoundWorkClip();
                workClip.audioClip = clip;
                workClip.isLoop = loop;
                workClip.forceStopOthers = forceStopOther;
                workClip.audioKey = audioKey;
                
                PlaySoundWorkClip(isBackground, workClip, true);
                
                // Looping clips never get a finish callback. For other clips the wait uses only
                // the clip length, so pausing or stopping the source does not change when the
                // callback fires.
                if (!loop && finishCallback != null)
                {
                    StartCoroutine(AudioFinishCallback(workClip.audioClip.length, audioKey, finishCallback));
                }

                if (fadeInTime > 0)
                {
                    SetFadeIn(audioKey, fadeInTime);
                }
            }
        }), isAsync);
    }
    
    private void Update()
    {
        // Fade-in takes precedence, so a pending fade-out advances only after the fade-in ends.
        // Volume is computed before the timer advances: with a 2 second fade and 0.5 seconds
        // elapsed, the volume is 0.25. At the end the volume is forced to 1 and the target is
        // released.
        if (m_BgFadeInDuration > 0)
        {
            float volume = m_BgFadeInTimer / m_BgFadeInDuration;
            m_BgFadeInTimer += Time.deltaTime;
            if (m_BgFadeInTimer >= m_BgFadeInDuration)
            {
                m_BgFadeInDuration = 0;
                volume = 1;
                if (m_FadeTargetSource != null)
                    m_FadeTargetSource.volume = volume;
                m_FadeTargetSource = null;
            }

            if (m_FadeTargetSource != null)
                m_FadeTargetSource.volume = volume;
        }
        else if (m_BgFadeOutDuration > 0)
        {
            // Mirror of the fade-in: with a 2 second fade and 0.5 seconds elapsed the volume is
            // 0.75, and it ends at exactly 0.
            float volume = 1 - m_BgFadeOutTimer / m_BgFadeOutDuration;
            m_BgFadeOutTimer += Time.deltaTime;
            if (m_BgFadeOutTimer >= m_BgFadeOutDuration)
            {
                m_BgFadeOutDuration = 0;
                volume = 0;
                if (m_FadeTargetSource != null)
                    m_FadeTargetSource.volume = volume;
                m_FadeTargetSource = null;
            }

            if (m_FadeTargetSource != null)
                m_FadeTargetSource.volume = volume;
        }
    }

    private IEnumerator AudioFinishCallback(float audioLength, string clip, AudioCallback callback)
    {
        // WaitForSeconds uses scaled time, so a changed Time.timeScale shifts the callback
        // relative to the actual audio.
        yield return new WaitForSeconds(audioLength);
        callback(clip);
    }
}
