// The fields of DeadTime, whose other part is DeadTime_CSharp.cs.
public partial class DeadTime
{
    public float deadTime;
}
