public interface IMovable
{
    void MoveLeft(float angle, bool force = false, bool multiListener = false);
    void MoveRight(float angle, bool force = false, bool multiListener = false);
    void Jump(bool force = false, bool multiListener = false);
    void CheckLerping();
}
