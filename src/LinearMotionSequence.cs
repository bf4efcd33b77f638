/*
 * Traces a 2 by 2 square in the Z = 0 plane with absolute three-axis linear moves: to (2, 0), then
 * (2, 2), (0, 2) and back to the origin. Each result is checked with MotionSuccess, which ends the
 * sequence at the first failure. WaitForMotionDone runs between moves so that one command is
 * issued at a time, and complete is set only after the last move.
 */
namespace JALDANIX {
    public class LinearMotionSequence : MotionSequence {        
        public LinearMotionSequence(double feedrate, double acceleration) : base(feedrate, acceleration) {
        }

        /// <summary>
        /// Unlike ArcMotionSequence, this override does not call base.MotionProcess first.
        /// </summary>
        protected override void MotionProcess() {

            double[] startPoint = new double[3];
            startPoint[0] = 2.0;
            startPoint[1] = 0.0;
            startPoint[2] = 0.0;
            // This first move starts from wherever the machine stands, so the path is a fixed
            // square only from (2, 0) on.
            result = HiCONDLL.jaldanixCmdExecuteLinearMove(HiCONDLL.AxisMask.X | HiCONDLL.AxisMask.Y | HiCONDLL.AxisMask.Z, startPoint, feedrate, acceleration, HiCONDLL.MoveType.ABSOLUTE);
 
            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();

            double[] point2 = new double[3];
            point2[0] = 2.0;
            point2[1] = 2.0;
            point2[2] = 0.0;
            result = HiCONDLL.jaldanixCmdExecuteLinearMove(HiCONDLL.AxisMask.X | HiCONDLL.AxisMask.Y | HiCONDLL.AxisMask.Z, point2, feedrate, acceleration, HiCONDLL.MoveType.ABSOLUTE);

            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();

            double[] point3 = new double[3];
            point3[0] = 0.0;
            point3[1] = 2.0;
            point3[2] = 0.0;
            result = HiCONDLL.jaldanixCmdExecuteLinearMove(HiCONDLL.AxisMask.X | HiCONDLL.AxisMask.Y | HiCONDLL.AxisMask.Z, point3, feedrate, acceleration, HiCONDLL.MoveType.ABSOLUTE);
            
            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();

            double[] endPoint = new double[3];
            endPoint[0] = 0.0;
            endPoint[1] = 0.0;
            endPoint[2] = 0.0;
            // Closes the square at the origin, one 2-unit edge along X from (0, 2).
            result = HiCONDLL.jaldanixCmdExecuteLinearMove(HiCONDLL.AxisMask.X | HiCONDLL.AxisMask.Y | HiCONDLL.AxisMask.Z, endPoint, feedrate, acceleration, HiCONDLL.MoveType.ABSOLUTE);
            
            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();
            // Only reached after all four moves succeed.
            complete = true;
        }

    }
}
