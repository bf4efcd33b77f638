/*
 * Wraps one arc move, given by two start offsets, as a polled step. Execute sends the move on its
 * first call from Pending and marks the step Aborted if the controller refuses it. Later calls
 * keep it Executing until two things hold: the 500 ms readyToStop delay has passed and the
 * controller reports no motion. Cancel disarms the controller and forces Aborted from any status.
 */
using System.Threading.Tasks;

namespace JALDANIX
{
    public class ArcMotionCenter : IMotion
    {
        public MotionStatus Status { get; private set; } = MotionStatus.Pending;

        private int rotationAxis;
        private double startOffset1;
        private double startOffset2;
        private double feedrate;
        private double[] positions;
        private bool clockwise;
        /// <summary>
        /// Flipped once by the background delay task. It guards against reading "not moving" before
        /// the controller has started the move.
        /// </summary>
        private bool readyToStop = false;

        public ArcMotionCenter(int rotationAxis, double[] positions, double startOffset1, double startOffset2, double feedrate, bool clockwise)
        {
            this.rotationAxis = rotationAxis;
            this.startOffset1 = startOffset1;
            this.startOffset2 = startOffset2;
            this.feedrate = feedrate;
            this.clockwise = clockwise;
            this.positions = positions;
        }

        public void Execute()
        {
            switch(this.Status)
            {
                case MotionStatus.Pending:
                    // The offsets go out in the order the constructor took them; nothing here
                    // checks or converts them.
                    HiCONDLL.ERROR error = HiCONDLL.jaldanixCmdExecuteArcMoveCenter(this.rotationAxis, this.positions, this.startOffset1, this.startOffset2, this.feedrate, this.clockwise);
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
                    // For example, a poll 200 ms after the send stays Executing even if nothing is
                    // moving yet, because readyToStop is still false.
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
            this.Status = MotionStatus.Aborted;
        }
    }
}
