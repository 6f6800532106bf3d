/// <summary>
/// An Effect subtype that adds only a parameterless constructor of its own.
/// </summary>
public class SideEffect : Effect
{
	public SideEffect() 
	{ 

	}
}
