/*
 * Plays a drum roll and a cymbal through MusicHandler. One static cue is shared by both drum-roll
 * methods, so a roll that is already playing is not restarted and can later be stopped at once.
 */
using Microsoft.Xna.Framework.Audio;
using AvatarParty.Audio;

namespace AvatarParty.Game
{
    public static class DrumRollHandler
    {
        static Cue drumCue;


        public static void startDrumRoll()
        {
            // if it's already playing, don't restart it, otherwise do
            if (drumCue != null && drumCue.IsPlaying)
            {
                return;
            }

            drumCue = MusicHandler.getCueSoundEffect("drumroll");
            drumCue.Play();
        }
        public static void stopDrumRoll()
        {
            // The null check covers a stop that is requested before any roll has started.
            if (drumCue != null && !drumCue.IsStopped)
                drumCue.Stop(AudioStopOptions.Immediate);
        }
        public static void playCymbal()
        {
            MusicHandler.playSoundEffect("cymbal");
        }
    }
}
