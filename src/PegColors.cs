/*
 * Asset holding two color arrays, main and shadow colors for pegs.
 */
using UnityEngine;

[CreateAssetMenu]
public class PegColors : ScriptableObject
{
    public Color[] m_mainColors;
    public Color[] m_shadowColors;
}
