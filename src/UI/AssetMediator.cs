/*
 * Keeps one lazily created shared instance that loads assets by name from Unity's Resources
 * folders; both load methods are virtual, so a subclass can supply another source.
 */
namespace UI
{
    using UnityEngine;

    public class AssetMediator
    {
        protected AssetMediator()
        {
        }

        ~AssetMediator()
        {
        }

        public static AssetMediator Instance
        {
            get
            {
                if (s_assetMediator == null)
                {
                    s_assetMediator = new AssetMediator();
                }

                return s_assetMediator;
            }
        }

        public void Touch()
        {
        }

        /// <summary>
        /// assetBundleName is ignored here; only assetName reaches Resources.Load, which yields
        /// null if no asset has that path.
        /// </summary>
        public virtual Object LoadAsset(string assetBundleName, string assetName)
        {
            return Resources.Load(assetName);
        }

        public virtual Object LoadTexture(string textureName)
        {
            return Resources.Load(textureName);
        }

        protected static AssetMediator s_assetMediator = null;
    }
}
