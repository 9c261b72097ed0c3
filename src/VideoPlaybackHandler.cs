/// <summary>
/// Two callbacks for an implementer to act on video start and end.
/// </summary>
public interface VideoPlaybackHandler
{
    void HandleVideoStart();
    void HandleVideoEnd();
}
