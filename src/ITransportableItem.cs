/// <summary>
/// Something the truck carries to the delivery point.
/// </summary>
public interface ITransportableItem
{
    float Score { get; }

    /// <summary>
    /// A dropped item no longer scores.
    /// </summary>
    bool WasDropped { get; }
}
