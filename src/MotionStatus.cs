namespace JALDANIX
{
    /// <summary>
    /// The states of a motion step or sequence.
    /// </summary>
    public enum MotionStatus
    {
        Pending,
        Executing,
        Complete,
        Aborted
    }
}
