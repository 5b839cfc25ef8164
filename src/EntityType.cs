/// <summary>
/// Identifies entity kinds; the spider passes Spider to pathfinding.
/// </summary>
public enum EntityType
{
    Fireball,
    Goblin,
    GoblinArcher,
    GoblinWizard,
    Spider,
}
