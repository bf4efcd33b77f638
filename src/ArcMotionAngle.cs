/*
 * Wraps one arc move, given by an angle, as a step that is driven by calling Execute again and
 * again. The first call from Pending sends the move to the controller, and a failed send aborts
 * the step at once. After a successful send, a background task sets readyToStop 500 ms later. Only
 * after that can a stopped machine mark the step Complete. Cancel disarms the controller and
 * aborts the step.
 */
using System.Threading.Tasks;

namespace JALDANIX
{
    public class ArcMotionAngle : IMotion
    {
        public MotionStatus Status { get; private set; } = MotionStatus.Pending;

        private int rotationAxis;
        private double angle;
        private double feedrate;
        private double[] positions;
        private bool clockwise;
        /// <summary>
        /// Set only by the delay task and read by Execute on the caller's thread. It never goes
        /// back to false, so each instance sends its move once.
        /// </summary>
        private bool readyToStop = false;

        public ArcMotionAngle(int rotationAxis, double[] positions, double angle, double feedrate, bool clockwise)
        {
            this.rotationAxis = rotationAxis;
            this.angle = angle;
            this.feedrate = feedrate;
            this.clockwise = clockwise;
            this.positions = positions;
        }

        public void Execute()
        {
            switch(this.Status)
            {
                case MotionStatus.Pending:
                    // The stored positions array is the caller's own reference. Changes made to it
                    // before the first Execute call change the move that is sent.
                    HiCONDLL.ERROR error = HiCONDLL.jaldanixCmdExecuteArcMoveAngle(this.rotationAxis, this.positions, this.angle, this.feedrate, this.clockwise);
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
            HiCONDLL.jaldanixCmdDisarm();
            // Aborted is written even when the step had already finished.
            this.Status = MotionStatus.Aborted;
        }
    }
}
