/// <summary>
/// Something whose animation pauses for a moment on a hit (WardenBehaviour.SendAnimPause).
/// </summary>
public interface IAnimPausable
{
	void PauseAnim(float seconds);
}
