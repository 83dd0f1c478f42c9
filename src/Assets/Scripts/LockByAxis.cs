[System.Serializable]
public struct LockByAxis
{
    public bool X;
    public bool Y;
    public bool Z;
}
