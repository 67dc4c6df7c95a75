using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty world with its own save folder, English texts and invariant numbers.
public abstract class WorldTest : IDisposable
{
    readonly string strDir = Directory.CreateTempSubdirectory("torbelor-test-").FullName;

    protected WorldTest()
    {
        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", strDir);
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        LocalizationText.SetLanguage("EN");
    }

    public void Dispose()
    {
        Directory.Delete(strDir, true);
    }
}
