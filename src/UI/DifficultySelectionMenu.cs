/*
 * Stores the chosen difficulty in PlayerPrefs for LevelController.Awake to read; it loads no scene
 * itself.
 */
using UnityEngine;

namespace UI
{
    public class DifficultySelectionMenu : MonoBehaviour
    {
        public void LoadLevel(int difficultyType)
        {
            PlayerPrefs.SetInt("Difficulty", difficultyType);
        }
    }
}
