using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a reset world with its own PlayerPrefs folder and a fixed seed.
public abstract class World : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected World()
	{
		Directory.CreateDirectory(dataPath);
		Host.Boot(dataPath);
		Host.Do("seed 7");
	}

	protected string Do(params string[] lines)
	{
		string output = "";
		foreach (string line in lines) {
			output += Host.Do(line);
		}
		return output;
	}

	public void Dispose()
	{
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
