/*
 * Owns the in-level UI panels and the level timer. FixedUpdate adds fixed time to the timer while
 * the pause menu is hidden. OpenPauseMenu and OpenLevelCompletedMenu show their panel and the
 * cursor, then freeze time through Pause; the completed menu also receives the timer as text.
 * ViewInteract and ViewRestart toggle hint images.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Controllers
{
    public class CanvasController : MonoBehaviour
    {
        private float timer;
        private Image restartImage;

        [field: SerializeField]
        public GameObject PauseMenu { get; set; }

        [field: SerializeField]
        public GameObject LevelCompletedMenu { get; set; }

        [field: SerializeField]
        public GameObject InteractImage { get; set; }

        [field: SerializeField]
        public GameObject RestartImage { get; set; }

        public void Start()
        {
            // Cached here, so ViewRestart fails if it is called before Start.
            restartImage = RestartImage.GetComponent<Image>();
        }

        public void FixedUpdate()
        {
            if (!PauseMenu.activeSelf)
            {
                // While Time.timeScale is 0 Unity does not run FixedUpdate, so the timer also
                // stops once either menu freezes time.
                timer += Time.fixedDeltaTime;
            }
        }

        public static void Pause(bool isPause) 
        {
            // Static, so the menu scripts call it without holding a reference to this component.
            Time.timeScale = isPause ? 0 : 1;
        }

        public void OpenPauseMenu() 
        {
            PauseMenu.SetActive(true);
            Cursor.visible = true;
            Pause(true);
        }

        public void OpenLevelCompletedMenu() 
        {
            var levelCompletedMenu = LevelCompletedMenu.GetComponent<LevelCompletedMenu>();
            var timeSpan = System.TimeSpan.FromSeconds(timer);
            // For example, 3725 seconds is shown as 01:02:05.
            levelCompletedMenu.Timer.text = timeSpan.ToString(@"hh\:mm\:ss");
            LevelCompletedMenu.SetActive(true);
            Cursor.visible = true;
            Pause(true);
        }

        public void ViewInteract(bool interact) 
        {
            InteractImage.SetActive(interact);
        }

        public void ViewRestart(bool restart, float amount = 1) 
        {
            RestartImage.SetActive(restart);
            restartImage.fillAmount = amount;
        }
    }
}
