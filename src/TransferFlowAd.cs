using System;
using UnityEngine;

/// <summary>
/// TR返回广告数据实体类
/// </summary>
[Serializable]
public class TransferFlowAd
{
    public AdContent[] offers;

}

[Serializable]
public class AdContent
{
    /// <summary>
    /// 主键:关联游戏的广告点击和展示id
    /// </summary>
    public int id;

    /// <summary>
    /// 优先级：优先级高的素材（1,2,3....，数字越低级别越高）
    /// </summary>
    public int priority;

    /// <summary>
    /// 关联游戏广告id
    /// </summary>
    public int appId;

    /// <summary>
    /// 1：（设定flag为1）无方法，游戏暂时停止，取到flag后马上开始通过onResume展示直到点击了dismiss的按钮关闭(小图/大图广告类型)
    /// 2：（设定flag为2）无方法，游戏暂时停止，取到flag后立即在游戏onCreate时显示视频等待视频播放完毕则显示游戏。(视频wifi广告)
    /// </summary>
    public int adType;

    /// <summary>
    /// 游戏的pkg名
    /// </summary>
    public String pkg;

    /// <summary>
    /// 小icon分发url
    /// </summary>
    public String iconUrl;

    /// <summary>
    /// 视频分发url
    /// </summary>
    public String videoUrl;
    /// <summary>
    /// 大图分发url
    /// </summary>
    public String imgUrl;

    /// <summary>
    /// 景点图分发url;类型3才有
    /// </summary>
    public String indexImgUrl;

    public String title;
    public String desc;
    public String callToAction;


    //有tr fee =0
    public String link;

}
