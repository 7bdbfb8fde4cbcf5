using Android.App;
using Android.Media;

public class AudioHelper
{
    /// <summary>
    /// The handler is attached before Prepare so playback starts as soon as the asset is ready.
    /// The asset is read at its offset in the package; the descriptor is closed once handed over
    /// and the player is released when playback completes.
    /// </summary>
    public static void PlayPopSound()
    {
        MediaPlayer player = new MediaPlayer();
        var d = Application.Context.Assets.OpenFd("intuition.mp3");
        player.Prepared += (sss, e) => { player.Start(); };
        player.Completion += (sss, e) => { player.Release(); };
        player.SetDataSource(d.FileDescriptor, d.StartOffset, d.Length);
        d.Close();
        player.Prepare();
    }
}
