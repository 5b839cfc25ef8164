/*
 * Handles the level-completed buttons. Each first restores Time.timeScale, which the canvas froze
 * when it opened the menu, then sets cursor visibility and loads the same scene, the next build
 * index or the first scene.
 */
using Controllers;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class LevelCompletedMenu : MonoBehaviour
    {
        /// <summary>
        /// Filled with the elapsed time by CanvasController.OpenLevelCompletedMenu.
        /// </summary>
        [field: SerializeField]
        public TMP_Text Timer { get; set; }

        public void RestartLevel()
        {
            CanvasController.Pause(false);
            Cursor.visible = false;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        public void NextLevel()
        {
            CanvasController.Pause(false);
            Cursor.visible = false;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }

        public void MainMenu()
        {
            CanvasController.Pause(false);
            Cursor.visible = true;
            SceneManager.LoadScene(0);
        }
    }
}
