/*
 * Gives each test a cleared engine and its own temporary save folder, and clears both afterwards;
 * tests run one at a time because the environment variable is shared by the whole process.
 */
using System;
using System.IO;
using UnityStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a cleared engine and a fresh save folder.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string saveFolder;

    protected EngineTest()
    {
        Engine.Clear();
        Engine.PrintLogs = false;
        // A new GUID per test keeps save folders from colliding.
        saveFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "settlers-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveFolder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
    }

    public void Dispose()
    {
        Engine.Clear();
        // Recursive, so anything a test saved is removed too.
        Directory.Delete(saveFolder, true);
    }
}
