// Stand-in of VoxelBusters' NPBinding: the global entry point to the native features, here only the media library.
using VoxelBusters.NativePlugins;

public class NPBinding
{
	static readonly MediaLibrary mediaLibrary = new MediaLibrary();

	public static MediaLibrary MediaLibrary
	{
		get { return mediaLibrary; }
	}
}
