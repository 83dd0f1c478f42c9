public static class Player
{
    public static class Contollers
    {
        public static PlayerController character;
        public static PlayerStateController state;
        public static FollowCamera camera;
        public static LevelController level;
        public static LevelUI ui;
    }

    public static class Data
    {
        public static float stamina;
        public static float speed;
        public static float startSpeed;
        public static float maxSpeed;
        public static float increaseSpeedOn;
    }
}
