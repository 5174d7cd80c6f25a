/// <summary>
/// Reward of a new or old unlockable player, or an oil amount.
/// </summary>
public class Reward
{
  public enum RewardType
  {
    NewPlayer,
    OldPlayer,
    Oil
  }
  
  public RewardType type;
  
  public UnlockablePlayer player;
  public int amount;
}
