// Serialized by value (Player.movementEasing): add new members at the end only.
public enum EaseType
{
	Linear,
	QuadraticOut,
	QuadraticInOut,
	BackIn,
	BackOut
}
