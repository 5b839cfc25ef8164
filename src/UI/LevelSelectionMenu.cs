/*
 * Loads the chosen level by build index and hides the cursor for play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class LevelSelectionMenu : MonoBehaviour
    {
        public void LoadLevel(int level)
        {
            Cursor.visible = false;
            SceneManager.LoadScene(level);
        }
    }
}
