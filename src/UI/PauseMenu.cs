/*
 * Handles the pause menu buttons, each of which first sets Time.timeScale back to 1 through
 * CanvasController.Pause. Continue hides this menu, Restart reloads the current scene, and Exit
 * loads the first scene with the cursor shown.
 */
using Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class PauseMenu : MonoBehaviour
    {
        public void Continue()
        {
            CanvasController.Pause(false);
            Cursor.visible = false;
            gameObject.SetActive(false);
        }

        public void Restart()
        {
            CanvasController.Pause(false);
            Cursor.visible = false;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        public void Exit()
        {
            CanvasController.Pause(false);
            Cursor.visible = true;
            SceneManager.LoadScene(0);
        }
    }
}
