// Pause, settings and sound area: the scene's push-notification relay and the home screen's audio toggle.
using UnityEngine;
using static PlinkoHost.Build;

namespace PlinkoHost
{
    public static class Settings
    {
        static void AddToScene()
        {
            Add<GameSettingsUtils>(null, "GameSettingsUtils");
            var home = (GameObject)Get(Scene.Game, "m_prefabHomeMenu");
            Engine.Prefab("AudioToggle", _ =>
            {
                var toggle = Panel(home, "AudioToggle");
                toggle.AddComponent<UI.UIAnimator>();
                Anim(toggle, "AudioOn", 0.5f, "AudioOff", 0.5f, "AudioOn2Off", 0.5f, "AudioOff2On", 0.5f);
                Button(toggle, "Sound", toggle.AddComponent<AudioToggle>(), "OnToggleSFX");
            });
        }
    }
}
