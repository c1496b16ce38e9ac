/*
 * Asset describing a staggered peg grid and the peg prefabs for each shape. GetPositionForGrid
 * maps grid cells to world positions. The GetRandom…Peg methods pick a prefab from their shape's
 * array using one static Random.
 */
using UnityEngine;

[CreateAssetMenu]
public class PegSettings : ScriptableObject
{
    public int pegsInRow;
    public float pegSpacing;

    public GameObject m_positionStartA;
    public GameObject m_positionStartB;
    public float m_startHeight;
    public float m_rowSpacing;

    public GameObject[] m_standardRoundPegs;
    public GameObject[] m_standardSquarePegs;
    public GameObject[] m_standardTrianglePegs;
    public GameObject[] m_standardPentagonPegs;

    /// <summary>
    /// This is shared by every PegSettings instance and created on the first GetRandom call.
    /// </summary>
    static System.Random s_rand = null;

    public Vector3 GetPositionForGrid(int x, int y)
    {
        // Even rows start from A and odd rows from B. For example, x=2, y=3 uses B: x is B.x +
        // 2*pegSpacing and height is m_startHeight + 3*m_rowSpacing.
        GameObject posStart = (y % 2 == 0) ? (m_positionStartA) : (m_positionStartB);

        float refx = posStart.transform.position.x + (pegSpacing * x);

        return new Vector3(refx, m_startHeight + y * m_rowSpacing, 0);
    }

    /// <summary>
    /// This uses the same parity rule as GetPositionForGrid: even heights are LEFT and odd heights
    /// are RIGHT.
    /// </summary>
    public Forcefield.Alignment GetAligment(int height)
    {
        if (height % 2 == 0)
        {
            return Forcefield.Alignment.LEFT;
        }
        return Forcefield.Alignment.RIGHT;
    }

    public GameObject GetRandomStandardRoundPeg()
    {
        // Next excludes its upper bound, so the index falls in 0..Length-1. An empty array gives
        // index 0 and the lookup throws.
        int index = GetRandom().Next(0, m_standardRoundPegs.Length);
        return m_standardRoundPegs[index];
    }


    public GameObject GetRandomStandardSquarePeg()
    {
        int index = GetRandom().Next(0, m_standardSquarePegs.Length);
        return m_standardSquarePegs[index];
    }

    public GameObject GetRandomStandardTrianglePeg()
    {
        int index = GetRandom().Next(0, m_standardTrianglePegs.Length);
        return m_standardTrianglePegs[index];
    }

    public GameObject GetRandomStandardPentagonPeg()
    {
        int index = GetRandom().Next(0, m_standardPentagonPegs.Length);
        return m_standardPentagonPegs[index];
    }

    public System.Random GetRandom()
    {
        if (s_rand == null)
        {
            s_rand = new System.Random();
        }
        return s_rand;
    }
}
