using System;
using System.IO;
using mellania;
using mellania.models;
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

	// The first swap of neighbours, as a command, for which ok holds on the board as the swap leaves it
	// (the game's own matrix, swapped back after each try); only movable pieces are tried.
	protected static string Swap(Func<Cookie[,], int, int, int, int, bool> ok)
	{
		Cookie[,] m = ItemEventHandler.itemMatrix;
		for (int r = 0; r < Level.row; r++)
			for (int c = 0; c < Level.col; c++)
				for (int d = 0; d < 2; d++) {
					int r2 = r + d, c2 = c + 1 - d;
					if (r2 >= Level.row || c2 >= Level.col || !ItemHandler.IsMovable(m[r, c]) || !ItemHandler.IsMovable(m[r2, c2]))
						continue;
					(m[r, c], m[r2, c2]) = (m[r2, c2], m[r, c]);
					bool yes = ok(m, r, c, r2, c2);
					(m[r, c], m[r2, c2]) = (m[r2, c2], m[r, c]);
					if (yes)
						return "swap " + r + " " + c + " " + r2 + " " + c2;
				}
		return null;
	}

	public void Dispose()
	{
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
