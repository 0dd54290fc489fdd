namespace _SmashCube
{
    public enum CameraState
    {
        Playing,
        Follow,
        VoxelView
    }
}
