/*
 * Runs the rate-us popup with three exits: five stars, four stars and close. Both star choices
 * store a rating value in the rate storage, reset the LikeUsDt global int to 0 and open the store.
 * Five stars closes with the stored callback. Four stars closes without it and then shows a
 * message box about contacting support. The close button also hands the callback to the base
 * close.
 */
using UnityEngine;

public class RateUsController : UIPopWindow
{
    public System.Action rateUsCallBack;
    
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        // An argument that is not an Action becomes null through the as cast.
        if (arg != null)
            rateUsCallBack = arg as System.Action;

        SingletonPersistent<AdsMan>.Instance.SetAdBackground();

        //logic statistics
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_RATE_OPEN, string.Empty, string.Empty, string.Empty);
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.RateUs, true);
    }

    public void OnFiveStar()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(
            EnumAudioKey.snd_BtnNormal, false, false, null, 0, true);

        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_RATE_STAR5, string.Empty, string.Empty, string.Empty);

        StorageRateUs storageOfRateUs = SingletonPersistent<StorageManager>.Instance.GetStorage().rate;
        
        storageOfRateUs.liked = 1;//liked = 1，5星好评
        LocalStorage.SetGlobalInt("LikeUsDt", 0);
        SingletonPersistent<GameManager>.Instance.OpenStore();
        m_CallBack = rateUsCallBack;
        Close();
    }

    public void OnFourStar()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(
            EnumAudioKey.snd_BtnNormal, false, false, null, 0, true);

        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_RATE_STAR4, string.Empty, string.Empty, string.Empty);

        StorageRateUs storageOfRateUs = SingletonPersistent<StorageManager>.Instance.GetStorage().rate;

        storageOfRateUs.liked = 2;//liked = 2,4星及以下
        LocalStorage.SetGlobalInt("LikeUsDt", 0);
        SingletonPersistent<GameManager>.Instance.OpenStore();
        // Closes without setting m_CallBack, so the callback waits until the player answers the
        // message box below.
        Close();

        Singleton<UIManager>.Instance.ShowMsgBoxByKey(
            EnumTextKey.ui_contactus_rateus, 
            EnumTextKey.common_ok, 
            EnumTextKey.common_no, 
            (arg) =>
                {
                    int result = (int)arg;
                    // A result of 0 opens the contact popup and hands it the callback; any other
                    // result runs the callback here if one is set.
                    if (result == 0)
                    {
                        Singleton<UIManager>.Instance.OpenPopWindow("Contact_us/Prefabs/contact_us", 
                            null, null, rateUsCallBack);
                    } else if (rateUsCallBack != null)
                    {
                        rateUsCallBack();
                    }
                }, 
            true, true);
    }

    protected override void OnBtnClose()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(
            EnumAudioKey.snd_BtnNormal, false, false, null, 0, true);
        // Assigned before base.OnBtnClose so this close also goes out with the stored callback.
        m_CallBack = rateUsCallBack;

        base.OnBtnClose();
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_RATE_CLOSE, string.Empty, string.Empty, string.Empty);
    }
}
