/// <summary>
/// Anything the lighter's flame or an explosion can light.
/// </summary>
public interface IFireworks
{
    bool Lit(int numberOfCollisions);
}
