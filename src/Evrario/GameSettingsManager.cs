/*
 * Singleton that owns one GameSettings object and a few request flags around it. Initialize,
 * reached through Init, resets the settings to a new instance. InvalidateSettings clears the last
 * request time and the has-settings flag, and a failed request only clears the sent flag.
 */
using Core.Events;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using LanneVik;
using UnityEngine;
using Evrario.Utils;

namespace Evrario
{
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        
        #region FIELDS

        private const int GAME_SETTINGS_REQUEST_CACHE_TIME = 9 * 60 * 1000; // 9 minutes in millisecs
        private const int GAME_SETTINGS_REQUEST_DELAY = 10 * 60 * 1000; // 10 mintes in millisecs

        protected GameSettings m_gameSettings = new GameSettings();
        private long m_lastGameSettingsRequestTime;
        private bool m_requestSent;
        private bool m_hasSettings;

        #endregion

        #region OPERATIONS

        protected override void Init()
        {
            Initialize();
        }

        /// <summary>
        /// Virtual so subclasses can set up their own settings; the base only replaces
        /// m_gameSettings with a new empty instance.
        /// </summary>
        protected virtual void Initialize()
        {            
            m_gameSettings = new GameSettings();
        }
        
        
        /// <summary>
        /// Used for clearing the local game settings when testing to re apply the settings.
        /// </summary>
        public void InvalidateSettings()
        {
            m_lastGameSettingsRequestTime = 0;
            m_hasSettings = false;
        }

        public bool HasSettings()
        {
            return m_hasSettings;
        }

        public GameSettings GetGameSettings()
        {
            return m_gameSettings;
        }

        #endregion
       
        #region REQUEST SEND & REPEAT


        /// <summary>
        /// Coroutine that waits one frame at a time while m_requestSent is true, then calls
        /// GetGameSettings and discards its return value.
        /// </summary>
        IEnumerator RepeatGameSettings()
        {
            while (m_requestSent)
            {
                yield return null;
            }
            GetGameSettings();
        }

        #endregion

        #region RESPONSE

        /// <summary>
        /// Clearing the flag lets a running RepeatGameSettings loop finish on its next frame; the
        /// error table is not read.
        /// </summary>
        public void HandleGameSettingsRequestFail(Hashtable errorTable)
        {
            m_requestSent = false;
        }
        
        #endregion
        
        #region SETTERS & GETTERS

        protected virtual void SetScriptable()
        {

        }

        #endregion
    }
}
