/*
 * Editor-creatable asset wrapping a single LevelsContainer for inspector editing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelsScriptable", menuName = "Levels/LevelsScriptable", order = 1)]
public class LevelsScriptable : ScriptableObject
{
	public LevelsContainer levels;
}
