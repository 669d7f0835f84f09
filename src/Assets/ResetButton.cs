/*
 * Restarts the game by reloading the active scene through its build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResetButton : MonoBehaviour {
    public void Click() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
