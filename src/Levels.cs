/*
 * Asset holding the endless-level object and a list of challenge level strings.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Utils;

[CreateAssetMenu]
public class Levels : ScriptableObject
{
    public GameObject m_endlessLevel;
    public List<string> m_challengeLevels;
}
