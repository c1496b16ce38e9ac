/*
 * Editor-creatable asset that holds one PlinkoGameSettings value, edited in the inspector.
 */
using PlinkoServerObject;
using UnityEngine;

[CreateAssetMenu(fileName = "GameSettingsScriptable", menuName = "GameSettings/OfflineGameSettings", order = 1)]
public class GameSettingsScriptable : ScriptableObject
{
    public PlinkoGameSettings gameSettings;
}
