namespace _SmashCube
{
    /// <summary>
    /// Implemented by objects that react when they leave the OutsideDetector's volume.
    /// </summary>
    public interface IOutsideCollision
    {
        void CollideWithOutsideDetector();
    }
}
