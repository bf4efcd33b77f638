/*
 * Wraps a straight-line move over the axes picked by a mask as a polled step. The first Execute
 * sends the move with the stored positions, feedrate, acceleration and move type. Success starts a
 * task that sets readyToStop after 500 ms. Later calls turn the step Complete once that flag is
 * set and the controller reports no motion. Cancel disarms the controller and aborts.
 */
using System.Threading.Tasks;

namespace JALDANIX
{
    public class LinearMotion : IMotion
    {
        public MotionStatus Status { get; private set; } = MotionStatus.Pending;

        /// <summary>
        /// Held as a plain int and cast to the controller's AxisMask type only when the move is
        /// sent.
        /// </summary>
        private int axisMask;
        private double feedrate;
        private double acceleration;
        private double[] positions;
        private HiCONDLL.MoveType moveType;
        private bool readyToStop = false;

        public LinearMotion(int axisMask, double[] positions, double feedrate, double acceleration, HiCONDLL.MoveType moveType)
        {
            this.axisMask = axisMask;
            this.feedrate = feedrate;
            this.acceleration = acceleration;
            this.moveType = moveType;
            this.positions = positions;
        }

        public void Execute()
        {
            switch(this.Status)
            {
                case MotionStatus.Pending:
                    // Unlike the arc steps, this call passes an acceleration value and a move
                    // type.
                    HiCONDLL.ERROR error = HiCONDLL.jaldanixCmdExecuteLinearMove((HiCONDLL.AxisMask)this.axisMask, this.positions, this.feedrate, this.acceleration, this.moveType);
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
                    // Both conditions must hold, so a machine that stops within the first 500 ms
                    // is still reported as Executing until the flag is set.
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
