/// <summary>
/// The four bosses in the order they are fought; the values are consecutive, so adding one gives
/// the next boss.
/// </summary>
public enum StageType
{
    Boss1,
    Boss2,
    Boss3,
    Boss4
}
