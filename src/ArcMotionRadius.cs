/*
 * Wraps one arc move, given by a radius, as a step that is advanced by repeated Execute calls.
 * From Pending it sends the move once; an error from the controller aborts the step, and success
 * starts a 500 ms delay task that sets readyToStop. While Executing, each call checks whether the
 * controller is still moving and turns Complete once it has stopped and the delay is over.
 * Complete and Aborted ignore further calls.
 */
using System.Threading.Tasks;

namespace JALDANIX
{
    public class ArcMotionRadius : IMotion
    {
        public MotionStatus Status { get; private set; } = MotionStatus.Pending;

        private int rotationAxis;
        private double radius;
        private double feedrate;
        private double[] positions;
        private bool clockwise;
        private bool readyToStop = false;

        public ArcMotionRadius(int rotationAxis, double[] positions, double radius, double feedrate, bool clockwise)
        {
            this.rotationAxis = rotationAxis;
            this.radius = radius;
            this.feedrate = feedrate;
            this.positions = positions;
            this.clockwise = clockwise;
        }

        public void Execute()
        {
            switch(this.Status)
            {
                case MotionStatus.Pending:
                    // Sent only once: the Status changes on this call keep any later call from
                    // reaching this case again.
                    HiCONDLL.ERROR error = HiCONDLL.jaldanixCmdExecuteArcMoveRadius(this.rotationAxis, this.positions, this.radius, this.feedrate, this.clockwise);
                    if (error != HiCONDLL.ERROR.SUCCESS)
                    {
                        this.Status = MotionStatus.Aborted;
                    }
                    else
                    {
                        this.Status = MotionStatus.Executing;
                        Task.Factory.StartNew(() =>
                            {
                                // pend a bit before checking if in motion, otherwise we risk
                                // returning that the motion is complete.
                                System.Threading.Thread.Sleep(500);
                                this.readyToStop = true;
                            });
                    }
                    break;

                case MotionStatus.Executing:
                    if (this.readyToStop && HiCONDLL.jaldanixStatusIsMoving(-1) == false)
                        this.Status = MotionStatus.Complete;
                    break;

                case MotionStatus.Complete:
                case MotionStatus.Aborted:
                    break;
            }
        }

        public void Cancel()
        {
            // Disarming comes first, so the controller is stopped before the status shows Aborted.
            HiCONDLL.jaldanixCmdDisarm();
            this.Status = MotionStatus.Aborted;
        }
    }
}
