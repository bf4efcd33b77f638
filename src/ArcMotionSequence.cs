/*
 * Drives the machine through a fixed set of moves at Z = 0, using the constructor's feedrate and
 * acceleration. It starts with an absolute linear move to (2, 2), then makes arcs between (2, 2),
 * (-2, 2) and (0, 4), given by radius, by angle and by two center values. Each command's result
 * goes through MotionSuccess, and the sequence stops at the first failure. Otherwise
 * WaitForMotionDone runs before the next command is issued, and complete is set only after the
 * last arc returns to (2, 2).
 */
namespace JALDANIX {
    public class ArcMotionSequence : MotionSequence {  
      
        public ArcMotionSequence(double feedrate, double acceleration) : base(feedrate, acceleration) {
        }

        protected override void MotionProcess() {

            // Runs the base class's MotionProcess before any move here; LinearMotionSequence does
            // not make this call.
            base.MotionProcess();

            double[] startPoint = new double[3];
            startPoint[0] = 2.0;
            startPoint[1] = 2.0;
            startPoint[2] = 0.0;
            // All three axes are masked and the move is absolute, so the arcs below begin from (2,
            // 2) wherever the machine stood before.
            result = HiCONDLL.jaldanixCmdExecuteLinearMove(HiCONDLL.AxisMask.X | HiCONDLL.AxisMask.Y | HiCONDLL.AxisMask.Z, startPoint, feedrate, acceleration, HiCONDLL.MoveType.ABSOLUTE);
 
            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();

            double[] point2 = new double[3];
            point2[0] = -2.0;
            point2[1] = 2.0;
            point2[2] = 0.0;
            // The chord from (2, 2) to (-2, 2) is 4 long, exactly twice the 2.0 radius, so this
            // arc spans a half circle.
            result = HiCONDLL.jaldanixCmdExecuteArcMoveRadius(2, point2, 2.0, feedrate, true);

            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();

            double[] point3 = new double[3];
            point3[0] = 2.0;
            point3[1] = 2.0;
            point3[2] = 0.0;
            result = HiCONDLL.jaldanixCmdExecuteArcMoveRadius(2, point3, 2.0, feedrate, true);
            
            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();

            double[] point4 = new double[3];
            point4[0] = -2.0;
            point4[1] = 2.0;
            point4[2] = 0.0;
            // The angle form with 180.0 covers the same half-circle span between the two points,
            // but passes 1 as the first argument where the radius arcs pass 2.
            result = HiCONDLL.jaldanixCmdExecuteArcMoveAngle(1, point4, 180.0, feedrate, true);
            
            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();
            
            double[] point5 = new double[3];
            point5[0] = 2.0;
            point5[1] = 2.0;
            point5[2] = 0.0;
            result = HiCONDLL.jaldanixCmdExecuteArcMoveAngle(1, point5, 180.0, feedrate, true);
            
            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();

            double[] point6 = new double[3];
            point6[0] = 0.0;
            point6[1] = 4.0;
            point6[2] = 0.0;
            // Starts from (2, 2), where the previous arc ended.
            result = HiCONDLL.jaldanixCmdExecuteArcMoveCenter(2, point6, -2.0, 0.0, feedrate, true);
            
            if(!MotionSuccess(result)){
                return;
            }
            
            WaitForMotionDone();
            
            double[] point7 = new double[3];
            point7[0] = 0.0;
            point7[1] = 4.0;
            point7[2] = 0.0;
            result = HiCONDLL.jaldanixCmdExecuteArcMoveCenter(0, point7, -2.0, 0.0, feedrate, true);
            
            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();

            double[] endPoint = new double[3];
            endPoint[0] = 2.0;
            endPoint[1] = 2.0;
            endPoint[2] = 0.0;
            // Only this arc passes false as its last argument; it brings the machine back to the
            // (2, 2) start point.
            result = HiCONDLL.jaldanixCmdExecuteArcMoveCenter(2, endPoint, 0.0, -2.0, feedrate, false);
            
            if(!MotionSuccess(result)){
                return;
            }

            WaitForMotionDone();
            // Reached only when every command succeeded; any failure returns earlier without
            // setting complete.
            complete = true;
        }

    }
}
