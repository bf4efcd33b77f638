// A stand-in for the motion controller's DLL, which can't be attached here: a simulated
// three-axis controller in memory, with only the members that src/ calls. It checks each
// command, moves its axes to the target and reports moving for path length / feed rate seconds.
using System;

namespace JALDANIX
{
    public static class HiCONDLL
    {
        public enum ERROR
        {
            SUCCESS,
            INVALID_PARAMETER
        }

        [Flags]
        public enum AxisMask
        {
            X = 1,
            Y = 2,
            Z = 4
        }

        public enum MoveType
        {
            ABSOLUTE
        }

        private static object sync = new object();
        private static double[] position = new double[3];
        private static bool[] axisMoving = new bool[3];
        private static DateTime moveEnd = DateTime.MinValue;

        public static ERROR jaldanixCmdExecuteLinearMove(AxisMask axisMask, double[] positions, double feedrate, double acceleration, MoveType moveType)
        {
            return Command("linear move", positions, feedrate, target =>
                {
                    for (int axis = 0; axis < 3; axis++)
                        if (!axisMask.HasFlag((AxisMask)(1 << axis)))
                            target[axis] = position[axis];
                    return Math.Sqrt(Math.Pow(target[0] - position[0], 2) + Math.Pow(target[1] - position[1], 2) + Math.Pow(target[2] - position[2], 2));
                });
        }

        public static ERROR jaldanixCmdExecuteArcMoveRadius(int rotationAxis, double[] positions, double radius, double feedrate, bool clockwise)
        {
            return Command("arc move by radius", positions, feedrate, target =>
                {
                    double[] p = Plane(rotationAxis, target);
                    double chord = Hypot(p[2] - p[0], p[3] - p[1]);
                    if (radius < chord / 2)
                        throw new ArgumentException($"radius {radius} is less than half the chord {chord}");
                    return chord == 0 ? 0 : 2 * radius * Math.Asin(Math.Min(1, chord / (2 * radius)));
                });
        }

        public static ERROR jaldanixCmdExecuteArcMoveAngle(int rotationAxis, double[] positions, double angle, double feedrate, bool clockwise)
        {
            return Command("arc move by angle", positions, feedrate, target =>
                {
                    double[] p = Plane(rotationAxis, target);
                    double chord = Hypot(p[2] - p[0], p[3] - p[1]);
                    if (!(angle > 0 && angle <= 360))
                        throw new ArgumentException($"angle {angle} is not above 0 and at most 360");
                    if ((chord == 0) != (angle == 360))
                        throw new ArgumentException($"an arc of {angle} degrees can't end {chord} away from its start");
                    double theta = angle * Math.PI / 180;
                    return chord == 0 ? 0 : theta * chord / (2 * Math.Sin(theta / 2));
                });
        }

        public static ERROR jaldanixCmdExecuteArcMoveCenter(int rotationAxis, double[] positions, double startOffset1, double startOffset2, double feedrate, bool clockwise)
        {
            return Command("arc move by centre", positions, feedrate, target =>
                {
                    double[] p = Plane(rotationAxis, target);
                    double radius = Hypot(startOffset1, startOffset2);
                    double centre1 = p[0] + startOffset1;
                    double centre2 = p[1] + startOffset2;
                    if (radius == 0 || Math.Abs(Hypot(p[2] - centre1, p[3] - centre2) - radius) > 1e-6)
                        throw new ArgumentException("the end point is not on the circle through the start");
                    double sweep = Math.Atan2(p[3] - centre2, p[2] - centre1) - Math.Atan2(p[1] - centre2, p[0] - centre1);
                    sweep = ((clockwise ? -sweep : sweep) + 2 * Math.PI) % (2 * Math.PI);
                    return radius * (sweep < 1e-9 ? 2 * Math.PI : sweep);
                });
        }

        public static bool jaldanixStatusIsMoving(int axis)
        {
            lock (sync)
            {
                return DateTime.UtcNow < moveEnd && (axis == -1 || axisMoving[axis]);
            }
        }

        public static ERROR jaldanixCmdDisarm()
        {
            lock (sync)
            {
                moveEnd = DateTime.MinValue;
            }
            Console.WriteLine("HiCONDLL: disarmed, motion stopped");
            return ERROR.SUCCESS;
        }

        // Checks what every move needs, works out the target and path length, and starts the move.
        private static ERROR Command(string name, double[] positions, double feedrate, Func<double[], double> pathLength)
        {
            lock (sync)
            {
                try
                {
                    if (feedrate <= 0)
                        throw new ArgumentException($"feed rate {feedrate} is not above 0");
                    if (positions == null || positions.Length < 3)
                        throw new ArgumentException("fewer than three positions");
                    double[] target = new double[] { positions[0], positions[1], positions[2] };
                    double length = pathLength(target);
                    for (int axis = 0; axis < 3; axis++)
                        axisMoving[axis] = target[axis] != position[axis];
                    position = target;
                    moveEnd = DateTime.UtcNow.AddSeconds(length / feedrate);
                    Console.WriteLine($"HiCONDLL: {name} to ({string.Join(", ", target)}), length {length:0.###}");
                    return ERROR.SUCCESS;
                }
                catch (ArgumentException refusal)
                {
                    Console.WriteLine($"HiCONDLL: {name} refused: {refusal.Message}");
                    return ERROR.INVALID_PARAMETER;
                }
            }
        }

        // Start and end on the two axes other than the rotation axis, lower axis first.
        private static double[] Plane(int rotationAxis, double[] target)
        {
            if (rotationAxis < 0 || rotationAxis > 2)
                throw new ArgumentException($"rotation axis {rotationAxis} is not 0, 1 or 2");
            int first = rotationAxis == 0 ? 1 : 0;
            int second = rotationAxis == 2 ? 1 : 2;
            return new double[] { position[first], position[second], target[first], target[second] };
        }

        private static double Hypot(double a, double b)
        {
            return Math.Sqrt(a * a + b * b);
        }
    }
}
