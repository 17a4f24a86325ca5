// Stand-in for the retinaPro atlas kit: tells which device profile and screen are active; the host may change the values.
public class retinaProRuntimeDevice
{
	public string name = "Android";
	public float pixelSize = 1f;
}

public class retinaProRuntimeScreen
{
	public int height = 720;
}

public class retinaProAtlasController
{
	public static retinaProAtlasController sharedInstance = new retinaProAtlasController();

	/// <summary>The active profile (a 1280x720 phone unless the host sets another).</summary>
	public retinaProRuntimeDevice device = new retinaProRuntimeDevice();
	public retinaProRuntimeScreen screen = new retinaProRuntimeScreen();

	public bool getActiveDevice(out retinaProRuntimeDevice activeDevice)
	{
		activeDevice = device;
		return activeDevice != null;
	}

	public bool getActiveScreen(out retinaProRuntimeScreen activeScreen)
	{
		activeScreen = screen;
		return activeScreen != null;
	}
}
