/*
 * Singleton component giving other code access to the peg colors, levels and peg settings assets.
 */
using UnityEngine;
using Core.Utils;

public class ScriptableAccessor : MonoSingleton<ScriptableAccessor>
{
    public PegColors m_pegColors;
    public Levels m_levels;
    public PegSettings m_pegSettings;

    protected override void Init()
    {
    }
}
