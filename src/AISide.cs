/// <summary>
/// The sides actors fight for; Blue is the player's side and Neutral is nobody's enemy.
/// </summary>
public enum AISide
{
    Neutral,
    Red,
    Blue,
    Green
}
