/// <summary>
/// Three score kinds: current, best ever and best today.
/// </summary>
public enum ScoreType
{
	Current,
	BestEver,
	BestToday
}
