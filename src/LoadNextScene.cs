/*
 * Loads the scene named by loadNextScene loadTime seconds after Start; Invoke finds
 * NowLoadNextScene by its string name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextScene : MonoBehaviour
{
    [SerializeField]
    private string loadNextScene = string.Empty;

    [SerializeField]
    private float loadTime = 2.5f;

    private void Start()
    {
        this.Invoke("NowLoadNextScene", loadTime);
    }

    private void NowLoadNextScene()
    {
        SceneManager.LoadScene(loadNextScene);
    }
}
