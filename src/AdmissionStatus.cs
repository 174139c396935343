/// <summary>
/// PresentManagerのrecieve_limit、受け取れなかったらFailure
/// </summary>
public enum AdmissionStatus
{
	Failure = 1,
}
