/// <summary>
/// The two build configurations a build can use: Debug or Release.
/// </summary>
public enum BuildProfile
{
	Debug,
	Release
}
