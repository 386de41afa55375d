// Each name is an audioKey of the audio table (SoundManager looks a key up by its name).
public enum EnumAudioKey
{
    bgm_Island,
    snd_BtnNormal,
    snd_BtnSpecial,
    snd_FoodClick,
    snd_FranceCD_Player,
    snd_GameLose,
    snd_GameStart,
    snd_GameWin,
    snd_LevelStars,
    snd_LevelStart,
    snd_LevelUnlock,
    snd_OrderShow,
    snd_ProgressStar,
    snd_Target,
    snd_TimeClock,
    snd_TimeOver,
    snd_TimeWarning,
    snd_UpgradeLevel,
}
