/// <summary>
/// Contract for damage handlers: update, reset, a display-data check and a new-fight signal.
/// </summary>
public interface IDamageEventHandler
{
    void Update();
    void Reset();
    bool HasDataToDisplay();
    void OnNewFight();
}
