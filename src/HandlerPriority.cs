/// <summary>
/// Sets the priority given when attaching an event handler, as UIController does with Normal.
/// </summary>
public enum HandlerPriority
{
    Normal,
    Early,
    Late
}
