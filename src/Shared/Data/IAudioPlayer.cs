/*
 * Audio player contract: load a file, control playback, report whether it is playing, and signal
 * completion through a callback.
 */
using System;

namespace Shared.Data
{
    public interface IAudioPlayer
    {
        Action OnFinishedPlaying { get; set; }
        string CurrentAudioFilename { get; set; }
        bool Load(string filePath);
        void Play();
        void Pause();
        void Stop();
        bool DelegatePlay(string filePath);
        bool Playing { get; }
    }
}
