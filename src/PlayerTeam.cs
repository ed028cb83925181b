/// <summary>
/// Three teams: BLUE, the zero default, then RED and NEUTRAL.
/// </summary>
public enum PlayerTeam { BLUE, RED, NEUTRAL }
