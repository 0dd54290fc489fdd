namespace _SmashCube
{
    public enum GameState
    {
        Prepare,
        Initialize,
        FinishPreparing,
        Playing,
        PreFinish,
        Finish
    }
}
