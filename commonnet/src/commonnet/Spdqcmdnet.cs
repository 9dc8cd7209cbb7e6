using System;
using System.Text;

namespace commonnet
{
    /// <summary>
    /// Managed access to the spdq engine command interpreter.
    /// </summary>
    public class Spdqcmdnet
    {
        /// <summary>
        /// Runs an spdq command; the reply (at most length characters) goes into result unless it is null.
        /// </summary>
        public static void doSpdqCmd(string cmd, StringBuilder result, int length)
        {
            // Pure pass-through: cmd, result and length reach Module1.doSpdqCmd unchanged.
            Module1.doSpdqCmd(cmd, result, length);
        }
    }
}
