/*
 * Holds the online mode and a stack of level resource configs. GetLevelResConfig hands out the
 * most recently added config and moves it to a history stack. Revert takes the latest config from
 * that history and puts it back.
 */
using System.Collections.Generic;


public class OnlineRequest
{
    private OnlineType onlineType;

    private Stack<LevelResConfig> levelResConfigs;
    
    private Stack<LevelResConfig> oldLevelResConfig;

    public OnlineRequest()
    {
        levelResConfigs = new Stack<LevelResConfig>();
        oldLevelResConfig = new Stack<LevelResConfig>();
    }
    
    public void SetOnlineType(OnlineType type)
    {
        onlineType = type;
    }

    public OnlineType GetOnlineType()
    {
        return onlineType;
    }

    public void SetLevelResConfig(LevelResConfig config)
    {
        levelResConfigs.Push(config);
    }

    public LevelResConfig GetLevelResConfig()
    {
        if (levelResConfigs.Count > 0)
        {
            var temp = levelResConfigs.Pop();
            oldLevelResConfig.Push(temp);
            return temp;
        }
        return null;
    }

    public void Revert()
    {
        // Needs an earlier successful GetLevelResConfig, because Stack.Pop throws
        // InvalidOperationException when the history is empty.
        levelResConfigs.Push(oldLevelResConfig.Pop());     
    }

    public void Clear()
    {
        // Only pending configs are cleared; the history used by Revert is kept.
        levelResConfigs.Clear();
    }

    public int GetConfigPosCount()
    {
        var count = 0;
        // Counts only the positions of configs still pending, not of those already handed out.
        foreach (var config in levelResConfigs)
        {
            count += config.ItemsPos.Count;
        }
        return count;
    }
}
