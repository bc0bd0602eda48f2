public static class Reg {
    public static readonly AppEventDispatcher EventDispatcher = new AppEventDispatcher();

    /// <summary>
    /// 是否从提示集赞通知来的
    /// </summary>
    public static bool isHintNotifyHandled = false;
    /// <summary>
    /// 是否从无限生命条通知过来的
    /// </summary>
    public static bool isUnlimitedEnergyNotifyHandled = false;
    /// <summary>
    /// 是否从更新关卡通知来的
    /// </summary>
    public static bool isNewChapterNotifyHandled = false;
    /// <summary>
    /// 是否从新线索通知来的
    /// </summary>
    public static bool isClueNotifyHandled = false;
    /// <summary>
    /// 进入第四关前未经历失败
    /// </summary>
    public static bool isNewModePlayFirstFail = true;
}
