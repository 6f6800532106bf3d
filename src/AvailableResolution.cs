/// <summary>
/// One screen size offered in the options, read from resolutions.data.
/// </summary>
public class AvailableResolution
{
	public int w;
	public int h;

	public AvailableResolution() {
	}
}
