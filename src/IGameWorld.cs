/// <summary>
/// An interface that asks nothing of the types that implement it.
/// </summary>
public interface IGameWorld
{
}
