/*
 * An empty dialog context that only passes null to DialogContext.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PhotoBattleWinContext : DialogContext {
    public PhotoBattleWinContext() : base(null) {
        
    }
}
