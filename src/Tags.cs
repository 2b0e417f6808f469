/**
 * Tags and names.
 */
public class Tags
{
    /// <summary>
    /// Player and SpeedUpText are scene tags; MusicOn is a PlayerPrefs key.
    /// </summary>
    public const string Player = "Player";
    public const string SpeedUpText = "SpeedUpText";
    public const string MusicOn = "MusicOn";
}
