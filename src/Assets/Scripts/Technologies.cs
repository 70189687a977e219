/// <summary>
/// Research topics; Game chains one research node per value, in this order.
/// </summary>
public enum Technologies
{
    None,
    Agriculture,
    Mining,
    Sailing
}
