using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test saves into a new folder, so that none reads what an earlier run saved.
public abstract class SceneTest
{
    /// <summary>
    /// xUnit creates a new instance for every test, so this runs per test.
    /// </summary>
    protected SceneTest()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "HoleGameTests", Guid.NewGuid().ToString("N"));
    }
}
