public enum PlayerState
{
    Run,
    Jump,
    Kick,
    FallDownKick,
    Crash,
    Die = Crash
}

public enum MovementState
{
    Null,
    Left,
    Right
}
