/*
 * Declares two option enums, one for the interpolation mode and one for how a rope connects to a
 * transform or rigidbody.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

namespace RopeToolkit
{
    public enum RopeInterpolation
    {
        None,
        Interpolate,
        Extrapolate
    }
    public enum RopeConnectionType
    {
        PinRopeToTransform,
        PinTransformToRope,
        PullRigidbodyToRope,
        TwoWayCouplingBetweenRigidbodyAndRope
    }
}
