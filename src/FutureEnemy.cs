using System;

/// <summary>
/// An enemy waiting to spawn fTime seconds after the mission starts. Sorting puts the earliest
/// first, so SceneLoader only has to look at the head of its list.
/// </summary>
public class FutureEnemy : IComparable<FutureEnemy>
{
    public string Type;
    public string Prefab;
    public string Position;
    public string Rotation;
    public int fTime;
    public float Force;
    public float StopAt;

    public int CompareTo(FutureEnemy other)
    {
        // Any instance sorts after null.
        if (other == null)
        {
            return 1;
        }
        return fTime.CompareTo(other.fTime);
    }
}
