// Level block themes. Normal blocks fit every theme; GameplayService picks one of the others per restart.
public enum Theme
{
	Normal,
	Desert,
	Night
}
