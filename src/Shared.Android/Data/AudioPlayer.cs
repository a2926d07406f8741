/*
 * Wraps one MediaPlayer, created with the instance and kept for its lifetime, to play a file
 * in-app or to hand it to another app. Load reloads the player from a path, Play, Pause and Stop
 * act on whatever was last loaded, and Dispose releases the player. DelegatePlay bypasses the
 * player and opens the file in an external viewer.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.Runtime;
using System;
using System.IO;
using Xamarin.Forms;

namespace Shared.Data
{
    /// <summary>
    /// Plays audio files or hands them over to another app
    /// </summary>
    public class AudioPlayer : IAudioPlayer, IDisposable
    {
        #region Member vars
        private bool m_disposed;
        #endregion

        #region Constructor
        public AudioPlayer(Context context)
        {
            m_context = context;
            m_player.Completion += OnPlaybackEnd;
            // The stream type is set once here, before any Load, and survives later Reset calls.
            m_player.SetAudioStreamType(Android.Media.Stream.Music);
        }
        #endregion

        #region Methods
        public bool Load(string filePath)
        {
            try
            {
                var uri = Android.Net.Uri.Parse(filePath);
                // Reset returns the player to the idle state so SetDataSource is accepted on every
                // Load, not only the first.
                m_player.Reset();
                m_player.SetDataSource(m_context, uri);
                // Prepare is synchronous, so Load blocks until the source is ready; any failure
                // returns false and leaves no playable source.
                m_player.Prepare();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void Play()
        {
            m_player.Start();
        }

        public void Pause()
        {
            m_player.Pause();
        }

        public void Stop()
        {
            m_player.Stop();
        }

        void OnPlaybackEnd(object sender, EventArgs e)
        {
        }
        #endregion

        #region Properties
        private readonly Context m_context;
        readonly MediaPlayer m_player = new MediaPlayer();
        public Action OnFinishedPlaying { get; set; }
        public string CurrentAudioFilename { get; set; }
        public bool Playing { get { return m_player.IsPlaying; } }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            // The flag makes repeated Dispose calls release the player only once.
            if (!m_disposed)
            {
                m_disposed = true;
                m_player.Dispose();
            }
        }
        #endregion

        #region IAudioPlayer

        public bool DelegatePlay(string filePath)
        {
                try
            {
                Java.IO.File file = new Java.IO.File(filePath);
                // The authority must match a FileProvider declared for this package, or
                // GetUriForFile throws and the method returns false.
                var uri = Android.Support.V4.Content.FileProvider.GetUriForFile(m_context, m_context.PackageName + ".fileprovider", file);
                var intent = new Intent(Intent.ActionView, uri);
                // Without this grant the receiving app could not read the content URI.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                // If no app handles the intent, StartActivity throws and the method returns false.
                m_context.StartActivity(intent);
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
