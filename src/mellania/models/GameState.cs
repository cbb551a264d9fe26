/*
 * Empty serializable type with no fields or behaviour.
 */
using System;

namespace mellania.models
{
	[Serializable]
	public class GameState
	{
	}
}
