/*
 * Shows an emote sprite on its object for three seconds. Start hides the renderer, and ShowEmotes
 * sets the sprite and starts the hide timer only when nothing is showing.
 */
using System.Collections;
using UnityEngine;

namespace Controllers
{
    public class EmotesController : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;

        public void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = false;
        }

        public void ShowEmotes(Sprite sprite)
        {
            spriteRenderer.sprite = sprite;

            // While an emote is visible, a new one only swaps the sprite; the first call's three
            // seconds are not restarted.
            if (!spriteRenderer.enabled)
            {
                StartCoroutine(SpriteActive());
            }
        }

        private IEnumerator SpriteActive()
        {
            spriteRenderer.enabled = true;
            yield return new WaitForSeconds(3);
            spriteRenderer.enabled = false;
        }
    }
}
