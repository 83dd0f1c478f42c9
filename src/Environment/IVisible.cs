public interface IVisible
{
    void OnBecameInvisible();
}
