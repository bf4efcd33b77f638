namespace JALDANIX
{
    /// <summary>
    /// One polled motion step. Each Execute call moves it at most one state.
    /// </summary>
    public interface IMotion
    {
        MotionStatus Status { get; }

        void Execute();

        void Cancel();
    }
}
