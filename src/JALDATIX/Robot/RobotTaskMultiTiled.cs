/*
 * Inherits all of RobotTaskAuto's behaviour unchanged.
 */
using UnityEngine;

namespace JALDATIX.Robot
{
    public class RobotTaskMultiTiled : RobotTaskAuto
    {
    }
}
