/*
 * Serializable wrapper holding an array of levels as a single object.
 */
using System;

[Serializable]
public class LevelsContainer
{
	public PlinkoServerObject.Level[] levels;
}
