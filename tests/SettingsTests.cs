// Pause menu, settings popup and sound, back key, app pause and resume, save data; and the audio and bucket rules they rest on.
using System;
using System.IO;
using System.Linq;
using Core;
using Core.Audio;
using Core.Utils;
using PlinkoHost;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Plays the game through the Play harness to check the pause and restart menus, the back key,
    /// the sound buttons, the settings links and the push notifications scheduled on app pause. It
    /// also calls AudioManager and SaveDataManager directly to check the audio rules behind them.
    /// Endless gives a first launch playing its endless game and Home a later launch of that save;
    /// the other tests start new folders. Where a test restarts on the same folder, it checks that
    /// a value survives the restart, or that an unsaved change does not.
    /// </summary>
    public class SettingsTests
    {
        // A first launch played into its endless game, the first popup closed.
        static string Endless()
        {
            string save = Play.NewSave();
            Play.Start(save);
            // The four seconds let the first launch reach its game, and Continue closes its popup.
            Play.Do("wait 4", "press Continue");
            return save;
        }

        // A later launch on the home screen.
        static string Home()
        {
            string save = Endless();
            Play.Start(save);
            return save;
        }

        [Fact]
        public void PauseStopsTimeAndLocksTheCannonUntilResumed()
        {
            Endless();
            // While paused a drag leaves the angle at 0 and the time scale at 0.
            string paused = Play.Do("press Pause", "touch down 540 900", "touch drag 800 900", "touch up 800 900", "show");
            Assert.Contains("PauseMenu", paused);
            Assert.Contains("time stopped", paused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("balls 5 angle 0", paused);
            // After Resume the same drag moves the cannon.
            string resumed = Play.Do("press Resume", "touch down 540 900", "touch drag 800 900", "show");
            Assert.DoesNotContain("PauseMenu", resumed);
            Assert.DoesNotContain("time stopped", resumed);
            Assert.DoesNotContain("angle 0", resumed);
        }

        [Fact]
        public void EndlessRestartAsksFirstAndCancelKeepsTheGame()
        {
            Endless();
            // One shot played out reaches round 2, so the restart's effect can be seen.
            Play.Do("touch down 540 900", "touch up 540 900", "wait 1", "allout", "wait 2", "press Continue");
            Assert.Contains("round 2 ENDLESS", Play.Show());
            // In endless, Restart asks first; No returns to the pause menu with round 2 kept.
            string asked = Play.Do("press Pause", "press Restart", "show");
            Assert.Contains("AreYouSureMenu", asked);
            Assert.Contains("round 2 ENDLESS", asked);
            string kept = Play.Do("press No", "show");
            Assert.DoesNotContain("AreYouSureMenu", kept);
            Assert.Contains("PauseMenu", kept);
            Assert.Contains("round 2 ENDLESS", kept);
            // Yes goes back to round 1 and closes both menus and the pause.
            string restarted = Play.Do("press Restart", "press Yes", "show");
            Assert.Contains("round 1 ENDLESS", restarted);
            Assert.DoesNotContain("PauseMenu", restarted);
            Assert.DoesNotContain("AreYouSureMenu", restarted);
            Assert.DoesNotContain("time stopped", restarted);
        }

        [Fact]
        public void BackClosesThePauseMenuAndQuitGoesHome()
        {
            Endless();
            // The back key closes the pause menu like Resume.
            string back = Play.Do("press Pause", "back", "show");
            Assert.DoesNotContain("PauseMenu", back);
            Assert.DoesNotContain("time stopped", back);
            string home = Play.Do("press Pause", "press Quit", "show");
            Assert.Contains("HomeMenu", home);
            Assert.DoesNotContain("GameplayScreen", home);
            Assert.DoesNotContain("PauseMenu", home);
        }

        [Fact]
        public void ChallengeRestartsAtOnceQuitsToItsMenuAndBackLeavesIt()
        {
            Home();
            // After a shot the count is below 5, and a challenge restart goes back to 5 with no
            // question asked.
            Play.Do("press Challenge", "press Level 1", "press Continue", "touch down 540 900", "touch up 540 900", "wait 0.5");
            Assert.DoesNotContain("balls 5", Play.Show());
            string restarted = Play.Do("press Pause", "press Restart", "show");
            Assert.DoesNotContain("AreYouSureMenu", restarted);
            Assert.DoesNotContain("PauseMenu", restarted);
            Assert.Contains("CHALLENGE", restarted);
            Assert.Contains("balls 5", restarted);
            // Quit leaves a challenge for its level menu, and back leaves that menu for home.
            string menu = Play.Do("press Pause", "press Quit", "show");
            Assert.Contains("ChallengeMenu", menu);
            Assert.DoesNotContain("GameplayScreen", menu);
            string home = Play.Do("back", "show");
            Assert.Contains("HomeMenu", home);
            Assert.DoesNotContain("ChallengeMenu", home);
        }

        [Fact]
        public void SoundTurnedOffStaysOffAfterARestart()
        {
            string save = Endless();
            // The pause menu's sound button turns sound off, and the next Start on the same folder
            // keeps it off.
            string off = Play.Do("press Pause", "press SoundOn", "show");
            Assert.Contains("sound off", off);
            Assert.Contains("[SoundOff]", off);
            Play.Start(save);
            Assert.Contains("sound off", Play.Show());
            Assert.False(AudioManager.Instance.AudioEnabled);
            Assert.Contains("[SoundOff]", Play.Do("press Settings", "show"));
            Assert.Contains("sound on", Play.Do("press SoundOff", "show"));
            Play.Start(save);
            Assert.Contains("sound on", Play.Show());
            // A further restart keeps the sound on, and the home screen's button turns it off
            // again.
            Assert.Contains("sound off", Play.Do("press Sound", "show"));
        }

        [Fact]
        public void SettingsLinksPrintTheirAddressesAndCloseHidesIt()
        {
            Home();
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // OpenURL prints to the console, so the console is captured and put back in the
            // finally block even when an assertion fails.
            Console.SetOut(output);
            try
            {
                Assert.Contains("SettingsPopUp", Play.Do("press Settings", "press Email", "press Twitter", "press Facebook", "press Tens", "press Restore", "show"));
            }
            finally
            {
                Console.SetOut(console);
            }
            string printed = output.ToString();
            Assert.Contains("OpenURL: mailto:", printed);
            Assert.Contains("?subject=", printed);
            // No plus sign may appear anywhere in the printed text.
            Assert.DoesNotContain("+", printed);
            Assert.Contains("OpenURL: https://twitter.com/", printed);
            Assert.Contains("OpenURL: https://www.facebook.com/", printed);
            Assert.Contains("OpenURL: http://onelink.to/", printed);
            Assert.DoesNotContain("SettingsPopUp", Play.Do("press Close", "show"));
        }

        [Fact]
        public void AppPauseSchedulesThePushesForTheSaveAndResumeCancelsThem()
        {
            Play.Start(Play.NewSave());
            // A new save with no game schedules two pushes on pause, and resume cancels all of
            // them.
            Play.Do("app pause");
            Assert.Equal(2, LocalPushNotification.Scheduled.Count);
            Assert.Contains("We miss you", LocalPushNotification.Scheduled[1]);
            Play.Do("app resume");
            Assert.Empty(LocalPushNotification.Scheduled);
            Play.Do("wait 4", "press Continue", "wait 2", "app pause");
            // Once a game is in play, pause schedules only the one push about the unfinished
            // round.
            Assert.Equal("in 14400s: Your game is waiting - Come back and finish your round!", Assert.Single(LocalPushNotification.Scheduled));
            long played = SaveDataManager.GetLong(BucketEndless.SESSION_SAVED_PLAYING_DURATION, 0);
            // The saved playing time is in milliseconds; about two seconds of play give 2000 to
            // 6000.
            Assert.InRange(played, 2000, 6000);
            Play.Do("wait 5", "app resume", "wait 1", "app pause");
            // The five seconds spent paused are not counted, only the second after resume: 1000 to
            // 1200 more.
            Assert.InRange(SaveDataManager.GetLong(BucketEndless.SESSION_SAVED_PLAYING_DURATION, 0) - played, 1000, 1200);
            Play.Do("app resume");
            Assert.Empty(LocalPushNotification.Scheduled);
        }

        [Fact]
        public void SnapshotFollowsTheThreeFlagsWithAudioOverridingTheOthers()
        {
            Play.Start(Play.NewSave());
            AudioManager audio = AudioManager.Instance;
            Func<string> snapshot = () => audio.GetAudioMixer().currentSnapshot.name;
            // Music off leaves the SFX snapshot, SFX off leaves Music, both off give None, both on
            // give All.
            audio.SetMusicEnable(false);
            Assert.Equal("SFX", snapshot());
            audio.SetMusicEnable(true);
            audio.SetSFXEnable(false);
            Assert.Equal("Music", snapshot());
            audio.SetMusicEnable(false);
            Assert.Equal("None", snapshot());
            audio.SetMusicEnable(true);
            audio.SetSFXEnable(true);
            Assert.Equal("All", snapshot());
            // The audio flag overrides both, and a mute for ads holds None until UpdateChannels
            // works it out again.
            audio.SetAudioEnable(false);
            Assert.Equal("None", snapshot());
            audio.SetAudioEnable(true);
            audio.MuteForAds();
            Assert.Equal("None", snapshot());
            audio.UpdateChannels();
            Assert.Equal("All", snapshot());
        }

        [Fact]
        public void SavedAudioFileIsReadBackAndUnsavedChangesAreNot()
        {
            string save = Play.NewSave();
            // The audio file is written before Start so the first load reads it: music off gives
            // the SFX snapshot.
            File.WriteAllText(Path.Combine(save, "audio_settings.txt"), "{\"music_key\":false,\"sfx_key\":true,\"audio_key\":true}");
            Play.Start(save);
            Assert.Equal("SFX", AudioManager.Instance.GetAudioMixer().currentSnapshot.name);
            // This change is not saved, so the next Start reads the file again with audio on and
            // music off.
            AudioManager.Instance.SetAudioEnable(false);
            Play.Start(save);
            Assert.True(AudioManager.Instance.AudioEnabled);
            Assert.False(AudioManager.Instance.MusicEnabled);
        }

        [Fact]
        public void ClipsGoToTheirChannelOrRotateThroughTheOneShotChannels()
        {
            Play.Start(Play.NewSave());
            AudioManager audio = AudioManager.Instance;
            AudioClipReference clip = audio.GetClipAtIndex(3), other = audio.GetClipAtIndex(4);
            // A one-shot on the SFX channel is recorded as its last played clip, and Play sets the
            // music channel's clip.
            audio.PlayOneShot(clip, AudioManager.CHANNEL_SFX);
            Assert.Equal(clip.name, audio.GetAudioSourceForChannel(AudioChannels.CHANNEL_SFX).lastPlayed);
            audio.Play(other.name, AudioChannels.CHANNEL_MUSIC);
            Assert.Equal(other.name, audio.GetAudioSourceForChannel(AudioChannels.CHANNEL_MUSIC).clip.name);
            var clips = Enumerable.Range(0, 16).Select(audio.GetClipAtIndex).ToList();
            // Sixteen clips go to 15 one-shot channels, so the 16th wraps onto the slot of the
            // first; k is where it landed, and clip i sits i slots further on, for example with k
            // = 4 clip 1 is in slot 5.
            clips.ForEach(c => audio.PlayOneShot(c, AudioManager.CHANNEL_ONESHOT, 0.5f));
            var held = Enumerable.Range(AudioChannels.CHANNEL_ONESHOT0, 15).Select(audio.GetAudioSourceForChannel).ToList();
            int k = held.FindIndex(h => h.clip.name == clips[15].name);
            for (int i = 1; i < 15; i++)
            {
                Assert.Equal(clips[i].name, held[(k + i) % 15].clip.name);
                Assert.Equal(0.5f, held[i].volume);
            }
            int log = AudioSource.Log.Count;
            // An unknown clip on an unknown channel plays nothing and logs nothing.
            audio.Play("NO_SUCH_CLIP", 99);
            Assert.Equal(log, AudioSource.Log.Count);
        }

        [Fact]
        public void HapticThemeAndAudioKeysKeepToTheirBucketsAcrossRuns()
        {
            string save = Play.NewSave();
            Play.Start(save);
            // Each key is kept in its own bucket by key name, not in the default one.
            SaveDataManager.SetBool(BucketHaptic.HAPTIC_ENABLED, false);
            SaveDataManager.SetString(BucketThemeManager.CURRENT_THEME_SAVE_DATA, "{\"ball\":\"ball_red\"}");
            SaveDataManager.SetBool(BucketAudio.IS_MUTED_KEY, true);
            Assert.Contains(BucketHaptic.HAPTIC_ENABLED, PlayerPrefs.GetString("BUCKET_HAPTIC_MANAGER", ""));
            Assert.Contains(BucketThemeManager.CURRENT_THEME_SAVE_DATA, PlayerPrefs.GetString("BUCKET_THEME_MANAGER", ""));
            Assert.Contains(BucketAudio.IS_MUTED_KEY, PlayerPrefs.GetString("BUCKET_AUDIO", ""));
            Assert.DoesNotContain(BucketHaptic.HAPTIC_ENABLED, PlayerPrefs.GetString("BUCKET_DEFAULT", ""));
            // All three values come back after a restart, and a deleted key stays gone after the
            // next one.
            Play.Start(save);
            Assert.False(SaveDataManager.GetBool(BucketHaptic.HAPTIC_ENABLED, true));
            Assert.Equal("{\"ball\":\"ball_red\"}", SaveDataManager.GetString(BucketThemeManager.CURRENT_THEME_SAVE_DATA, ""));
            Assert.True(SaveDataManager.GetBool(BucketAudio.IS_MUTED_KEY, false));
            SaveDataManager.DeleteKey(BucketAudio.IS_MUTED_KEY);
            Play.Start(save);
            Assert.False(SaveDataManager.GetBool(BucketAudio.IS_MUTED_KEY, false));
        }
    }
}
