/*
 * Plain data types for the battle invite response: a code and a message wrapping a total and a
 * list of joined users. Competitor is a player record with a string ID, built either from one of
 * those users or from a JSON node.
 */
using System.Collections.Generic;

//玩法邀请
public class BattleUsersInfo
{

#region Inner Data

public int code { get; set; }
public string msg { get; set; }
public BattleData data { get; set; }
    
#endregion
}

public class BattleUserInfo
{

#region Inner Data

public int userId { get; set; }
    public string userNick { get; set; }
    public string avatar { get; set; }
    
#endregion
}

public class BattleData
{

#region Inner Data

/// <summary>
/// total cnt
/// </summary>
public int total { get; set; }
/// <summary>
/// joined users
/// </summary>
public List<BattleUserInfo> lists { get; set; }
    
#endregion
}

public class Competitor {

    public Competitor() {

    }

    public Competitor(string Id, string name, string avatar) {
        this.ID = Id;
        this.Name = name;
        this.Avatar = avatar;
    }

    public Competitor(BattleUserInfo userInfo)
    {
        // The numeric user id is stored as text, which matches the string ID that Parse produces.
        this.ID = userInfo.userId.ToString();
        this.Name = userInfo.userNick;
        this.Avatar = userInfo.avatar;
    }
    public string ID { get; set; }
    public string Name { get; set; }
    public string Avatar { get; set; }

    public static Competitor Parse(SimpleJSON.JSONNode node) {
        // Reads the ID, Name and Avatar keys; SimpleJSON converts each node to a string.
        return new Competitor(node["ID"],node["Name"],node["Avatar"]);
    }
}
