using System.Collections.Generic;

namespace JALDANIX
{
    /// <summary>
    /// Runs its motions in order by index. Each Execute call polls only the current motion and
    /// advances at most one step.
    /// </summary>
    public class MotionSequence : IEnumerable<IMotion>
    {
        public MotionStatus Status { get; private set; } = MotionStatus.Pending;
        public int Current { get; private set; } = 0;

        private List<IMotion> motions = new List<IMotion>();

        public IEnumerator<IMotion> GetEnumerator()
        {
            return this.motions.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.motions.GetEnumerator();
        }

        public void Add(IMotion motion)
        {
            this.motions.Add(motion);
        }

        public bool Complete
        {
            get
            {
                // An empty sequence is Complete from the start, so Execute never leaves it
                // Pending.
                return this.Current >= this.motions.Count;
            }
        }

        public void Cancel()
        {
            this.Status = MotionStatus.Aborted;
            this.Current = this.motions.Count;
        }

        public void Execute()
        {
            if (!this.Complete)
            {
                this.Status = MotionStatus.Executing;
                this.motions[this.Current].Execute();
                if (this.motions[this.Current].Status == MotionStatus.Complete)
                {
                    // The next motion only starts on the following Execute call.
                    this.Current++;
                    if (this.Complete)
                        this.Status = MotionStatus.Complete;
                }
                else if (this.motions[this.Current].Status == MotionStatus.Aborted)
                {
                    this.Status = MotionStatus.Aborted;
                    // Moving past the end makes every later Execute call a no-op.
                    this.Current = this.motions.Count;
                }
            }
        }
    }
}
