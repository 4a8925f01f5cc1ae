public static class GameConstant
{
    public static int currentObj;
    // Set at game over; the traffic manager stops releasing cars.
    public static bool gameFinish;
    // Drive direction.
    public static int moveDic = 1;
}
