/*
 * Level state for a failed level target. It pauses the game, plays the lose sound and points a
 * mask at what broke the target, then after the mask and a target animation moves on to the
 * goal-end state. The highlighted spot depends on the target: the burnt content, a garbage object
 * on the map, or an unhappy customer's order frame. On exit it resumes the game but pauses the
 * timeline and customers and sends all customers away, so play does not carry on.
 */
using UnityEngine;

public class LevelTargetFailState : LevelState
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelTargetFailState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelTargetFailState(LevelManager level) : base(level)
    {
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        level.PauseGame();

        MaskTarget();

        SingletonPersistent<SoundManager>.Instance.StopMusic();
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameLose);
        level.AbortGuide();
    }

    /// <summary>
    /// Raises the exit event.
    /// </summary>
    public override void OnExit()
    {
        level.ResumeGame();
        GameBehaviour gameBehaviour = level.GetGameBehaviour();
        gameBehaviour.OnGameTimeLinePause();
        gameBehaviour.OnGameCustomerPause();
        gameBehaviour.ForceAllCustomerLeave();

        level.GestureEnable = false;
    }
    
    public void OnEffectEnded()
    {
        // Changing state runs OnExit first, which resumes the game but holds the timeline and
        // customers.
        LevelManager.Instance.ChangeState(new LevelGoalEndState(LevelManager.Instance));
    }
    
    private void MaskTarget()
    {
        LevelResult result = level.GetGameBehaviour().GetLevelResult();
        // Targets are compared as enum names in string form, and only these three kinds lead on to
        // OnEffectEnded.
        if (result.Target.levelTarget == EnumLevelTarget.NoBurn.ToString())
        {
            Content content = result.BurnContent;
            ShowMask(content.transform.position, result.Target);
            
        }
        else if (result.Target.levelTarget == EnumLevelTarget.NoGarbage.ToString())
        {
            Content content = LevelManager.Instance.GetMap().FindGarbage();
            ShowMask(content.transform.position, result.Target);
        }
        else if(result.Target.levelTarget == EnumLevelTarget.AllHappy.ToString())
        {
            ShowMask(result.UnHappyCustomer.GetOrderFramePosition(), result.Target);
        }
    }

    private void ShowMask(Vector2 center, TableLevelTarget target)
    {
        Debug.Log("LevelTargetFailState: step 1...");
        UIManager.Instance.OpenTopWindow("Story/Prefabs/TargetMask", delegate (GameObject obj)
        {
            Debug.Log("LevelTargetFailState: step 2...");
            TargetMask mask = obj.GetComponent<TargetMask>();
            // Radius, description key and duration come from the target's guide fields. The final
            // callback destroys the mask, then plays target animation 2 if the behaviour still
            // exists, and otherwise goes straight to the goal-end state.
            mask.ChangeTarget(center, target.guideRadius, Singleton<LanguageManager>.Instance.GetStringByKey(target.guideDesc), target.guideDuration, () =>
            {
                Debug.Log("LevelTargetFailState: step 3...");
                mask.DestroySelf();
                mask = null;

                if (level != null && level.GetGameBehaviour() != null)
                {
                    level.GetGameBehaviour().PlayTargetAnimation(2, delegate (int state)
                    {
                        Debug.Log("LevelTargetFailState: step 4...");
                        OnEffectEnded();
                    });
                }
                else
                {
                    Debug.Log("LevelTargetFailState: step 4...");
                    OnEffectEnded();
                }
            });
        });
    }
}
