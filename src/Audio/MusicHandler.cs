/*
 * Wraps a single XACT audio engine in static state. Initialize loads the global settings, a
 * streaming wave bank, an in-memory wave bank and a sound bank, and every other method relies on
 * those being loaded first. Sound effects are fired through the sound bank without being kept,
 * while one background cue is tracked so it can be replaced or stopped. Update must run every
 * frame to pump the engine and to release the background cue once it has finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace AvatarParty.Audio
{
    /// <summary>
    /// Handles Audio within the game.
    /// </summary>
    public static class MusicHandler
    {
        public const float MAX_VOLUME = .9f;

        private static AudioEngine audioEngine;
        private static WaveBank streamingWaveBank;
        private static WaveBank waveBank;
        private static SoundBank soundBank;
        /// <summary>
        /// Null whenever no background music is tracked; startBackgroundMusic sets it, and
        /// stopBackgroundSong(true) or Update clear it after disposing.
        /// </summary>
        private static Cue backgroundSong = null;

        /// <summary>
        /// Called when the app loads. Loads up audio files.
        /// </summary>
        public static void Initialize()
        {
            audioEngine = new AudioEngine(@"Content\audio\XACTProject.xgs");
            // The offset 0 and packet size 16 arguments load this as a streaming bank, read from
            // disk during playback instead of held fully in memory.
            streamingWaveBank = new WaveBank(audioEngine, @"Content\audio\Streaming Wave Bank.xwb", 0, 16);
            waveBank = new WaveBank(audioEngine, @"Content\audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\audio\Sound Bank.xsb");
            audioEngine.Update();
        }

        /// <summary>
        /// Resets back to our initial state.
        /// </summary>
        public static void softReset()
        {
            // Turn off background song.
            stopBackgroundSong(true);
        }

        /// <summary>
        /// Plays a sound effect, by Cue.
        /// </summary>
        /// <param name="name">Name of the sound effect to play.</param>
        public static void playSoundEffect(string name)
        {
            soundBank.PlayCue(name);
        }

        public static void playSoundEffectWithDupPrevention(string name)
        {
            soundBank.PlayCue(name);
        }

        /// <summary>
        /// Returns a cue that has not been played, so the caller must play and dispose it.
        /// </summary>
        public static Cue getCueSoundEffect(string name)
        {
            return soundBank.GetCue(name);
        }

        public static void setAudioVariable(string name, float value)
        {
            audioEngine.SetGlobalVariable(name, value);
        }

        public static void startBackgroundMusic(string cueName)
        {
            // Stopping and disposing the old cue first keeps at most one background song alive, so
            // earlier songs never keep playing untracked.
            stopBackgroundSong(true);
            backgroundSong = soundBank.GetCue(cueName);
            backgroundSong.Play();
        }

        public static void stopBackgroundSong(bool immediate)
        {
            if (backgroundSong != null)
            {
                if (immediate)
                {
                    backgroundSong.Stop(AudioStopOptions.Immediate);
                    backgroundSong.Dispose();
                    backgroundSong = null;
                }
                else
                {
                    // The cue ends as authored, for example with a fade, and stays referenced
                    // until Update sees it stopped and disposes it.
                    backgroundSong.Stop(AudioStopOptions.AsAuthored);
                }
            }
        }

        /// <summary>
        /// Update called every frame. Updates the audioEngine.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            audioEngine.Update();

            // Catches songs that ended by themselves or after a non-immediate stop, and frees them
            // so a finished cue is not held.
            if (backgroundSong != null &&
                !backgroundSong.IsDisposed &&
                backgroundSong.IsStopped)
            {
                backgroundSong.Dispose();
                backgroundSong = null;
            }
        }
    }
}
