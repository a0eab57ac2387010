/*
 * Plays one sound file on a worker thread that the constructor starts, retrying both the open and
 * the start of playback up to five times. The worker polls every 500 ms, passes changes of Paused
 * to the player and publishes Position and Playing through volatile fields that callers read.
 * Setting Closed ends the loop, after which the player is stopped, closed and disposed. A failure
 * is logged and reported through Error.
 */
using System;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.audio
{
    /// <summary>
    /// Plays a sound file on a background thread.
    /// </summary>
    public class SoundFileThread
    {
        private string file;
        private volatile bool closed;
        private volatile int position;
        private volatile bool paused;
        /// <summary>
        /// Starts true so a caller that polls before the first loop pass sees the file as playing.
        /// </summary>
        private volatile bool playing = true;
        private volatile bool error;

        /// <summary>
        /// Last pause state sent to the player, used only by the worker thread so each change of
        /// Paused is forwarded once.
        /// </summary>
        private bool oldPaused;

        public SoundFileThread(string file)
        {
            this.file = file;
            ThreadUtil.StartThread("SoundFile", new ThreadStart(this.Run));
        }

        private void Run()
        {
            // Closed may already be set before the thread starts; then nothing is opened and
            // Playing turns false.
            if (closed)
            {
                playing = false;
                return;
            }

            try
            {
                Org.Mentalis.Multimedia.SoundFile player = TryOpenFile(file);
                try
                {
                    TryPlayFile(player);

                    // Reaching the end of the file does not leave this loop; Playing turns false
                    // and polling goes on until Closed is set.
                    while (!closed)
                    {
                        if (paused != oldPaused)
                        {
                            oldPaused = paused;
                            player.Paused = paused;
                        }

                        position = player.Position;
                        playing = player.Status == Org.Mentalis.Multimedia.StatusInfo.Playing;

                        System.Threading.Thread.Sleep(500);
                    }
                }
                finally
                {
                    // Each cleanup step has its own try, so a failing Stop still lets Close and
                    // Dispose run.
                    try
                    {
                        player.Stop();
                    }
                    catch (Exception ignore)
                    {
                    }
                    try
                    {
                        player.Close();
                    }
                    catch (Exception ignore)
                    {
                    }
                    try
                    {
                        player.Dispose();
                    }
                    catch (Exception ignore)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                AppLog.Log("SoundFileThread", e);
                error = true;
            }
            finally
            {
                // Runs on success and on failure, so a failed open still leaves Closed true and
                // Playing false.
                closed = true;
                playing = false;
            }
        }

        private Org.Mentalis.Multimedia.SoundFile TryOpenFile(string path)
        {
            int tries = 5;

            for (int i = 0; i < tries; i++)
            {
                try
                {
                    return new Org.Mentalis.Multimedia.SoundFile(path);
                }
                catch (Exception e)
                {
                    // With five tries, attempts 0 to 3 each wait 250 ms, about one second in all,
                    // before the fifth failure is rethrown.
                    if (i == tries - 1)
                    {
                        throw e;
                    }

                    Thread.Sleep(250);
                }
            }

            return null;
        }

        private void TryPlayFile(Org.Mentalis.Multimedia.SoundFile player)
        {
            int tries = 5;

            for (int i = 0; i < tries; i++)
            {
                try
                {
                    player.Play();
                    break;
                }
                catch (Exception e)
                {
                    if (i == tries - 1)
                    {
                        throw e;
                    }

                    Thread.Sleep(250);
                }
            }
        }

        public int Position
        {
            get { return position; }
        }

        public bool Paused
        {
            get { return paused; }
            set { paused = value; }
        }

        public bool Playing
        {
            get { return playing; }
        }
        public bool Error
        {
            get { return error; }
        }

        public bool Closed
        {
            get { return closed; }
            // Setting true before the worker starts makes Run return without opening the file.
            set { closed = value; }
        }

    }

}
