/// <summary>
/// State shared across the scene. CanDie is set when the end walls close in; until then the player
/// can't be killed.
/// </summary>
public static class SceneData
{
    public static bool CanDie;
}
