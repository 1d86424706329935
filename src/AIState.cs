/// <summary>
/// What the boss does until its next roll; Idle, the default, shoots.
/// </summary>
public enum AIState
{
    Idle,
    Meele,
    Shout
}
