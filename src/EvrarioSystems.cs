/*
 * Named constants for three game systems: economy, XP and theme manager.
 */
using UnityEngine;

public class EvrarioSystems
{
    public enum Systems
    {
        ECONOMY,
        XPSYSTEM,
        THEME_MANAGER,
    }
}
