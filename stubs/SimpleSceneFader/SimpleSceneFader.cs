// Stands in for the SimpleSceneFader plug-in: changes scene at once, with no visible fade.
using UnityEngine.SceneManagement;
using MadLevelManager;

public static class SimpleSceneFader
{
    // A configured Mad Level Manager level opens its scene; any other name is a scene name.
    public static void ChangeSceneWithFade(string name)
    {
        MadLevelConfiguration.Level level = MadLevel.configuration.Find(name);
        SceneManager.LoadScene(level != null ? level.sceneName : name);
    }
}
