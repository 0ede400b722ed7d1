using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from an empty scene: the stand-in engine is one static scene.
/// </summary>
public abstract class Scene
{
    protected Scene()
    {
        Engine.Reset();
    }

    protected static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++) Engine.Step();
    }

    protected static void Hold(string names, int frames = 1)
    {
        Input.Hold(names);
        Step(frames);
    }
}
