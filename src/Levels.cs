using UnityEngine;
using System.Collections.Generic;
using Core.Utils;
using Core.Data;
using Core.Analytics;

[CreateAssetMenu]
public class Levels : ScriptableObject
{
    public GameObject m_endlessLevel;
    public List<string> m_challengeLevels;
}
