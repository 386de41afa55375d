/*
 * Settles and shows a level's result. OnOpened takes the LevelResult from the game behaviour, runs
 * Calculate, then shows stars, score and coins. Calculate writes to storage, pays rewards only
 * when at least one star was earned, and always logs. OnBtnClose either opens the map-finish
 * window or exits the level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡结算窗口(成功窗口直接使用, 失败窗口LevelFailController继承)。
/// Calculate: 成功时保存星级和最高分, 按分数(含形象的金币加成)和星级奖励发放金币,
/// 按道具加成发放经验, 首次通关时解锁下一关; 记录结算日志。
/// </summary>
public class LevelResultController : UIPopWindow
{
    public GameObject[] m_Stars;
    public Text m_ScoreText;
    public Text m_CoinText;

    private LevelResult m_CalculatedResult;

    protected override void OnOpened(object arg = null)
    {
        base.OnOpened(arg);
        LevelResult result = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
        Calculate(result);

        // A failure shows zero stars whatever GetStar would return.
        int star = result.IsSuccess ? result.GetStar() : 0;
        if (m_Stars != null)
        {
            for (int i = 0; i < m_Stars.Length; i++)
            {
                if (m_Stars[i] != null)
                {
                    m_Stars[i].SetActive(i < star);
                }
            }
        }
        if (m_ScoreText != null)
        {
            m_ScoreText.text = result.TotalPoint.ToString();
        }
        if (m_CoinText != null)
        {
            m_CoinText.text = result.Coin.ToString();
        }
    }

    /// 每个结果只结算一次
    protected void Calculate(LevelResult result)
    {
        // The guard compares references: reopening with the same LevelResult object pays no coins
        // or exp a second time, while a new object is settled again.
        if (m_CalculatedResult == result)
        {
            return;
        }
        m_CalculatedResult = result;

        GameLog.LevelEndInfo info = LevelManager.Instance.StatisticData;
        int star = result.IsSuccess ? result.GetStar() : 0;

        // Zero stars skips storage and rewards, but the result is still stored as PreLevelResult
        // and logged.
        if (star > 0)
        {
            Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
            StorageMap storageMap = storage.mapProxy.GetStorageMap(result.MapId, true);
            StorageLevel storageLevel = storageMap.GetLevel(result.LevelId);
            if (storageLevel == null)
            {
                // The first play of this level adds a record with star 0, so IsFirstSuccess is
                // true below.
                storageLevel = new StorageLevel() { id = result.LevelId };
                storageMap.AddLevel(storageLevel);
            }

            // The flags compare against the stored values before these are overwritten; for
            // example, stored star 2 with a new star 1 gives IsNewStar false and the 2 is kept.
            result.IsFirstSuccess = storageLevel.star == 0;
            result.IsNewStar = star > storageLevel.star;
            result.IsNewScore = result.TotalPoint > storageLevel.scores;
            if (result.IsNewStar)
            {
                storageLevel.star = star;
            }
            if (result.IsNewScore)
            {
                storageLevel.scores = result.TotalPoint;
            }
            storageMap.IsDirty = true;
            Singleton<TaskManager>.Instance.SetLevelCompleteDuringHour();

            // coins: 分数(形象金币加成) + 每颗星的奖励
            TableGlobals globals = Singleton<Globals>.Instance.V;
            // starCoins[i] is the bonus for star i+1, so star must not exceed the array's length
            // of 3.
            int[] starCoins = { globals.star1coin, globals.star2coin, globals.star3coin };
            result.addCoinsStar.Clear();
            // Example: 200 points with CoinsAdd 10 gives round(200 * 1.1) = 220, and two stars
            // then add star1coin and star2coin.
            int coin = Mathf.RoundToInt(result.TotalPoint * (1 + Singleton<BackgroundDataManager>.Instance.UseAvataInfo().CoinsAdd / 100f));
            for (int i = 0; i < star; i++)
            {
                result.addCoinsStar.Add(starCoins[i]);
                coin += starCoins[i];
            }
            result.Coin = coin;
            Singleton<CoinManager>.Instance.AddCoin(result.Coin, "level_reward");

            // exp
            result.Exp = Mathf.RoundToInt(result.Exp * (1 + Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().CalculateExpAdd()));
            storage.currency.exp += result.Exp;

            if (result.IsFirstSuccess)
            {
                List<TableLevel> levels = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetLevelList();
                int index = levels.FindIndex(item => item.id == result.LevelId);
                // NextLevelId 0 marks the map's last level, or a level missing from the list;
                // OnBtnClose reads it.
                result.NextLevelId = index >= 0 && index + 1 < levels.Count ? levels[index + 1].id : 0;
                result.IsNeedBonusDiamond = result.BonusDiamond > 0;
                Singleton<BackgroundDataManager>.Instance.CurrentCompleteNewLevel.Add(result.LevelId);
            }
            Singleton<BackgroundDataManager>.Instance.IsLevelSuccessBack = true;
        }
        // This is set for every outcome, so a failure also replaces the previous result.
        Singleton<BackgroundDataManager>.Instance.PreLevelResult = result;

        info.score = result.TotalPoint;
        info.stars = star;
        // A failure logs zero stars and the unscaled exp.
        info.exp = result.Exp;
        info.tips = result.Tip;
        info.max_combo = LevelManager.Instance.MaxComboLevel;
        info.isFirstTimeReachTheStars = result.IsNewStar;
        Singleton<LogMan>.Instance.LevelInfoRecord(info);
    }

    /// 餐厅最后一关首次通关时, 先打开餐厅完成窗口(MapFinishController), 由它回到岛上
    protected override void OnBtnClose()
    {
        // Only the first clear of a map's last level goes through map_finish. The level is marked
        // exited and robot orders are cleared here because ExitGame is not called on that path.
        if (m_CalculatedResult != null && m_CalculatedResult.IsFirstSuccess && m_CalculatedResult.NextLevelId == 0)
        {
            LevelManager.Instance.MarkExited();
            SingletonPersistent<JALDATIX.Robot.RobotManager>.Instance.Clean();
            Singleton<UIManager>.Instance.OpenPopWindow("popup/Prefabs/map_finish");
            return;
        }
        LevelManager.Instance.ExitGame();
    }
}
