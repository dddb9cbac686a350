/// <summary>
/// What every board renderer does on the game controller's messages.
/// </summary>
public interface IRendering
{
    void OnInitializeObjects();
    void OnAssignThemeToObjects();
    void OnDestroyObjects();
}
