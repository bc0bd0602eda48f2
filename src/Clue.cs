/*
 * Holds one clue parsed from a JSON node's order, key and text fields; GetSprite loads the
 * Resources sprite at Clues/ followed by Key.
 */
using SimpleJSON;
using UnityEngine;

public class Clue
{
    public int Order
    {
        get;
        private set;
    }

    public string Key
    {
        get;
        private set;
    }

    public string Text
    {
        get;
        private set;
    }

    public static Clue ParseClue(JSONNode node)
    {
        return new Clue() { Order = node["order"].AsInt, Key = node["key"], Text = node["text"] };
    }

    public Sprite GetSprite()
    {
        return Resources.Load<Sprite>(string.Format("Clues/{0}", this.Key));
    }
}
