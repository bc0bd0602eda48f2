/*
 * Maps a JSON string to a hidden-level record with LitJson's JsonMapper.
 */
using LitJson;

public class HideLevelInfo
{
    
    public int id { get; set; }

    public static HideLevelInfo Parse(string v)
    {
       return JsonMapper.ToObject<HideLevelInfo>(v);
    }
}
