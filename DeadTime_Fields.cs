// The fields of DeadTime, whose other part is DeadTime.cs.
public partial class DeadTime
{
    /// <summary>
    /// Public, so Unity serializes it and it can be set in the Inspector.
    /// </summary>
    public float deadTime;
}
