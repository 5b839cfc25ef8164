using UnityEngine;

namespace Controllers.EntityControllers
{
    /// <summary>
    /// Base for everything that stands on the level's grid: its cell and the components it
    /// animates, draws and voices with.
    /// </summary>
    public class EntityController : MonoBehaviour
    {
        protected Animator Animator;
        protected SpriteRenderer SpriteRenderer;
        protected AudioSource source;

        [field: SerializeField]
        public LevelController LevelController { get; set; }

        /// <summary>
        /// The cell: the transform's position rounded to whole numbers.
        /// </summary>
        public Vector2Int Position => new(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));

        public int X => Position.x;

        public int Y => Position.y;

        public virtual void Awake()
        {
            Animator = GetComponent<Animator>();
            SpriteRenderer = GetComponent<SpriteRenderer>();
            source = GetComponent<AudioSource>();
        }
    }
}
