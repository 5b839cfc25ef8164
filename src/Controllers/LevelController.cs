/*
 * Holds the level's tilemaps and the three pathfinding grids built from them, and updates both
 * when tiles are removed or placed. Awake reads the difficulty, sets the player's health and
 * starting torches and ladders, then fills the goblin, spider and fireball grids from the ground
 * and ladder tiles. Queries read the tilemaps directly, while RemoveBlock, SpawnLadder and
 * SetObstacle keep the grids matched to tile changes. Grid index (x + 10, -y) stands for tile (x,
 * y), so only tiles with x from -10 to 10 and y from 0 to -17 are covered, and other positions
 * throw IndexOutOfRangeException.
 */
using Controllers.EntityControllers.CharacterControllers;
using Items;
using Pathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

namespace Controllers
{
    public class LevelController : MonoBehaviour
    {
        /// <summary>
        /// Each grid is 21 by 18 cells, and each node's Location equals its array index, which
        /// AStar relies on when it looks up neighbours.
        /// </summary>
        public readonly Node[,] GoblinMesh = new Node[21, 18];
        public readonly Node[,] SpiderMesh = new Node[21, 18];
        public readonly Node[,] FireballMesh = new Node[21, 18];

        [field: SerializeField]
        public Tilemap GroundTilemap { get; set; }

        [field: SerializeField]
        public Tilemap LadderTilemap { get; set; }

        [field: SerializeField]
        public Tilemap WebTilemap { get; set; }

        [field: SerializeField]
        public Tilemap BackgroundTilemap { get; set; }

        [field: SerializeField]
        public RuleTile LadderTile { get; set; }

        [field: SerializeField]
        public GameObject TorchPrefab { get; set; }

        [field: SerializeField]
        public Item Torch { get; set; }

        [field: SerializeField]
        public Item Ladder { get; set; }

        [field: SerializeField]
        public int[] TorchCount { get; private set; }

        [field: SerializeField]
        public int[] LadderCount { get; private set; }

        [field: SerializeField]
        public PlayerController PlayerController { get; set; }

        public void Awake()
        {
            if (PlayerController is null)
            {
                // Without a player the grids keep only null elements, so any later grid lookup
                // fails.
                return;
            }

            // A missing key reads as 0; difficulty 2 leaves the player 1 health, and the value
            // must be a valid index into TorchCount and LadderCount.
            var difficult = PlayerPrefs.GetInt("Difficulty");

            PlayerController.HealthMax = 3 - difficult;
            PlayerController.InventorySystem.AddItem(Torch, TorchCount[difficult]);
            PlayerController.InventorySystem.AddItem(Ladder, LadderCount[difficult]);

            for (int x = 0; x < GoblinMesh.GetLength(0); x++)
            {
                for (int y = 0; y < GoblinMesh.GetLength(1); y++)
                {
                    // Grid cell (0, 0) is tile (-10, 0), and grid cell (12, 5) is tile (2, -5).
                    var location = new Vector3Int(x - 10, -y);

                    bool isLadder = LadderTilemap.HasTile(location) || LadderTilemap.HasTile(location + Vector3Int.down);
                    bool isBlocked = GroundTilemap.HasTile(location) || !GroundTilemap.HasTile(location + Vector3Int.down);

                    var position = new Vector2Int(x, y);
                    // A goblin can stand in an empty cell with ground below, or where a ladder is
                    // in or just below the cell; every other cell is an obstacle.
                    GoblinMesh[x, y] = new Node(!isLadder && isBlocked, position);
                    // Spiders are blocked by ground and by the whole top row, fireballs only by
                    // ground.
                    SpiderMesh[x, y] = new Node(y is 0 || GroundTilemap.HasTile(location), position);
                    FireballMesh[x, y] = new Node(GroundTilemap.HasTile(location), position);
                }
            }
        }

        public bool HasObstacle(Vector2Int position)
        {
            return GoblinMesh[position.x + 10, -position.y].Obstacle;
        }

        public void RestartLevel()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        private static TileBase GetTile(Tilemap tilemap, Vector3Int position)
        {
            return tilemap.GetTile(position);
        }

        private bool HasTile(Tilemap tilemap, Vector2Int position)
        {
            return GetTile(tilemap, (Vector3Int)position) is not null;
        }

        public void SetSymbol(RuleTile tile, Vector2Int position)
        {
            SetTile(BackgroundTilemap, tile, (Vector3Int)position);
        }

        private void SetTile(Tilemap tilemap, RuleTile tile, Vector3Int position)
        {
            tilemap.SetTile(position, tile);
        }

        public bool HasGround(Vector2Int position)
        {
            return HasTile(GroundTilemap, position);
        }

        public void SetColor(Vector2Int position, Color color)
        {
            GroundTilemap.SetColor((Vector3Int)position, color);
        }

        public bool HasGround(Vector2Int position, BlockType blockType)
        {
            var tile = GetTile(GroundTilemap, (Vector3Int)position);

            // Matches by tile asset name, so the asset must be named exactly like the BlockType
            // member.
            return tile is not null && tile.name == blockType.ToString();
        }

        public bool HasLadder(Vector2Int position)
        {
            return HasTile(LadderTilemap, position);
        }

        public bool HasWeb(Vector2Int position)
        {
            return HasTile(WebTilemap, position);
        }

        public void RemoveBlock(Vector2Int position) 
        {
            GroundTilemap.SetTile((Vector3Int)position, null);

            // The cell above has lost its support, so goblins can no longer stand there, while
            // spiders and fireballs can now pass through the emptied cell.
            SetObstacle(position + Vector2Int.up, true);
            SpiderMesh[position.x + 10, -position.y].Obstacle = false;
            FireballMesh[position.x + 10, -position.y].Obstacle = false;
        }

        public void RemoveWeb(Vector2Int position)
        {
            WebTilemap.SetTile((Vector3Int)position, null);
        }

        private void Spawn(Vector2Int position, GameObject prefab)
        {
            var torch = Instantiate(prefab, GroundTilemap.transform);
            // The cell coordinates are used directly as the world position.
            torch.transform.position = (Vector3Int)position;
        }

        public void SetObstacle(Vector2Int position, bool value)
        {
            GoblinMesh[position.x + 10, -position.y].Obstacle = value;
        }

        public bool SpawnLadder(Vector2Int position)
        {
            if (GroundTilemap.HasTile((Vector3Int)position))
            {
                return false;
            }

            var location = position;
            // The cell just above the ladder's top also becomes walkable for goblins.
            SetObstacle(location + Vector2Int.up, false);

            // Places ladder tiles from the given cell downward until the first ground tile; for
            // (2, -3) with ground at (2, -6) it fills y = -3, -4 and -5.
            while (!HasGround(location))
            {
                LadderTilemap.SetTile((Vector3Int)location, LadderTile);
                SetObstacle(location, false);
                location += Vector2Int.down;
            }

            return true;
        }

        public bool SpawnTorch(Vector2Int position)
        {
            if (GroundTilemap.HasTile((Vector3Int)position))
            {
                return false;
            }

            Spawn(position, TorchPrefab);

            return true;
        }
    }
}
