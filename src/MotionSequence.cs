/*
 * Runs a list of motion steps in order. Each Execute call advances only the current step, and
 * Current moves on when that step completes. An aborted step ends the whole sequence by pushing
 * Current to the count. ExecuteAsync polls the same way on a worker every 10 ms. Subclasses can
 * override MotionProcess and report controller errors through MotionSuccess, which clears the
 * separate complete flag that ExecuteAsync reads.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JALDANIX
{
    public class MotionSequence : IEnumerable<IMotion>
    {
        public MotionStatus Status { get; private set; } = MotionStatus.Pending;
        /// <summary>
        /// Index of the step being run, from 0 to the step count; reaching the count means the
        /// sequence is done, whether it finished or aborted.
        /// </summary>
        public int Current { get; private set; } = 0;

        private List<IMotion> motions = new List<IMotion>();

        protected HiCONDLL.ERROR result;
        protected double feedrate;
        protected double acceleration;
        /// <summary>
        /// Distinct from the Complete property. It records whether MotionProcess finished as
        /// intended.
        /// </summary>
        protected bool complete = false;

        public MotionSequence()
        {
        }

        public MotionSequence(double feedrate, double acceleration)
        {
            this.feedrate = feedrate;
            this.acceleration = acceleration;
        }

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
                // With an empty list this is true at once, so Execute does nothing and Status
                // stays Pending, while ExecuteAsync ends Complete.
                return this.Current >= this.motions.Count;
            }
        }

        public void Cancel()
        {
            this.Status = MotionStatus.Aborted;
            // Only the index and status change here; the current step's own Cancel is not called.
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
                    // For example, with 3 steps, completing the step at index 2 makes Current 3,
                    // so the sequence turns Complete on that same call.
                    this.Current++;
                    if (this.Complete)
                        this.Status = MotionStatus.Complete;
                }
                else if (this.motions[this.Current].Status == MotionStatus.Aborted)
                {
                    this.Status = MotionStatus.Aborted;
                    // Jumping to the count stops later Execute calls and ends the MotionProcess
                    // loop.
                    this.Current = this.motions.Count;
                }
            }
        }

        /// <summary>
        /// Runs MotionProcess on a worker. At its end the sequence turns Complete when complete is
        /// set, and Aborted when it is not or when a step aborted or Cancel was called.
        /// </summary>
        public Task ExecuteAsync()
        {
            this.Status = MotionStatus.Executing;
            return Task.Run(() =>
                {
                    this.MotionProcess();
                    // Keeps an Aborted status already set by Cancel or by a step, even though the
                    // base MotionProcess sets complete to true after its loop.
                    if (this.Status != MotionStatus.Aborted)
                        this.Status = this.complete ? MotionStatus.Complete : MotionStatus.Aborted;
                });
        }

        /// <summary>
        /// Polls the sequence's own steps until they are done.
        /// </summary>
        protected virtual void MotionProcess()
        {
            while (!this.Complete)
            {
                this.Execute();
                System.Threading.Thread.Sleep(10);
            }
            this.complete = true;
        }

        /// <summary>
        /// Keeps the controller's answer in result. A failure clears complete.
        /// </summary>
        protected bool MotionSuccess(HiCONDLL.ERROR result)
        {
            this.result = result;
            if (result == HiCONDLL.ERROR.SUCCESS)
                return true;
            // The base MotionProcess sets complete back to true when its loop ends, so a cleared
            // flag lasts only in an override that does not do this.
            this.complete = false;
            return false;
        }

        /// <summary>
        /// Blocks the calling thread, polling every 10 ms, with no timeout.
        /// </summary>
        protected void WaitForMotionDone()
        {
            while (HiCONDLL.jaldanixStatusIsMoving(-1))
                System.Threading.Thread.Sleep(10);
        }
    }
}
