/*
 * A singleton holding a daily quest list. Its query returns null, and recording progress only
 * checks whether the list exists.
 */
using System.Collections.Generic;
using UnityEngine.PlayerLoop;

public class DailyQuestManager : Singleton<DailyQuestManager>
{
    private List<DailyQuest> quests;

    public List<DailyQuest> GetCurrentDailyQuest()
    {
        return null;
    }

    public void RecordQuestProgress()
    {
        if (quests == null)
            return;
    }
}
