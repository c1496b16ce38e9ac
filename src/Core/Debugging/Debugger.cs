/*
 * Sends messages to Unity's console at their severity level, but only after Init has been given a
 * systems type. Before that, every message is dropped.
 */
using System;
using UnityEngine;

namespace Core.Debugging
{
    public static class Debugger
    {
        public enum Severity
        {
            MESSAGE,
            WARNING,
            ERROR
        }

        static Type s_systems;

        public static void Init(Type systemsEnum)
        {
            s_systems = systemsEnum;
        }

        public static void Log(string message, Severity severity)
        {
            if (s_systems == null)
            {
                return;
            }
            switch (severity)
            {
                case Severity.ERROR: Debug.LogError(message); break;
                case Severity.WARNING: Debug.LogWarning(message); break;
                default: Debug.Log(message); break;
            }
        }
    }
}
