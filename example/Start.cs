// The start: does the engine's part (the main scene) and runs the frame loop.
public static class Start
{
	public static int Main(string[] args) { return 0; }
}
