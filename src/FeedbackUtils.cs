/// <summary>
/// Reports like, dislike and free-text feedback for a level as PlatformUtils events.
/// </summary>
public class FeedbackUtils
{
    public FeedbackUtils()
    {
    }

    public static void Like(string level)
    {
        PlatformUtils.ReportEvent("feedback", level, "like");
    }

    public static void Dislike(string level)
    {
        PlatformUtils.ReportEvent("feedback", level, "dislike");
    }

    public static void Feedback(string level, string name, string content)
    {
        // Newlines become spaces and "__" joins name and content, so "a\nb" and "c" give "a b__c".
        PlatformUtils.ReportEvent("edit", level,
            name.Replace("\n", " ") + "__" + content.Replace("\n", " "));
    }
}
