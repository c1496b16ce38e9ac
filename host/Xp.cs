// XP and themes: the XP bar's saved-box count as its button label, and `show`'s lines naming the themes in play and equipped.
using System.Linq;
using Core.Utils;
using UnityEngine;
using static PlinkoHost.Build;

namespace PlinkoHost
{
    public static class Xp
    {
        static void AddToScene()
        {
            // The box count ("Image/Text", shown while boxes are saved) comes first, so it is the button's label.
            Scene.XPBarPrefab.transform.Find("TreasureBox/Image").SetAsFirstSibling();
        }

        // What the play field uses (prefab names) and what is equipped per category.
        public static string Themes(Level level, Cannon cannon)
        {
            var bg = (GameObject)Get(level, "m_bg");
            var ball = cannon != null ? (GameObject)Get(cannon, "m_prefabBallToFire") : null;
            var themes = MonoSingleton<InventoryItemThemeManager>.Instance;
            return "in play: ball " + Name(ball) + ", cannon " + Name(cannon != null ? cannon.gameObject : null) + ", background " + Name(bg) + "\nequipped: "
                + string.Join(", ", new[] { "ball", "cannon", "background" }.Select(c => themes.GetCurrentlyEquippeditemFromCatagory(c)?.clientID)) + "\n";
        }

        static string Name(GameObject go)
        {
            return go == null ? "none" : go.name.Replace("(Clone)", "");
        }
    }
}
