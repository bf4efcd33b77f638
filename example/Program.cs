/*
 * Runs four demonstrations in turn and prints each one's final status. The first two (a
 * LinearMotionSequence, and an ArcMotionSequence with one extra linear step added) are awaited to
 * their end. The third is a hand-built MotionSequence polled in a loop. The last is a single
 * LinearMotion cancelled right after it starts. The feed rate comes from the first argument, or is
 * 10.0 when none is given.
 */
using System;
using System.Globalization;
using System.Threading;

namespace JALDANIX
{
    /// <summary>
    /// Runs each kind of motion against the controller. The first argument, if given, sets the
    /// feed rate.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // The invariant culture expects a decimal point such as "12.5" on any machine locale;
            // an argument that is not a number throws FormatException out of Main.
            double feedrate = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 10.0;
            // Combines the three axis flags into the single int mask that every LinearMotion below
            // takes.
            int axisMask = (int)(HiCONDLL.AxisMask.X | HiCONDLL.AxisMask.Y | HiCONDLL.AxisMask.Z);

            LinearMotionSequence square = new LinearMotionSequence(feedrate, 10.0);
            // Wait blocks Main until the task ends; an exception inside it comes out wrapped in an
            // AggregateException.
            square.ExecuteAsync().Wait();
            Console.WriteLine("LinearMotionSequence: " + square.Status);

            // The collection initializer calls Add on the sequence, so the linear move to the
            // origin becomes one of its steps.
            ArcMotionSequence arcs = new ArcMotionSequence(feedrate, 10.0)
            {
                new LinearMotion(axisMask, new double[] { 0.0, 0.0, 0.0 }, feedrate, 10.0, HiCONDLL.MoveType.ABSOLUTE)
            };
            arcs.ExecuteAsync().Wait();
            Console.WriteLine("ArcMotionSequence: " + arcs.Status);

            // Each arc starts where the step before it ends.
            MotionSequence sequence = new MotionSequence
            {
                new LinearMotion(axisMask, new double[] { 2.0, 0.0, 0.0 }, feedrate, 10.0, HiCONDLL.MoveType.ABSOLUTE),
                new ArcMotionRadius(2, new double[] { 0.0, 2.0, 0.0 }, 2.0, feedrate, true),
                new ArcMotionAngle(2, new double[] { 2.0, 0.0, 0.0 }, 90.0, feedrate, false),
                new ArcMotionCenter(2, new double[] { 0.0, 2.0, 0.0 }, -2.0, 0.0, feedrate, false)
            };
            // A do/while, not a while, because the sequence is still Pending before its first
            // Execute; a plain while on Executing would exit at once. The loop stops on any status
            // other than Executing, including Aborted.
            do
            {
                sequence.Execute();
                Thread.Sleep(10);
            }
            while (sequence.Status == MotionStatus.Executing);
            Console.WriteLine("MotionSequence: " + sequence.Status + ", Current " + sequence.Current);

            LinearMotion motion = new LinearMotion(axisMask, new double[] { 20.0, 0.0, 0.0 }, feedrate, 10.0, HiCONDLL.MoveType.ABSOLUTE);
            motion.Execute();
            // Cancel comes straight after the first Execute, so the move is stopped while it is
            // still under way.
            motion.Cancel();
            Console.WriteLine("LinearMotion cancelled: " + motion.Status);
        }
    }
}
