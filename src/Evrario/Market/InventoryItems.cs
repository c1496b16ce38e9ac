/*
 * Empty class with no members; it only declares the type.
 */
using LanneVik;
using Core.Utils;
using UnityEngine;

namespace Evrario.Market
{
    public class InventoryItems
    {
    }
}
