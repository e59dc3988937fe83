/// <summary>
/// The kinds of info that InfoTextRotator shows in turn.
/// </summary>
public enum InfoType
{
    PlayerCount,
    Tip,
    Max
}
