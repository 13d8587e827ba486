/*
 * Loads build scene index 1 on the first GoToGame call and ignores later calls.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class SceneChanger : MonoBehaviour
{
    bool gameLoaded;

    void Start()
    {
        
    }

    public void GoToGame()
    {
        if (!gameLoaded)
        {
            SceneManager.LoadScene(1);
        }
        gameLoaded = true;
    }
}
