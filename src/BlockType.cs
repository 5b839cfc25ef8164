/// <summary>
/// Enumerates the kinds of block a level tile can hold.
/// </summary>
public enum BlockType
{
    Dirt,
    Ladder,
    Switch,
    Chest,
    Grass,
    Air,
    Spikes,
    Web
}
