/// <summary>
/// Three difficulty levels, declared in the order Easy, Medium, Hard.
/// </summary>
public enum DifficultyType
{
    Easy,
    Medium,
    Hard
}
