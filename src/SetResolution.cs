/// <summary>
/// The screen size the scenes are laid out for, in pixels at 100 pixels a world unit.
/// </summary>
public class SetResolution {
	public static int width = 1080;
	public static int height = 1920;
}
