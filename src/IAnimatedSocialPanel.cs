/// <summary>
/// A panel of a social friends window (the friends' top or the log-in offer) that the window shows,
/// hides and animates in.
/// </summary>
public interface IAnimatedSocialPanel
{
	void Animate();

	void TurnGameObjectOn();

	void TurnGameObjectOff();
}
