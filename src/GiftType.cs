/// <summary>
/// Kinds of gift: coins or a spin reward.
/// </summary>
public enum GiftType
{
    Coin,
    SpinReward
}
