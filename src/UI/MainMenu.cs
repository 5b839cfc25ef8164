/*
 * Main menu buttons: Credits loads the scene at build index 7, and Quit closes the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class MainMenu : MonoBehaviour
    {
        public void Credits()
        {
            SceneManager.LoadScene(7);
        }

        public void Quit()
        {
            Application.Quit();
        }
    }
}
