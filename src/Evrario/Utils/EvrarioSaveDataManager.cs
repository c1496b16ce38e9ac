/*
 * Subclass of SaveDataManager that exposes a typed static Instance through GetTypedInstance; its
 * CreateBuckets override only calls the base version.
 */
using Core.Utils;
using UnityEngine;
using Core.Events;

namespace Evrario.Utils
{
    public class EvrarioSaveDataManager: SaveDataManager
    {
        private System.Action m_finishedLoadingDataCallback;

        protected override void CreateBuckets()
        {
            base.CreateBuckets();
        }

        public static EvrarioSaveDataManager Instance => GetTypedInstance<EvrarioSaveDataManager>();
    }
}
